/*
 * Shows one event category's result on the end-of-share screen: a title and a localized
 * count-over-total text, with the whole row hidden when that category had no events.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;

    public class EndOfStateShareStatItem : UIComponent
    {
        [UnityEngine.SerializeField]
        private UILabel completionLabel;
        [UnityEngine.SerializeField]
        private UILabel titleLabel;

        public void Bind(string title, int completeCount, int totalCount)
        {
            this.titleLabel.Text = title;
            this.completionLabel.Text = TextUtils.Localize("%StateShareStatFormat", (float)completeCount, (float)totalCount);

            // A total of zero hides the row even though both labels were already set; Unbind hides
            // it the same way.
            this.UITransform.VisibleSelf = totalCount > 0;
        }

        public void Unbind()
        {
            this.UITransform.VisibleSelf = false;
        }
    }
}
