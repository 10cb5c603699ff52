// Stand-in for the device's local notification service: keeps the scheduled notifications with their due
// times and prints them; CancelAllNotifications clears them.
using System;
using System.Collections.Generic;

public static class ELANManager
{
	public class Notification
	{
		public string title;
		public string text;
		public DateTime due;
	}

	public static readonly List<Notification> scheduled = new List<Notification>();

	public static void SendNotification(string title, string text, int delaySeconds)
	{
		Notification n = new Notification();
		n.title = title;
		n.text = text;
		n.due = DateTime.Now.AddSeconds(delaySeconds);
		scheduled.Add(n);
		Console.WriteLine("notification scheduled in " + delaySeconds + " s: " + title + ": " + text);
	}

	public static void CancelAllNotifications()
	{
		if (scheduled.Count > 0) Console.WriteLine("notifications cancelled: " + scheduled.Count);
		scheduled.Clear();
	}
}
