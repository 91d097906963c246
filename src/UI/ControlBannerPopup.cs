/*
 * Abstract UIPanel base for control-banner popups; it adds no members.
 */
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public abstract class ControlBannerPopup : UIPanel
    {
    }
}
