// Stand-in for the game's interop type StatusCategoryCanceledNotificationData.EntityInfo.
namespace Cyrotor.Mercury.Interop
{
	public partial struct StatusCategoryCanceledNotificationData
	{
		public struct EntityInfo
		{
			public int TileIndex;

			public string EntityName;
		}
	}
}
