// Stand-in for Xam.Plugins.Notifier: the phone's notification tray. It keeps the scheduled
// reminders by id and writes one console line for each Show and each Cancel.
using System;
using System.Collections.Concurrent;

namespace Plugin.LocalNotifications
{
    public class Notification
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public DateTime NotifyTime { get; set; }
    }

    public class CrossLocalNotifications
    {
        public static CrossLocalNotifications Current { get; } = new CrossLocalNotifications();

        public ConcurrentDictionary<int, Notification> Scheduled { get; } = new ConcurrentDictionary<int, Notification>();

        public void Show(string title, string body, int id, DateTime notifyTime)
        {
            Scheduled[id] = new Notification { Title = title, Body = body, NotifyTime = notifyTime };
            Console.WriteLine($"[notificación {id}] {title}: {body} a las {notifyTime:yyyy-MM-dd HH:mm}");
        }

        public void Cancel(int id)
        {
            Scheduled.TryRemove(id, out _);
            Console.WriteLine($"[notificación {id}] cancelada");
        }
    }
}
