using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// Used to set the Rect Transform Anchors, Size Delta and Scale
  /// This binding can set any value to any of the properties, you need to specify
  /// the type of the value you are using (float, Vector2 or Vector3), and on
  /// which of the properties you want to apply it (anchors, size or scale).
  /// 
  /// For the float you need to specify if you want to update the X, Y or Z values.
  /// For the Vector values you just need to set the value you want.
  /// 
  /// You can also do the changes relative to the value read when this is awakened
  /// </summary>
  [RequireComponent(typeof(RectTransform))]
  public class RectTransformResizerBinding : Binding
  {
    [SerializeField, UsedImplicitly]
    private ERectTransformProperty _propertyToChange;

    [Tooltip("Input value expected by the binding.")]
    [SerializeField, UsedImplicitly]
    private EInputType _inputType;

    [Tooltip("If true, value will be multiplied by the initial value.")]
    [SerializeField, UsedImplicitly]
    private bool _relativeToStart;

    private RectTransform _rectTransform;

    private Vector3 _initialValue;

    /// <summary>
    /// Gets the actual value of the property being changed
    /// </summary>
    public Vector3 GetValue()
    {
      // Anchors and size delta are Vector2, so their z reads back as 0.
      switch (_propertyToChange)
      {
        case ERectTransformProperty.AnchorMin:
          return _rectTransform.anchorMin;

        case ERectTransformProperty.AnchorMax:
          return _rectTransform.anchorMax;

        case ERectTransformProperty.SizeDelta:
          return _rectTransform.sizeDelta;

        case ERectTransformProperty.LocalScale:
          return _rectTransform.localScale;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Changes the property value with the input Value
    /// </summary>
    public void SetValue(Vector3 value)
    {
      switch (_propertyToChange)
      {
        case ERectTransformProperty.AnchorMin:
          // Vector2 properties take only x and y of the value; z is dropped.
          _rectTransform.anchorMin = value;
          break;

        case ERectTransformProperty.AnchorMax:
          _rectTransform.anchorMax = value;
          break;

        case ERectTransformProperty.SizeDelta:
          _rectTransform.sizeDelta = value;
          break;

        case ERectTransformProperty.LocalScale:
          _rectTransform.localScale = value;
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <inheritdoc/>
    protected override void Awake()
    {
      _rectTransform = GetComponent<RectTransform>();
      // Must run before any SetValue: both setters need _rectTransform, and relative mode
      // multiplies by the value read here.
      _initialValue = GetValue();

      base.Awake();
    }

    /// <summary>
    /// Update the two axis together
    /// </summary>
    private void UpdateVector(object obj)
    {
      // Values that are neither vector type, including null, set the property to zero.
      var value = Vector3.zero;

      if (obj is Vector3)
      {
        value = (Vector3) obj;
      }
      else if (obj is Vector2)
      {
        value = (Vector2) obj;
      }

      if (_relativeToStart)
      {
        // Per-axis product, e.g. input (2, 0.5) with starting size (100, 40) gives (200, 20).
        value.Scale(_initialValue);
      }

      SetValue(value);
    }


    /// <summary>
    /// Update just one axis
    /// </summary>
    private void UpdateAxis(object obj)
    {
      // A null value converts to 0; a value that cannot be converted to float throws.
      var value = Convert.ToSingle(obj);
      var currentValue = GetValue();
      Vector3 newValue;

      switch (_inputType)
      {
        case EInputType.XValue:
          // Only the chosen axis changes; the others keep their current values, not the starting
          // ones. With relative mode and starting x 100, an input of 0.5 gives x 50.
          newValue = new Vector3(_relativeToStart ? value * _initialValue.x : value, currentValue.y, currentValue.z);
          break;

        case EInputType.YValue:
          newValue = new Vector3(currentValue.x, _relativeToStart ? value * _initialValue.y : value, currentValue.z);
          break;

        case EInputType.ZValue:
          newValue = new Vector3(currentValue.x, currentValue.y, _relativeToStart ? value * _initialValue.z : value);
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }

      SetValue(newValue);
    }

    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      // Every EInputType other than Vector treats the value as a single float.
      if (_inputType == EInputType.Vector)
      {
        UpdateVector(obj);
      }
      else
      {
        UpdateAxis(obj);
      }
    }
  }
}
