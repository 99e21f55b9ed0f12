using Branevia.Pepe.Common.Util;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// Data container for <see cref="ScrollRectResetBinding"/>
  /// </summary>
  public class ScrollRectData
  {
    /// <summary>
    /// Value for the normalized position of the Scrollrect
    /// </summary>
    public float Value;

    /// <summary>
    /// Orientation
    /// </summary>
    public EScrollRectOrientation Orientation;  
  }
}
