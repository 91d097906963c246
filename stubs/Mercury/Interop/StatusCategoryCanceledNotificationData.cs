// Stand-in for the game's interop type StatusCategoryCanceledNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct StatusCategoryCanceledNotificationData
	{
		public string AllEntitiesLocalizedType;

		public Cyrotor.StaticString CancelledStatusCategoryDefinitionName;

		public Cyrotor.Mercury.Interop.StatusCategoryCanceledNotificationData.EntityInfo[] Entities;
	}
}
