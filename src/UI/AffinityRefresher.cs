/*
 * Value type that collects what is needed to show and drive one affinity. It holds the gameplay
 * orientation and its action type, callbacks to launch, refresh, bind and unbind the affinity, and
 * display strings and pictos read once at construction from the enum UI mappers. The constructor
 * reads the orientation's AffinityUIMapper and the action's UIMapper. When either mapper is
 * missing, every text field that mapper would fill gets the same error text and the picto becomes
 * UITexture.None. RefreshAffinityDelegate takes both the empire info and the refresher by ref, so
 * a refresh callback can write into the caller's copy of this struct.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    internal struct AffinityRefresher
    {
        public delegate void RefreshAffinityDelegate(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityDataProvider);

        public string AffinityActiveDescription;

        public string AffinityActiveTitle;

        public Cyrotor.UI.UITexture AffinityPictoTexture;

        public string OriginalAffinityTitle;

        public string OriginalTooltipAffinityDescription;

        public string OriginalTooltipAffinityTitle;

        public RefreshAffinityDelegate RefreshAffinity;

        public string OriginalAffinityActionTitle;

        public Cyrotor.UI.UITexture AffinityActionPictoTexture;

        public AffinityActionType AffinityActionType;

        public GameplayOrientation GameplayOrientation;

        public Action<bool> LaunchAffinity;

        public string OriginalAffinityActionDescription;

        public Action BindAffinity;

        public Action UnbindAffinity;

        public AffinityRefresher(GameplayOrientation gameplayOrientation, AffinityActionType affinityActionType, Action<bool> launchAffinity, RefreshAffinityDelegate refreshAffinity, Action bindAffinity, Action unbindAffinity)
        {
            this.AffinityActionType = affinityActionType;
            this.GameplayOrientation = gameplayOrientation;
            this.LaunchAffinity = launchAffinity;
            this.RefreshAffinity = refreshAffinity;
            this.BindAffinity = bindAffinity;
            this.UnbindAffinity = unbindAffinity;

            // Typed lookup, so the affinity-specific AffinityTooltipTitle, ActiveAbilityTitle and
            // ActiveAbilityDescription can be read.
            AffinityUIMapper gameplayOrientationUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<AffinityUIMapper>(gameplayOrientation);

            if (gameplayOrientationUIMapper != null)
            {
                this.OriginalAffinityTitle = gameplayOrientationUIMapper.Title;
                this.OriginalTooltipAffinityDescription = gameplayOrientationUIMapper.Description;
                this.OriginalTooltipAffinityTitle = gameplayOrientationUIMapper.AffinityTooltipTitle;
                this.AffinityActiveDescription = gameplayOrientationUIMapper.ActiveAbilityDescription;
                this.AffinityActiveTitle = gameplayOrientationUIMapper.ActiveAbilityTitle;
                this.AffinityPictoTexture = gameplayOrientationUIMapper.GetImage(DataUtils.ImageSize.Picto);
            }
            else
            {
                // The missing-mapper branch still assigns each of these fields, here all with one
                // shared error string.
                string error = Utils.TextUtils.ErrorText("Missing GameplayOrientationUIMapper " + gameplayOrientation.GetType().Name);

                this.OriginalAffinityTitle = error;
                this.OriginalTooltipAffinityDescription = error;
                this.OriginalTooltipAffinityTitle = error;
                this.AffinityActiveDescription = error;
                this.AffinityActiveTitle = error;
                this.AffinityPictoTexture = Cyrotor.UI.UITexture.None;
            }

            Cyrotor.UI.UIMapper affinityActionUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(affinityActionType);

            if (affinityActionUIMapper != null)
            {
                this.AffinityActionPictoTexture = affinityActionUIMapper.GetImage(DataUtils.ImageSize.Picto);
                this.OriginalAffinityActionTitle = affinityActionUIMapper.Title;
                this.OriginalAffinityActionDescription = affinityActionUIMapper.Description;
            }
            else
            {
                // Same fallback for the action mapper: both text fields get the error string and
                // the picto is UITexture.None.
                string error = Utils.TextUtils.ErrorText("Missing AffinityActionTypeUIMapper " + affinityActionType.GetType().Name);

                this.AffinityActionPictoTexture = Cyrotor.UI.UITexture.None;
                this.OriginalAffinityActionTitle = error;
                this.OriginalAffinityActionDescription = error;
            }
        }
    }
}
