/*
 * Notification that GuiNotificationManager reuses for later events of the same subtype; AddEvent
 * keeps only the first event and always reports success.
 */
namespace Cyrotor.Unity.Gui {
    using UnityEngine;

    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui.Proxies;
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Game;

    public class GuiNotificationStackable : GuiNotification {

        public GuiNotificationStackable()
            : base() {
        }

        public virtual bool AddEvent(Cyrotor.Unity.Event.Event raisedEvent) {
            if (this.RaisedEvent == null) {
                this.RaisedEvent = raisedEvent;
            }
            return true;
        }
    }
}
