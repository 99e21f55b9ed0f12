using System;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// A binding that will modify the pivot of the RectTransform attached
  /// to the RectTransformPivotBinding component.
  /// </summary>
  [BindingTypes(new Type[] {typeof(float), typeof(Vector2), typeof(Vector3)})]
  public class RectTransformPivotBinding : Binding
  {
    [SerializeField]
    private EPivotAxis _floatPivotAxis;

    private readonly LazyObject<RectTransform> _rect;

    /// <summary>
    /// Default constructor
    ///
    /// If the value set to this binding is a float, it is by default set in the X axis
    /// Use the <see cref="EPivotAxis"/> if you want to change this.
    /// </summary>
    public RectTransformPivotBinding()
    {
      // GetComponent cannot run in a constructor; the lookup waits for the first read of Value.
      _rect = new LazyObject<RectTransform>(GetComponent<RectTransform>);
    }

    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      if (obj is float)
      {
        var floatValue = (float) obj;
        // pivot is a struct copy, so the edited value only takes effect when it is written back
        // below.
        var pivot = _rect.Value.pivot;

        switch (_floatPivotAxis)
        {
          // None leaves the pivot unchanged, and an undeclared enum value throws.
          case EPivotAxis.None:
            break;

          case EPivotAxis.X:
            pivot.x = floatValue;
            break;

          case EPivotAxis.Y:
            pivot.y = floatValue;
            break;

          default:
            throw new ArgumentOutOfRangeException();
        }

        _rect.Value.pivot = pivot;
      }
      else if (obj is Vector3)
      {
        var vector =  (Vector3) obj;
        // The Vector3 is narrowed to a Vector2, so its z is dropped.
        _rect.Value.pivot = vector;
      }
      else if (obj is Vector2)
      {
        var vector = (Vector2) obj;
        _rect.Value.pivot = vector;
      }
    }
  }
}
