// Stand-in for the game AI's repository of entities by identifier; it holds what is added and starts empty.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop.AI
{
	public class AIEntityRepository
	{
		private readonly Dictionary<ulong, object> entities = new Dictionary<ulong, object>();

		public static AIEntityRepository Instance { get; } = new AIEntityRepository();

		public void Register(ulong entityId, object entity)
		{
			this.entities[entityId] = entity;
		}

		public void Unregister(ulong entityId)
		{
			this.entities.Remove(entityId);
		}

		public bool TryGetEntity<T>(ulong entityId, out T entity) where T : class
		{
			if (this.entities.TryGetValue(entityId, out object value) && value is T typed)
			{
				entity = typed;
				return true;
			}
			entity = null;
			return false;
		}
	}
}
