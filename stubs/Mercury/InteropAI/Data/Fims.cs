// Stand-in for the game AI's yields of food, industry, money and science.
namespace Cyrotor.Mercury.Interop.AI.Data
{
	public struct Fims
	{
		public float Food;
		public float Industry;
		public float Money;
		public float Science;

		public float GetTotalFims()
		{
			return this.Food + this.Industry + this.Money + this.Science;
		}
	}
}
