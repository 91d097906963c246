/*
 * Fills a group of labels with the titles of downloadable contents chosen by a bit mask; it grows
 * the label list on demand from a sample label and hides the labels it does not use.
 */
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI.Helpers
{
    /// <summary>
    /// Helps manipulate a list of UILabels
    /// </summary>
    public static class DownloadableContentsHelper
    {
        public static int ReserveDLCsListItems(List<UILabel> allLabels, UITransform labelsGroup, UILabel labelSample, int count)
        {
            int result = allLabels.Count;
            // When there are too few labels, the group is given count children, the list is
            // rebuilt from them and all are hidden; otherwise the list is left unchanged and its
            // current size is returned.
            if (result < count)
            {
                allLabels.Clear();
                labelsGroup.ReserveChildren(count, labelSample.transform);
                labelsGroup.GetComponentsInChildren(allLabels);
                result = allLabels.Count;
                for (int i = 0; i < result; i++)
                {
                    allLabels[i].UITransform.VisibleSelf = false;
                }
            }
            return result;
        }

        public static int RefreshDLCsList(List<UILabel> allLabels, UITransform labelsGroup, UILabel labelSample, IEnumerable<DownloadableContent> downloadableContents, int dlcs)
        {
            int allLabelsCount = allLabels.Count;
            int dlcsCount = 0;

            if (dlcs > 0)
            {
                foreach (DownloadableContent downloadableContent in downloadableContents)
                {
                    // dlcs is a bit mask indexed by each content's Number; for example, dlcs 5
                    // (binary 101) selects the contents numbered 0 and 2. A mask of zero or below
                    // lists nothing.
                    if ((dlcs & (1 << downloadableContent.Number)) != 0)
                    {
                        if (dlcsCount >= allLabelsCount)
                        {
                            // Grows the list to one more label than the number filled so far.
                            allLabelsCount = DownloadableContentsHelper.ReserveDLCsListItems(allLabels, labelsGroup, labelSample, dlcsCount + 1);
                        }
                        allLabels[dlcsCount++].Text = Utils.DataUtils.GetTitle(downloadableContent.Name);
                    }
                }
            }

            for (int i = 0; i < allLabelsCount; i++)
            {
                // Shows exactly the first dlcsCount labels and hides the rest.
                allLabels[i].UITransform.VisibleSelf = i < dlcsCount;
            }

            return dlcsCount;
        }
    }
}
