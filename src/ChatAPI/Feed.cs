/*
 * Holds one immutable notification entry for a contact; CompareTimeReverse fits Comparison<Feed>,
 * so sorting with it puts the newest feed first.
 */
using System;

namespace ChatAPI
{
	public class Feed
	{
		public readonly Contact Contact;
		public readonly DateTime Time;
		public readonly Notification Type;
		public readonly string Status;
		public readonly ImageData DP;

		public Feed(Contact contact, DateTime time, Notification type, string status, ImageData dp)
		{
			Contact = contact;
			Time = time;
			Type = type;
			Status = status;
			DP = dp;
		}

		public static int CompareTimeReverse(Feed a, Feed b)
		{
			return -DateTime.Compare(a.Time, b.Time);
		}
	}
}
