// Stand-in for the effects system's level build channels.
namespace Cyrotor.Mercury.Fx.HgFx
{
	public enum ChannelEnum
	{
		Layer0 = 0,
		Layer1 = 1,
		Layer2 = 2,
	}
}
