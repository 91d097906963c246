// Stand-in for the effects system's buffer of effect anchors.
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Fx;

namespace Cyrotor.Mercury.Fx.HgFx
{
	public class FxComponentBlobHgFxAnchorDataBuffer : FxComponentBlobBuffer<HgFxAnchorData>
	{
	}
}
