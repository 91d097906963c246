// Stand-in for the maker's UI trait interfaces: a component exposing a value of a kind.
using UnityEngine;

namespace Cyrotor.UI.Traits
{
	public interface IUITrait<T>
	{
	}

	public interface IUITraitColor
	{
		Color Color { get; set; }
	}
}
