/*
 * Shows the pictogram of a diplomatic state. When the target also reports a pending state, it adds
 * a separator and the next state's pictogram. Bind fails for targets without a state. With an
 * update provider, Bind also fails when the pending state equals the current one. The separator
 * and next picto are visible only when an update provider exists and the next picto has a defined
 * texture.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

using UnityEngine;


namespace Cyrotor.Mercury.UI.Tooltips
{
    public class DiplomaticStateTypeTooltipBrick : TooltipBrick
    {
        [SerializeField]
        UIImage currentPicto;

        [SerializeField]
        UIImage separator;

        [SerializeField]
        UIImage nextPicto;

        protected override bool Bind(string message, object target, object context)
        {
            if (base.Bind(message, target, context) == false)
                return false;

            var stateTypeProvider = target as IDiplomaticStateTypeProvider;
            if (stateTypeProvider == null)
                return false;

            var stateType = stateTypeProvider.StateType;
            var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(stateType);
            // A missing mapper clears the image instead of leaving the previous texture.
            this.currentPicto.Texture = (uiMapper != null) ? uiMapper.GetImage(DataUtils.ImageSize.Picto) : UITexture.None;

            var updatedStateTypeProvider = target as IDiplomaticStateTypeUpdateProvider;
            if (updatedStateTypeProvider != null)
            {
                var updatedStateType = updatedStateTypeProvider.StateTypeUpdate;
                // An unchanged state hides the whole brick.
                if (stateType == updatedStateType)
                    return false;

                var updatedUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(updatedStateType);
                this.nextPicto.Texture = (updatedUIMapper != null) ? updatedUIMapper.GetImage(DataUtils.ImageSize.Picto) : UITexture.None;
            }


            // Without an update provider, nextPicto keeps its old texture, but isUpdated is false,
            // so the picto and separator stay hidden.
            bool isUpdated = (updatedStateTypeProvider != null) && this.nextPicto.TextureRef.IsDefined;
            this.nextPicto.UITransform.VisibleSelf = isUpdated;
            this.separator.UITransform.VisibleSelf = isUpdated;

            return true;
        }
    }
}
