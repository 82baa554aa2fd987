/*
 * Shows queued event notifications one at a time in a notification area. EnqueueNotification adds
 * an entry and sets when the next one may appear. While the panel is visible and that time has
 * passed, Update dequeues the next entry, fills the label and icon from the event type's GUI
 * element and starts the area's modifiers. A notification holds the area for maxDisplayDuration,
 * or for minDisplayDuration once more arrive while the panel is visible. With an empty queue, the
 * area hides after its modifiers stop. Awake creates the queue, so it must run before any enqueue.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Framework;

/// <summary>
/// The event type keys the GUI element that supplies the icon; the message is shown as given.
/// </summary>
public class EventNotificationData
{
    public StaticString EventType;

    public string Message;

    public EventNotificationData(StaticString eventType, string message)
    {
        this.EventType = eventType;
        this.Message = message;
    }
}
public class EventPanel : SingletonGuiPanel
{
    [SerializeField]
    private AgeTransform notificationArea;

    [SerializeField]
    private AgePrimitiveImage icon;

    [SerializeField]
    private AgePrimitiveLabel messageLabel;

    [SerializeField]
    private float minDisplayDuration;

    [SerializeField]
    private float maxDisplayDuration;

    /// <summary>
    /// Time.time when the current notification began; EnqueueNotification uses it to shorten that
    /// notification's display.
    /// </summary>
    private float currentDisplayStartTime;
    private float nextDisplayTime;

    private Queue<EventNotificationData> eventsQueue;
    private EventNotificationData currentEvent;

    /// <summary>
    /// With minDisplayDuration 2 and a notification shown at time 10, an enqueue at 11 moves the
    /// next display to 12 instead of 10 plus maxDisplayDuration. An enqueue at 13 gives 12, already
    /// past, so the next entry appears on the next Update. When the panel is hidden, the next
    /// display is set to now.
    /// </summary>
    public void EnqueueNotification(StaticString eventType, string message)
    {
        eventsQueue.Enqueue(new EventNotificationData(eventType, message));
        if (IsVisible)
        {
            nextDisplayTime = currentDisplayStartTime + minDisplayDuration;
        }
        else
        {
            nextDisplayTime = Time.time;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        eventsQueue = new Queue<EventNotificationData>();
    }

    protected override IEnumerator OnHide(bool instant)
    {
        this.notificationArea.Visible = false;
        yield return base.OnHide(instant);
    }

    protected override IEnumerator OnShow(params object[] parameters)
    {
        this.notificationArea.Visible = true;
        // Resetting the modifiers and taking the alpha modifier's start value makes the area begin
        // from its start state; the area needs an AgeModifierAlpha component.
        this.notificationArea.ResetAllModifiers(true, false);
        this.notificationArea.Alpha = this.notificationArea.GetComponent<AgeModifierAlpha>().StartAlpha;
        yield return base.OnShow(parameters);
    }

    private void Update()
    {
        if (AgeTransform.Visible && Time.time >= nextDisplayTime)
        {
            if (eventsQueue.Count > 0)
            {
                currentEvent = eventsQueue.Dequeue();

                GuiElement element;
                var guiService = Services.GetService<IGuiService>();
                // If no GUI element matches the event type, the entry is still consumed and still
                // holds the queue for its display time, but nothing new is shown.
                if (guiService != null && guiService.GuiPanelHelper.TryGetGuiElement(currentEvent.EventType, out element))
                {
                    messageLabel.Text = currentEvent.Message;

                    Texture2D texture;
                    if (guiService.GuiPanelHelper.TryGetTextureFromIcon(element, GuiPanel.IconSize.Small, out texture))
                    {
                        icon.Image = texture;
                    }
                    notificationArea.Visible = true;

                    notificationArea.StartAllModifiers(true, false);
                }
                // The timers are set even when nothing was displayed, so entries are always spaced
                // by at least the display time.
                currentDisplayStartTime = Time.time;
                nextDisplayTime = Time.time + maxDisplayDuration;
            }
            else if (notificationArea.Visible && !notificationArea.ModifiersRunning)
            {
                // Reached only when the queue is empty and the area's modifiers have finished.
                messageLabel.Text = string.Empty;
                notificationArea.Visible = false;
            }
        }
    }
}
