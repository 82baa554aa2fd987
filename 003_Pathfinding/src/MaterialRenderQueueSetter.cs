/*
 * Moves the renderer's shared material onto a configured render queue. This happens once at Start,
 * or, when a SpriteAnimationRuntime is on the same object, every time that component reports a
 * material change. Awake caches that component so Start can pick one of the two paths.
 */
using UnityEngine;

using Cyrotor;

public class MaterialRenderQueueSetter : MonoBehaviour
{
    [SerializeField]
    int renderQueueIndex;

    [SerializeField]
    bool applyOnStart;

    SpriteAnimationRuntime spriteAnim;


    void Awake()
    {
        spriteAnim = GetComponent<SpriteAnimationRuntime>();
    }

    void Start()
    {
        if (applyOnStart)
        {
            if (spriteAnim != null)
            {
                // Instead of applying now, the value is applied after each material change the
                // animation reports.
                spriteAnim.OnMaterialChanged += OnSpriteAnimMaterialChanged;
            }
            else
            {
                ApplyRenderQueueIndex();
            }
        }
    }

    void OnSpriteAnimMaterialChanged()
    {
        ApplyRenderQueueIndex();
    }

    [ContextMenu("GetRenderQueueIndex")]
    void GetRenderQueueIndex()
    {
        Diagnostics.Log(renderer.sharedMaterial.renderQueue);
    }

    [ContextMenu("ApplyRenderQueueIndex")]
    void ApplyRenderQueueIndex()
    {
        Material material = renderer.sharedMaterial;

        if (material.renderQueue != renderQueueIndex)
        {
            // Warns only when it overwrites a queue value other than 3000.
            if (material.renderQueue != 3000)
            {
                Diagnostics.LogWarning(Utilities.GetScenePath(this) + " > Setting renderQueue to " + renderQueueIndex + " on " + material.name + " material (previously " + material.renderQueue + ")");
            }

            // Writing to sharedMaterial changes the queue for every renderer that uses this
            // material asset.
            material.renderQueue = renderQueueIndex;
        }
    }
}
