/*
 * Registers itself as IClipboardService during service binding and copies text by writing Unity's
 * GUIUtility.systemCopyBuffer.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Input;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Input
{
    public class NullClipboardManager : Manager, IClipboardService
    {
        public void CopyToClipboard(string text)
        {
            GUIUtility.systemCopyBuffer = text;
        }

        protected override IEnumerator DoBindServices()
        {
            yield return base.DoBindServices();
            Services.AddService<IClipboardService>(this);
        }
    }
}
