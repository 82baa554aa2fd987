/*
 * Represents a place in a room that holds at most one module. Init records the room and requests a
 * unique ID, and Activate fetches the event and control services and starts the slot animation.
 * Plugging a module turns the slot's collider off and unplugging turns it back on, so the slot can
 * be clicked only while it is empty. Highlight creates a UI panel once, only for an empty slot in
 * a powered room, and reuses it afterwards. Right-clicking the slot sends the selected hero to its
 * room.
 */
using UnityEngine;

public class ModuleSlot : UniqueIDMonoBehaviour
{
    public Room ParentRoom { get; private set; }
    public Module PluggedModule { get { return pluggedModule; } }
    /// <summary>
    /// Kept apart from pluggedModule. Awake and Module.Remove set it to true, and the shown code
    /// does not set it to false.
    /// </summary>
    public bool IsAvailable { get; set; }

    [SerializeField]
    protected SpriteAnimationRuntime spriteAnim;
    [SerializeField]
    private ParticleSystem powerVFX;
    [SerializeField]
    private GameObject highlightPanelPfb;

    protected Module pluggedModule;

    protected IGameEventService gameEventManager;
    protected IGameControlService gameControlManager;
    private ModuleSlotHighlightPanel highlightPanel;

    public virtual void Init(Room parentRoom)
    {
        RequestUniqueID();

        ParentRoom = parentRoom;
    }

    public void PlugModule(Module module)
    {
        pluggedModule = module;
        collider.enabled = false;
    }

    public void UnplugModule()
    {
        // Unplugging an empty slot logs an error but still clears the reference and re-enables the
        // collider.
        if (pluggedModule == null)
        {
            Cyrotor.Diagnostics.LogError("Trying to unplug the module on a slot without plugged module!");
        }

        pluggedModule = null;
        collider.enabled = true;
    }

    public virtual void Activate()
    {
        gameEventManager = Cyrotor.Unity.Framework.Services.GetService<IGameEventService>();
        gameControlManager = Cyrotor.Unity.Framework.Services.GetService<IGameControlService>();
        spriteAnim.Play(null, true, null, true, 1f, null);
    }

    public void PlayPowerVFX()
    {
        if (powerVFX != null)
        {
            powerVFX.Play();
        }
    }
    public void StopPowerVFX()
    {
        if (powerVFX != null)
        {
            powerVFX.Stop();
        }
    }

    public void Highlight()
    {
        if (pluggedModule != null) return;
        if (!ParentRoom.IsPowered) return;

        // The panel is parented under the main screen's highlight container, not the slot, and
        // GamePositionSync makes it follow this slot's transform.
        if (highlightPanel == null)
        {
            GameObject highlightPanelGO = (GameObject)Instantiate(highlightPanelPfb, Vector3.zero, Quaternion.identity);
            highlightPanelGO.transform.parent = SingletonManager.Get<MainGameScreen>().ModuleSlotHighlightsContainerTfm;

            highlightPanelGO.GetComponent<GamePositionSync>().GameEntityTfm = this.transform;
            highlightPanel = highlightPanelGO.GetComponent<ModuleSlotHighlightPanel>();
        }
        highlightPanel.Show();
    }
    public void UnHighlight()
    {
        if (highlightPanel != null)
        {
            highlightPanel.Hide(false);
        }
    }

    protected virtual void OnRightClickDown(ClickDownInfo clickInfo)
    {
        ParentRoom.MoveSelectedHeroToRoom();

        // So we don't trigger the the click down event below this slot
        Cyrotor.Unity.Framework.Services.GetService<IInputService>().StopClickEventPropagation();
    }

    protected override void Awake()
    {
        base.Awake();

        IsAvailable = true;
    }

    /// <summary>
    /// Because the panel lives outside this object's hierarchy, it has to be destroyed here
    /// explicitly.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (highlightPanel != null)
        {
            Destroy(highlightPanel.gameObject);
        }
    }
}
