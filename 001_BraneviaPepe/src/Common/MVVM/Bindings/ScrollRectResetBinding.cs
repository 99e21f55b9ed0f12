using UnityEngine;
using UnityEngine.UI;
using Branevia.Util;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// Resets the scrollrect's normalized position to the start whenever a value is set, whatever the value is
  /// </summary>
  public class ScrollRectResetBinding : Binding
  {
    private readonly LazyObject<ScrollRect> _scrollRect;

    /// <summary>
    /// We need to wait for the next Update to reset the value to allow the ScrollRect to be rebuilt
    /// </summary>
    private bool _resetNextFrame = false;

    /// <summary>
    /// Frame in which the reset was requested, in order to detect whether the frame has already passed
    /// </summary>
    private int _resetRequestedFrame = 0;

    /// <summary>
    /// Default constructor
    /// </summary>
    public ScrollRectResetBinding()
    {
      // GetComponent cannot run in a constructor; the lookup waits for the first read of Value.
      _scrollRect = new LazyObject<ScrollRect>(GetComponent<ScrollRect>);
    }

    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      _resetNextFrame = true;
      // Several values set in one frame produce a single reset.
      _resetRequestedFrame = Time.frameCount;
    }

    /// <summary>
    /// Implements the actual reset on the next frame
    /// </summary>
    private void Update()
    {
      // Strictly greater, so an Update later in the requesting frame still waits.
      if (!_resetNextFrame || Time.frameCount <= _resetRequestedFrame) 
        return;

      _resetNextFrame = false;

      if (_scrollRect.Value.horizontal)
      {
        // Horizontal 0 is the left edge and vertical 1 the top.
        _scrollRect.Value.horizontalNormalizedPosition = 0;
      }

      if (_scrollRect.Value.vertical)
      {
        _scrollRect.Value.verticalNormalizedPosition = 1;
      }
    }
  }
}
