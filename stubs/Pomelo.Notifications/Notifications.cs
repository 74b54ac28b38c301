// Stand-in for the local notifications library: handlers fill a registry that is handed to the device, which keeps it.
using System;
using System.Collections.Generic;

namespace Pomelo.Notifications
{
    public class NotificationConfig
    {
        public DateTime Time;
        public string Message;
    }

    public class LocalNotificationsRegistry
    {
        internal List<NotificationConfig> Notifications = new List<NotificationConfig>();

        public void Add(NotificationConfig config)
        {
            Notifications.Add(config);
        }
    }

    public static class LocalNotifications
    {
        public static event Action<LocalNotificationsRegistry> Registers;

        /// <summary>Stand-in only: the notifications the device holds, as last scheduled.</summary>
        public static List<NotificationConfig> Scheduled = new List<NotificationConfig>();

        public static void ReScheduleAll()
        {
            var registry = new LocalNotificationsRegistry();
            if (Registers != null) Registers(registry);
            Scheduled = registry.Notifications;
            foreach (var n in Scheduled) Console.Error.WriteLine("Notification at " + n.Time + ": " + n.Message);
        }
    }
}
