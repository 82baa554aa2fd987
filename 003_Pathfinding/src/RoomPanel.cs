/*
 * Panel for the selected room that shows exactly one of four sub-panels: unknown, clean, monster
 * or unclean. It follows room selection through the game event service, then the selected room's
 * own change event, and refreshes on each. A focus flag drives the room group's modifiers.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

[ScriptPath("Gui/Panel/Game")]
public class RoomPanel : SingletonGuiPanel
{
    [SerializeField]
    private RoomUnknownPanel unknownPanel;

    [SerializeField]
    private RoomMonsterPanel monsterPanel;

    [SerializeField]
    private RoomUncleanPanel uncleanPanel;

    [SerializeField]
    private RoomCleanPanel cleanPanel;

    [SerializeField]
    private AgeTransform roomGroup;

    private Room room;

    public bool Focused { get; private set; }

    /// <summary>
    /// Order matters: an uninitialized room shows unknown, then a powered room shows clean even
    /// with monsters, then any monster shows the monster panel, and otherwise unclean shows. A room
    /// must be selected first, since room is null until then.
    /// </summary>
    public override void RefreshContent()
    {
        base.RefreshContent();
        if(!room.IsInitialized)
        {
            unknownPanel.Show();
            monsterPanel.Hide();
            uncleanPanel.Hide();
            cleanPanel.Hide();
        }
        else if (room.IsPowered)
        {
            unknownPanel.Hide();
            monsterPanel.Hide();
            uncleanPanel.Hide();
            cleanPanel.Show();
        }
        else if (room.MobCount > 0)
        {
            unknownPanel.Hide();
            monsterPanel.Show();
            uncleanPanel.Hide();
            cleanPanel.Hide();
        }
        else
        {
            unknownPanel.Hide();
            monsterPanel.Hide();
            uncleanPanel.Show();
            cleanPanel.Hide();
        }
    }

    public void OnFocus(bool focus)
    {
        Focused = focus;

        roomGroup.StartAllModifiers(focus);
    }

    public void ToggleFocus()
    {
        OnFocus(!Focused);    
    }

    /// <summary>
    /// Calls OnFocus only on a real change, so repeated asserts do not start the modifiers again.
    /// </summary>
    public void AssertFocus(bool focus)
    {
        if (Focused != focus)
        {
            OnFocus(focus);
        }
    }
    protected override System.Collections.IEnumerator OnLoad()
    {
        yield return base.OnLoad();

        IGameEventService gameEventManager = Services.GetService<IGameEventService>();
        gameEventManager.OnRoomSelectionChanged += new RoomSelectionEventHandler(OnRoomSelectionChanged);

        yield break;
    }

    private void OnRoomSelectionChanged(Room selectedRoom)
    {
        room = selectedRoom;
        // Subscribes to the new room so that its own changes refresh the panel.
        room.OnRoomChanged += new Room.RoomChangedEventHandler(OnRoomChanged);

        RefreshContent();
    }

    private void OnRoomChanged()
    {
        RefreshContent();
    }
}
