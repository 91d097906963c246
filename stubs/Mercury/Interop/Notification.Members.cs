// Stand-in for the game's Notification: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class Notification
	{
		public Cyrotor.Mercury.Interop.Notification Clone()
		{
			return (Cyrotor.Mercury.Interop.Notification)Activator.CreateInstance(this.GetType());
		}

		public void CopyTo(Cyrotor.Mercury.Interop.Notification arg0)
		{
			for (Type type = this.GetType(); type != null; type = type.BaseType)
			{
				foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					field.SetValue(arg0, field.GetValue(this));
				}
			}
		}

		public static class Flags
		{
			public const Cyrotor.Mercury.Interop.NotificationFlags None = Cyrotor.Mercury.Interop.NotificationFlags.None;

			public const Cyrotor.Mercury.Interop.NotificationFlags Intrusive = Cyrotor.Mercury.Interop.NotificationFlags.Intrusive;
		}

		public System.Type NotificationDataType;

		public Cyrotor.Mercury.Interop.NotificationFlags NotificationFlags;

		public int NotificationId;

		public Cyrotor.Mercury.Interop.NotificationStatus NotificationStatus;
	}
}
