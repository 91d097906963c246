/*
 * Base for persona content entries that share one tooltip target per item. Load binds the tooltip
 * once to a private TitleAndDescription object. Bind and Unbind then only rewrite that object's
 * title, description and debug info, and show or hide the item. The tooltip therefore reads
 * whatever the target holds at the moment, and its binding stays in place until Unload.
 */
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public abstract class LobbySlot_SettingsPanel_PersonaContentItem : Cyrotor.UI.UIComponent
    {
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Interactables.UITooltip tooltip = default;
        /// <summary>
        /// Created once per item and never replaced, so the binding made in Load follows every
        /// later Bind and Unbind.
        /// </summary>
        private TooltipTarget tooltipTarget = new TooltipTarget();

        public virtual void Bind(Cyrotor.UI.UIMapper uiMapper, string name)
        {
            tooltipTarget.DebugInfo = name;
            BindTooltip(uiMapper, name);
            UITransform.VisibleSelf = true;
        }

        public virtual void Unbind()
        {
            UITransform.VisibleSelf = false;
            UnbindTooltip();
            tooltipTarget.DebugInfo = string.Empty;
        }

        protected override void Load()
        {
            base.Load();
            tooltip.Bind(Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, tooltipTarget);
        }

        protected override void Unload()
        {
            tooltip.Unbind(true);
            base.Unload();
        }

        private void BindTooltip(Cyrotor.UI.UIMapper uiMapper, string name)
        {
            if (uiMapper != null)
            {
                tooltipTarget.Title = uiMapper.Title;
                tooltipTarget.Description = uiMapper.Description;
            }
            else
            {
                // A null mapper still yields a filled tooltip: error text naming the entry, and
                // error text for the missing mapper.
                tooltipTarget.Title = Utils.TextUtils.ErrorText(name);
                tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
            }
        }

        private void UnbindTooltip()
        {
            tooltipTarget.Title = string.Empty;
            tooltipTarget.Description = string.Empty;
        }

        private class TooltipTarget : Cyrotor.Mercury.UI.Tooltips.TitleAndDescription
        {
        }
    }
}
