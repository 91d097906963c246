/*
 * Holds the data behind a status tooltip in one of two shapes. One is a single category with title
 * and description from its UI mapper; the other is several categories under generic text keys.
 * Both Refresh overloads clear the name list first, so it holds exactly the categories from the
 * latest call. Clear resets the entity and the names along with the base fields.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor;
using Cyrotor.UI;
using ListOfEntityStatusSummaryValues = Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.EntityStatusSummary.StatusCategoryInfo>;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class StatusCategoryTooltipTarget : TitleAndDescription, IStatusEntityProvider
    {
        public SimulationEntityGUID SimulationEntityGUID { get; private set; }
        /// <summary>
        /// One list instance kept for the object's life; it is cleared and refilled, never
        /// replaced.
        /// </summary>
        public ListOfStruct<StaticString> StatusCategoriesNames { get; private set; } = new ListOfStruct<StaticString>();
        /// UNSAFE -- Use <see cref="StatusCategoriesNames"/> instead
        public StaticString StatusCategoryName => StatusCategoriesNames.Data[0];

        /// <summary>
        /// A missing mapper makes the title the raw category name as error text and the description
        /// a message naming that category. Only this overload sets DebugInfo.
        /// </summary>
        public void Refresh(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo, SimulationEntityGUID simulationEntityGuid)
        {
            this.StatusCategoriesNames.Clear();
            UIMapper categoryMapper = statusCategoryInfo.CategoryName.GetUIMapper();

            this.Title = categoryMapper?.Title ?? TextUtils.ErrorText(statusCategoryInfo.CategoryName.ToString());
            this.Description = categoryMapper?.Description ?? TextUtils.ErrorText($"Missing UIMapper for {nameof(StatusCategory)}: '{statusCategoryInfo.CategoryName.ToString()}'.");
            this.SimulationEntityGUID = simulationEntityGuid;
            this.StatusCategoriesNames.Add(statusCategoryInfo.CategoryName);
            this.DebugInfo = statusCategoryInfo.CategoryName.ToString();
        }

        /// <summary>
        /// Copies each category name in the given order. The title and description are fixed keys,
        /// the same for any count.
        /// </summary>
        public void Refresh(ListOfEntityStatusSummaryValues statusCategories, SimulationEntityGUID simulationEntityGuid)
        {
            this.StatusCategoriesNames.Clear();
            this.Title = "%TooltipMultipleStatusTitle";
            this.Description = "%TooltipMultipleStatusDescription";
            this.SimulationEntityGUID = simulationEntityGuid;

            int count = statusCategories.Length;
            for (int i = 0; i < count; ++i)
                this.StatusCategoriesNames.Add(statusCategories.Data[i].CategoryName);
        }

        /// <summary>
        /// Also resets the entity GUID to Zero and empties the name list.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.SimulationEntityGUID = SimulationEntityGUID.Zero;
            this.StatusCategoriesNames.Clear();
        }
    }
}
