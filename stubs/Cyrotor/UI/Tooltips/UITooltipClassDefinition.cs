// Stand-in for the maker's UI tooltip class definition: the list of bricks a tooltip shows.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.UI.Tooltips
{
	public class UITooltipClassDefinition : Cyrotor.Framework.DatatableElement
	{
		[SerializeField]
		private List<UITooltipBrickDefinition> brickDefinitions = new List<UITooltipBrickDefinition>();

		public int BrickDefinitionsCount
		{
			get
			{
				return this.brickDefinitions.Count;
			}
		}

		public UITooltipBrickDefinition GetBrickDefinition(int index)
		{
			return this.brickDefinitions[index];
		}

		public void AddBrickDefinition(UITooltipBrickDefinition brickDefinition)
		{
			this.brickDefinitions.Add(brickDefinition);
		}

		public override string ToString()
		{
			return this.name;
		}
	}

	public class UITooltipBrickDefinition
	{
		public Transform Prefab;
	}
}
