using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// A binding that will change the localPosition of its RectTransform
  ///
  /// When the binding value is a vector2 the z is internally set to 0.
  /// </summary>
  [BindingTypes(new [] {typeof(Vector2), typeof(Vector3)})]
  public class RectTransformLocalPositionBinding : Binding
  {
    private readonly LazyObject<RectTransform> _rect;

    public RectTransformLocalPositionBinding()
    {
      // GetComponent cannot run in a constructor, so the lookup waits for the first read of Value.
      _rect = new LazyObject<RectTransform>(GetComponent<RectTransform>);
    }

    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      // Values of any other type, including null, leave the position as it is.
      if (obj is Vector3)
      {
        var vector3 = (Vector3) obj;
        _rect.Value.localPosition = vector3;
      }
      else if (obj is Vector2)
      {
        var vector2 = (Vector2) obj;
        _rect.Value.localPosition = vector2;
      }
    }
  }
}
