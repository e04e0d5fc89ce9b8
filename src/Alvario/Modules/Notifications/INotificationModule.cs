using System;

using Alvario.Modules.Core;

namespace Alvario.Modules.Notifications
{
    /// <summary>
    /// Interface for NotificationModule
    /// </summary>
    public interface INotificationModule : IModule
    {
        /// <summary>
        /// Event for error handling of local notification module.
        /// </summary>
        event EventHandler<NotificationModuleEventArgs> ErrorHandler;

        /// <summary>
        /// Schedules a local notification.
        /// </summary>
        /// <param name="notification">has to be not null</param>
        void ScheduleLocalNotification(AlvarioNotification notification);

        /// <summary>
        /// Cancels a local notification.
        /// </summary>
        /// <param name="notification">notification to clear</param>
        void CancelLocalNotification(AlvarioNotification notification);

        /// <summary>
        /// Cancels all local notifications which are currently scheduled.
        /// </summary>
        void CancelAllLocalNotifications();

        /// <summary>
        /// Clears all notifications
        /// </summary>
        void ClearAllNotifications();
    }
}
