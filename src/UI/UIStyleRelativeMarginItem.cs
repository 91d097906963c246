/*
 * Style item type that carries a RelativeMargins value through UIStyleItemImpl.
 */
using Cyrotor.UI.Styles.Data;

#nullable enable
namespace Cyrotor.Mercury.UI
{
  public class UIStyleRelativeMarginItem : UIStyleItemImpl<RelativeMargins>
  {
  }
}
