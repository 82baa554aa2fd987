/*
 * Base GUI notification holding one raised event plus open, unread and visible flags. Each flag
 * setter raises its change event only when the value actually changes. The constructor looks up
 * the GUI and notification services, so it expects them to be registered. The defaults and
 * ReleaseEvent set these flags; the manager calls LoadEvent and adds the notification only when it
 * returns true.
 */
namespace Cyrotor.Unity.Gui {
    using System;

    using UnityEngine;

    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui.Proxies;
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Game;

    public class GuiNotification {

        private bool open;
        private bool unread = true;
        private bool visible = true;

        public enum GuiNotificationPriority {
            Informative,
            Warning,
            Urgent
        }

        public event EventHandler OpenChange;
        public event EventHandler UnreadChange;
        public event EventHandler VisibleChange;

        public GuiNotification() {
            // These values match the field initializers, so no change events fire here.
            this.Open = false;
            this.Unread = true;
            this.Visible = true;

            // Services
            this.GuiService = Services.GetService<IGuiService>();
            this.GuiNotificationService = Services.GetService<IGuiNotificationService>();

            // Default properties
            this.Priority = GuiNotificationPriority.Informative;
        }

        /// <summary>
        /// Fixed text unless a subclass overrides it.
        /// </summary>
        public virtual string Description {
            get {
                return "Description of test";
            }
        }

        /// <summary>
        /// Set only by subclasses.
        /// </summary>
        public Type GuiNotificationPanelType { get; protected set; }

        public bool Open {
            get {
                return this.open;
            }

            set {
                if (this.open != value) {
                    this.open = value;
                    this.OnOpenChange();
                }
            }
        }

        public GuiNotificationPriority Priority { get; protected set; }

        public Cyrotor.Unity.Event.Event RaisedEvent { get; protected set; }

        /// <summary>
        /// Fixed text unless a subclass overrides it.
        /// </summary>
        public virtual string Title {
            get { return "Test"; }
        }

        public bool Unread {
            get {
                return this.unread;
            }

            set {
                if (this.unread != value) {
                    this.unread = value;
                    this.OnUnreadChange();
                }
            }
        }

        public bool Visible {
            get {
                return this.visible;
            }

            set {
                if (this.visible != value) {
                    this.visible = value;
                    this.OnVisibleChange();
                }
            }
        }

        protected IGuiService GuiService { get; set; }

        protected IGuiNotificationService GuiNotificationService { get; set; }

        /// <summary>
        /// Returns true in the base class; subclasses can override it to return false.
        /// </summary>
        public virtual bool CanProcessEndTurn() {
            return true;
        }

        public virtual void OnGuiEventClick() {
        }

        /// <summary>
        /// Clears all three flags, raising the change events for any flag that was set, and drops
        /// the event. Notification managers call this when a notification is destroyed or cleared.
        /// </summary>
        public virtual void ReleaseEvent() {
            this.Open = false;
            this.Unread = false;
            this.Visible = false;
            this.RaisedEvent = null;
        }

        /// <summary>
        /// Accepts any event. GuiNotificationManager adds the notification to its list only when
        /// this returns true, so an override can reject an event.
        /// </summary>
        public virtual bool LoadEvent(Cyrotor.Unity.Event.Event notification) {
            this.RaisedEvent = notification;
            return true;
        }

        private void OnOpenChange() {
            if (this.OpenChange != null) {
                this.OpenChange(this, new EventArgs());
            }
        }

        private void OnUnreadChange() {
            if (this.UnreadChange != null) {
                this.UnreadChange(this, new EventArgs());
            }
        }

        private void OnVisibleChange() {
            if (this.VisibleChange != null) {
                this.VisibleChange(this, new EventArgs());
            }
        }

    }
}
