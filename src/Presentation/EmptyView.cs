/*
 * A view with no content of its own: activation and focus each pass straight through to the base
 * View coroutine without extra steps.
 */
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics;

using Cyrotor.Mercury.Terrain;
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Mercury.Presentation
{
	public class EmptyView : View, IView
	{
		public override IEnumerator DoActivate(bool active, params object[] parameters)
		{
			yield return base.DoActivate(active, parameters);
		}

		public override IEnumerator DoFocus(bool focus)
		{
			yield return base.DoFocus(focus);
		}
	}
}
