/*
 * Turns raised game events into GUI notifications and keeps the current list. Subclasses fill
 * GuiNotificationByEvent, which maps event names to notification types. Each raised event whose
 * name is mapped becomes a new notification instance, or is merged into an existing one of the
 * same stackable type. GuiNotificationCollectionChange is raised on every change. The whole list
 * is released whenever the game changes in any way other than creation.
 */
namespace Cyrotor.Unity.Gui {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    using UnityEngine;

    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui.Proxies;
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Game;

    public class GuiNotificationManager : Manager, IService, IGuiNotificationService {

        public IEventService NotificationService { get; private set; }

        public IGameService GameService { get; private set; }

        /// <summary>
        /// Empty after BindServices; only events whose names appear here produce notifications.
        /// </summary>
        public Dictionary<StaticString, Type> GuiNotificationByEvent { get; private set; }

        public List<GuiNotification> GuiNotifications { get; private set; }

        public event CollectionChangeEventHandler GuiNotificationCollectionChange;

        /// <summary>
        /// Both collections are created before the service waits, so they exist even while binding
        /// is still in progress.
        /// </summary>
        public override IEnumerator BindServices() {
            yield return base.BindServices();

            this.GuiNotificationByEvent = new Dictionary<StaticString, Type>();
            this.GuiNotifications = new List<GuiNotification>();

            yield return this.BindService<IEventService>(service => this.NotificationService = service);
            yield return this.BindService<IGameService>(service => this.GameService = service);

            // Register events
            this.NotificationService.EventRaise += new EventHandler<EventRaiseEventArgs>(this.NotificationService_EventRaise);
            this.GameService.GameChange += new EventHandler<Cyrotor.Unity.Game.GameChangeEventArgs>(this.GameService_GameChange);

            Cyrotor.Unity.Framework.Services.AddService<IGuiNotificationService>(this);
        }

        /// <summary>
        /// Releases each notification before emptying the list, then sends one Refresh with no
        /// element.
        /// </summary>
        public void Clear() {
            for (int i = 0; i < this.GuiNotifications.Count; i++) {
                this.GuiNotifications[i].ReleaseEvent();
            }
            this.GuiNotifications.Clear();
            this.OnGuiNotificationCollectionChange(null, CollectionChangeAction.Refresh);
        }

        /// <summary>
        /// Hides the notification but leaves it in the list; only DestroyNotification removes it.
        /// </summary>
        public void DismissNotification(GuiNotification guiNotification) {
            guiNotification.Visible = false;
            this.OnGuiNotificationCollectionChange(null, CollectionChangeAction.Refresh);
        }

        /// <summary>
        /// Does nothing and raises nothing if the notification is not in the list.
        /// </summary>
        public void DestroyNotification(GuiNotification guiNotification) {
            bool remove = this.GuiNotifications.Remove(guiNotification);
            if (remove) {
                guiNotification.ReleaseEvent();
                this.OnGuiNotificationCollectionChange(guiNotification, CollectionChangeAction.Remove);
            }
        }

        public void Refresh() {
            this.OnGuiNotificationCollectionChange(null, CollectionChangeAction.Refresh);
        }

        protected virtual void GameService_GameChange(object sender, Cyrotor.Unity.Game.GameChangeEventArgs e) {
            if (e.Action != Cyrotor.Unity.Game.GameChangeAction.Created) {
                this.Clear();
            }
        }

        /// <summary>
        /// Clears notifications and mappings, then detaches from both services so that their events
        /// stop reaching this manager.
        /// </summary>
        protected override void Releasing() {
            base.Releasing();

            this.Clear();

            this.GuiNotificationByEvent.Clear();

            if (this.NotificationService != null) {
                this.NotificationService.EventRaise -= new EventHandler<EventRaiseEventArgs>(this.NotificationService_EventRaise);
                this.NotificationService = null;
            }

            if (this.GameService != null) {
                this.GameService.GameChange -= new EventHandler<Cyrotor.Unity.Game.GameChangeEventArgs>(this.GameService_GameChange);
                this.GameService = null;
            }
        }

        /// <summary>
        /// Stacking needs a proper subclass of GuiNotificationStackable; it then matches an
        /// existing notification of exactly the same type. For example, a second mapped event of a
        /// stackable subtype goes to the first instance's AddEvent and raises Refresh instead of
        /// Add.
        /// </summary>
        protected virtual void ParseEvent(Cyrotor.Unity.Event.Event raisedEvent) {
            Type guiNotificationType = GuiNotificationByEvent[raisedEvent.EventName];

            GuiNotification guiNotification;
            if (guiNotificationType.IsSubclassOf(typeof(GuiNotificationStackable))) {
                // Test for stackable element
                guiNotification = this.GuiNotifications.Find(match => match.GetType() == guiNotificationType);
                if (guiNotification != null) {
                    GuiNotificationStackable guiNotificationStackable = guiNotification as GuiNotificationStackable;
                    guiNotificationStackable.AddEvent(raisedEvent);
                    this.OnGuiNotificationCollectionChange(guiNotification, CollectionChangeAction.Refresh);
                    return;
                }
            }

            // Create the object
            guiNotification = Activator.CreateInstance(guiNotificationType) as GuiNotification;
            bool load = guiNotification.LoadEvent(raisedEvent);
            if (load) {
                this.GuiNotifications.Add(guiNotification);
                this.OnGuiNotificationCollectionChange(guiNotification, CollectionChangeAction.Add);
            }
        }

        /// <summary>
        /// The ContainsKey check ensures ParseEvent's dictionary lookup finds the event name.
        /// </summary>
        private void NotificationService_EventRaise(object sender, EventRaiseEventArgs e) {
            if (this.GuiNotificationByEvent.ContainsKey(e.RaisedEvent.EventName)) {
                this.ParseEvent(e.RaisedEvent);
            }
        }

        private void OnGuiNotificationCollectionChange(GuiNotification guiNotification, CollectionChangeAction action) {
            if (this.GuiNotificationCollectionChange != null) {
                this.GuiNotificationCollectionChange(this, new CollectionChangeEventArgs(action, guiNotification));
            }
        }

    }
}
