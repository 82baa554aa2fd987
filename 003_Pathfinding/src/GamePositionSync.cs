/*
 * Keeps a GUI element centred over a world transform every frame, using the camera service's
 * screen projection; it does nothing while hidden or unbound.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

public class GamePositionSync : MonoBehaviour
{
    public Transform GameEntityTfm
    {
        get;
        set;
    }

    [SerializeField]
    private AgeTransform ageTfm;

    [SerializeField]
    private Vector2 screenOffset;

    private void Awake()
    {
        // Replaces any serialized reference with the AgeTransform on this object.
        ageTfm = GetComponent<AgeTransform>();
    }

    private void Update()
    {
        if (!ageTfm.Visible)
        {
            return;
        }

        if (GameEntityTfm == null)
        {
            return;
        }
        
        // Screen y grows upward while the GUI's Y grows downward, so Y is flipped against the
        // resolution height. Height 1080, screen y 300 and element height 40 give Y 760 before the
        // offset.
        var screenPos = (Vector2)Services.GetService<IGameCameraService>().WorldToScreenPoint(GameEntityTfm.position);

        ageTfm.X = screenPos.x - ageTfm.Width/2 + screenOffset.x;
        ageTfm.Y = Services.GetService<IGameResolutionService>().CurrentResolution.Height - screenPos.y - ageTfm.Height/2 + screenOffset.y;

    }
}
