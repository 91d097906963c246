// Stand-in for the game's interop snapshot base: holds the presentation data that is set (blank until then, its arrays and lists empty) and raises its change event.
namespace Cyrotor.Mercury.Interop
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	public abstract partial class Snapshot
	{
		public Action PresentationDataChanged;

		public bool Enabled { get; set; }

		public bool HasBeenRefreshedSinceStarted { get; protected set; }

		public bool IsActive { get; protected set; }

		public virtual void Start()
		{
			this.IsActive = true;
			this.Enabled = true;
			this.HasBeenRefreshedSinceStarted = false;
		}

		public virtual void Stop()
		{
			this.IsActive = false;
			this.Enabled = false;
		}

		public void NotifyPresentationDataChanged()
		{
			this.PresentationDataChanged?.Invoke();
		}

		internal static object Blank(object data)
		{
			foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType;
				if (type.IsArray && field.GetValue(data) == null)
				{
					field.SetValue(data, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(ArrayWithFrame<>) || type.GetGenericTypeDefinition() == typeof(ListOfStruct<>) || type.GetGenericTypeDefinition() == typeof(List<>)) && field.GetValue(data) == null)
				{
					field.SetValue(data, Activator.CreateInstance(type));
				}
				else if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace == typeof(Snapshot).Namespace && type != data.GetType())
				{
					field.SetValue(data, Snapshot.Blank(field.GetValue(data)));
				}
			}

			return data;
		}

		public class Data
		{
			public Data()
			{
				Snapshot.Blank(this);
			}
		}
	}

	public abstract partial class Snapshot<TData> : Snapshot where TData : Snapshot.Data
	{
		private TData presentationData;

		public TData PresentationData
		{
			get
			{
				return this.presentationData ??= (TData)Activator.CreateInstance(typeof(TData), true);
			}
		}

		public void SetPresentationData(TData data)
		{
			this.presentationData = data;
			this.HasBeenRefreshedSinceStarted = true;
			this.NotifyPresentationDataChanged();
		}
	}
}
