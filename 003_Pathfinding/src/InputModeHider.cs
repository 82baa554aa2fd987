/*
 * Hides this object's AgeTransform whenever the input service reports a selected input mode equal
 * to the serialized inputMode. It subscribes in Start and only ever sets Visible to false.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Framework;
public class InputModeHider : MonoBehaviour
{
    private void Start()
    {
        this.inputManager = Services.GetService<IInputService>();
        this.inputManager.OnInputModeSelected += new InputModeSelectedEventHandler(OnInputModeSelected);
    }

    private void OnInputModeSelected()
    {
        if (this.inputManager.GetInputMode() == this.inputMode)
        {
            this.GetComponent<AgeTransform>().Visible = false;
        }
    }

    [SerializeField]
    private InputMode inputMode;

    private IInputService inputManager;
}
