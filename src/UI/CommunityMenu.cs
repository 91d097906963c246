/*
 * Abstract panel base whose hooks do nothing by default: input is never consumed, PostLoad
 * finishes at once and PreUnload is empty.
 */
using System.Collections;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public abstract class CommunityMenu : UIPanel
    {
        public virtual bool CatchInputEvent(ref InputEvent inputEvent)
        {
            return false;
        }

        internal virtual IEnumerator PostLoad()
        {
            yield break;
        }

        internal virtual void PreUnload()
        {
        }
    }
}
