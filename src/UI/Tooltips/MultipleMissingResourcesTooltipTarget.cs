/*
 * Tooltip target holding an array of resource access infos with a separate count, both exposed
 * through IResourcePrerequisitesProvider.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public class MultipleMissingResourcesTooltipTarget : Cyrotor.Mercury.UI.Tooltips.TitleAndDescription, Cyrotor.Mercury.UI.Tooltips.IResourcePrerequisitesProvider
	{
		Cyrotor.Mercury.Interop.ResourceAccessInfo[] Cyrotor.Mercury.UI.Tooltips.IResourcePrerequisitesProvider.ResourceAccessInfos
		{
			get
			{
				return this.ResourceAccessInfos;
			}
		}

		int Cyrotor.Mercury.UI.Tooltips.IResourcePrerequisitesProvider.ResourceAccessInfosCount
		{
			get
			{
				return this.ResourceAccessInfosCount;
			}
		}

		/// <summary>
		/// Drops the array and sets the count to -1; the count is stored apart from the array's
		/// length.
		/// </summary>
		public override void Clear()
		{
			this.ResourceAccessInfos = null;
			this.ResourceAccessInfosCount = -1;
			base.Clear();
		}

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] ResourceAccessInfos;

		public int ResourceAccessInfosCount;
	}
}
