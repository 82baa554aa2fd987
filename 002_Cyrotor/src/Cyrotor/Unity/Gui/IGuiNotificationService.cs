/*
 * Keeps a list of GUI notifications and raises a collection-change event. Notifications can be
 * cleared, destroyed, dismissed or refreshed.
 */
using Cyrotor.Unity.Framework;
using System.Collections.Generic;
using System.ComponentModel;

namespace Cyrotor.Unity.Gui
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IGuiNotificationService : IService
    {
        event CollectionChangeEventHandler GuiNotificationCollectionChange;

        List<GuiNotification> GuiNotifications { get; }

        void Clear();

        void DestroyNotification(GuiNotification guiEvent);

        void DismissNotification(GuiNotification guiEvent);

        void Refresh();
    }
}
