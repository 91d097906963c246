/*
 * Checks a content prerequisite against the downloadable content service or a session bit mask; a
 * prerequisite id of 0 means no content is required, so every check passes at once.
 */
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.DigitalDistribution;
namespace Cyrotor.Mercury
{
    public static class DownloadableContentHelper
    {
        public static bool IsInstalled(IDownloadableContentService service, ref DownloadableContentPrerequisite prerequisite)
        {
            if (prerequisite.DownloadableContent == 0)
                return true;

            return service.IsInstalled((int)prerequisite.DownloadableContent);
        }

        public static bool IsDlcContentVisible(IDownloadableContentService service, ref DownloadableContentPrerequisite prerequisite)
        {
            if (prerequisite.DownloadableContent == 0)
                return true; // invariant visibility

            DownloadableContent dlcContent;
            if (!service.TryGetValue((int)prerequisite.DownloadableContent, out dlcContent))
                return false; // unknown content

            // Known content is visible when it is installed, or when its display flags ask for
            // locked content to be listed anyway.
            return service.IsInstalled((int)prerequisite.DownloadableContent) || (dlcContent.DisplayFlags & DownloadableContentDisplayFlags.DisplayLockedContent) != 0;
        }

        public static bool IsValidInSession(int activeDLCBits, ref DownloadableContentPrerequisite prerequisite)
        {
            if (prerequisite.DownloadableContent == 0)
                return true;

            // Each content id owns one bit of the mask: id 3 tests 1 << 3 = 8, so a mask of 0b1010
            // passes and 0b0101 fails.
            return ((1 << (int)prerequisite.DownloadableContent) & activeDLCBits) != 0;
        }
    }
}
