/*
 * Copies the chosen axes of a bound Vector3 onto the transform's local scale, leaving unchecked
 * axes as they are.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  [BindingTypes(new [] {typeof(Vector3)})]
  public class ScaleBinding : Binding
  {
    private Transform _rect;
    [SerializeField, UsedImplicitly] private bool _updateX = true;
    [SerializeField, UsedImplicitly] private bool _updateY = true;
    [SerializeField, UsedImplicitly] private bool _updateZ = true;

    /// <inheritdoc />
    protected override void Awake()
    {
      // Cached before base.Awake so SetValue can read it.
      _rect = transform;
      base.Awake();
    }

    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      // Null or a non-Vector3 value becomes (1,1,1), so every enabled axis resets to scale 1.
      var value = obj as Vector3? ?? Vector3.one;
      var localScale = _rect.localScale;

      if (_updateX)
      {
        localScale.x = value.x;
      }

      if (_updateY)
      {
        localScale.y = value.y;
      }

      if (_updateZ)
      {
        localScale.z = value.z;
      }

      _rect.localScale = localScale;
    }
  }
}
