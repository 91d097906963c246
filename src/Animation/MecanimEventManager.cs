/*
 * Keeps the loaded event interpreters in an array and, from one Update, calls each one's
 * UpdateEventInterpreter every frame. Interpreters register at the end of Load and unregister in
 * Unload. The manager adds itself as a service during binding, which is how Load finds it.
 */
using System;
using System.Collections;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Animation
{
	public class MecanimEventManager : Manager, IService
	{
		#region fields

		/// <summary>
		/// Starts with 100 slots and doubles when full. Only the first mecanimEventInterpreterCount
		/// entries are live.
		/// </summary>
		private MecanimEventInterpreter[] mecanimEventInterpreter = new MecanimEventInterpreter[100];
		int mecanimEventInterpreterCount;

		#endregion


		public void RegisterInterpreter(MecanimEventInterpreter interpreter)
		{
			if(this.mecanimEventInterpreterCount == this.mecanimEventInterpreter.Length)
			{
				Array.Resize(ref this.mecanimEventInterpreter, this.mecanimEventInterpreter.Length * 2);
			}

			this.mecanimEventInterpreter[this.mecanimEventInterpreterCount++] = interpreter;
		}

		public void UnregisterInterpreter(MecanimEventInterpreter interpreter)
		{
			int index = -1;
			for(int i = 0; i < this.mecanimEventInterpreterCount; i++)
			{
				if(this.mecanimEventInterpreter[i] == interpreter)
				{
					index = i;
					break;
				}
			}

			// Swap-remove: the last live entry moves into the found slot and the vacated tail slot
			// is nulled. [A,B,C] minus A gives [C,B,null] with a count of 2, so update order
			// changes.
			this.mecanimEventInterpreterCount--;

			if(this.mecanimEventInterpreterCount > 0)
			{
				this.mecanimEventInterpreter[index] = this.mecanimEventInterpreter[this.mecanimEventInterpreterCount];
			}

			this.mecanimEventInterpreter[this.mecanimEventInterpreterCount] = null;
		}

		public override bool SupportsEditAndContinue()
		{
			return true;
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();

			// Added only after base binding, so GetService calls from Load succeed once this has
			// run.
			Services.AddService(typeof(MecanimEventManager), this);
		}

		private void Update()
		{
			for(int i = 0; i < this.mecanimEventInterpreterCount; i++)
			{
				this.mecanimEventInterpreter[i].UpdateEventInterpreter();
			}
		}
	}
}
