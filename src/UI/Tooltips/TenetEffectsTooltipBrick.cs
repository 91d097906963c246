/*
 * Shows the translated effects of the tenet definition supplied by the target and returns true
 * only when that text is non-empty; Load and Unbind set the label back to empty text so a previous
 * tenet's effects are not left behind.
 */
using UnityEngine;

using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class TenetEffectsTooltipBrick : TooltipBrick
    {
        public override void Unbind()
        {
            this.tenetEffects.Text = string.Empty;
            base.Unbind();
        }
        protected override void Load()
        {
            base.Load();
            this.tenetEffects.Text = string.Empty;
        }

        protected override bool Bind(string message, object target, object context)
        {
            base.Bind(message, target, context);

            ITenetDefinitionProvider provider = target as ITenetDefinitionProvider;

            if (provider == null)
            {
                return false;
            }

            this.tenetEffects.Text = provider.TenetDefinition.TranslateEffects();

            return !string.IsNullOrEmpty(this.tenetEffects.Text);
        }

        [SerializeField]
        private UILabel tenetEffects;
    }
}
