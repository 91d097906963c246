/*
 * Paints a religion badge. Every picto image gets the picto found for the religion, and the
 * background takes the color found from the religion together with the religion snapshot's tenet
 * info.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using UnityEngine.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Graphics.Text;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Session;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class ReligionMacaroon : UIComponent
    {
        [SerializeField]
        UIImage[] picto;
        [SerializeField]
        UIAbstractImage coloredBackground;

        public void Refresh(ref ReligionInfo religionInfo)
        {
            ref ArrayWithFrame<TenetInfo> tenetInfo = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;
            var pic = GameUtils.Religion.FindPicto(ref religionInfo);

            // A null picto array is treated as empty, so only the background color is set.
            for (int i = 0, iLength = picto?.Length ?? 0; i < iLength; i++)
            {
                picto[i].Texture = pic;
            }

            coloredBackground.Color = Utils.GameUtils.Religion.FindColor(ref religionInfo, ref tenetInfo);
        }

        public void Clear()
        {
        }
    }
}
