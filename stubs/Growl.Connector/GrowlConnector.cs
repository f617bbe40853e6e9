// Stand-in for the Growl notification connector (Growl.Connector): instead of talking to a
// notification program, Register and Notify each print one line on standard output.
using System;
using System.Drawing;

namespace Growl.Connector
{
    public class Application
    {
        public Application(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Image Icon { get; set; }
    }

    public class NotificationType
    {
        public NotificationType(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public Image Icon { get; set; }
    }

    public class Notification
    {
        public Notification(string applicationName, string notificationName, string id, string title, string text)
        {
            ApplicationName = applicationName;
            NotificationName = notificationName;
            Id = id;
            Title = title;
            Text = text;
        }

        public string ApplicationName { get; }

        public string NotificationName { get; }

        public string Id { get; }

        public string Title { get; }

        public string Text { get; }
    }

    public class GrowlConnector
    {
        public void Register(Application application, NotificationType[] notificationTypes)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            int count = notificationTypes == null ? 0 : notificationTypes.Length;
            Console.WriteLine("Growl register: {0} ({1} types)", application.Name, count);
        }

        public void Notify(Notification notification)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }
            Console.WriteLine("Growl notify: {0} / {1}: {2} - {3}", notification.ApplicationName,
                notification.NotificationName, notification.Title, notification.Text);
        }
    }
}
