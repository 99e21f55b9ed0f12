/*
 * Counts a Text up from zero to a bound int or float over roughly CountingTime seconds, writing
 * each step through Format. Enabling the object or setting a new value restarts the count from
 * zero, and Update advances it only while a count is pending.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  [RequireComponent(typeof(Text))]
  [BindingTypes(new[] { typeof(int) })]
  [BindingTypes(new[] { typeof(float) })]
  public class RollingValueTextBinding : Binding
  {
    public string Format = "{0}";
    public float CountingTime;

    private float _targetValue;
    private float _currentValue;
    private float _elapsedCountingTime;
    private bool _shouldBeginCounting;
    private Text _text;
    private bool _isInitialized;
    private bool _shouldRoundValue;

    protected override void OnEnable()
    {
      Initialize();
      Reset();
    }

    private void Initialize()
    {
      if (_isInitialized)
      {
        return;
      }

      // Runs once; an empty Format falls back to "{0}" so string.Format always has a placeholder.
      _isInitialized = true;
      _text = GetComponent<Text>();
      if (string.IsNullOrEmpty(Format))
      {
        Format = "{0}";
      }
    }

    private void Reset()
    {
      _targetValue = 0;
      _currentValue = 0;
      _elapsedCountingTime = 0;
      _shouldBeginCounting = false;

      // A non-positive CountingTime becomes 0.1 seconds, which also keeps the ratio in Update from
      // dividing by zero.
      if (CountingTime <= 0)
      {
        CountingTime = 0.1f;
      }

      SetText(0);
    }

    protected override void SetValue(object value)
    {
      Initialize();
      Reset();

      if (value is int)
      {
        // Int values are shown truncated while counting, so 4.9 displays as 4.
        _shouldRoundValue = true;
        _targetValue = (int) value;
      }
      else if (value is float)
      {
        _shouldRoundValue = false;
        _targetValue = (float) value;
      }
      else
      {
        // Other types leave the text at zero with no count started.
        return;
      }
      _shouldBeginCounting = true;
    }

    private void SetText(float value)
    {
      _text.text = string.Format(Format, value);
    }

    public void Update()
    {
      if (!_shouldBeginCounting)
      {
        return;
      }

      if (_targetValue != _currentValue)
      {
        // The ratio grows by Time.deltaTime/CountingTime, so the target is reached
        // after about CountingTime seconds.
        _elapsedCountingTime += Time.deltaTime;
        _currentValue =
          Mathf.Lerp(_currentValue, _targetValue, _elapsedCountingTime/CountingTime);
        SetText(_shouldRoundValue ? (int) _currentValue : _currentValue);
      }
      else
      {
        // Once the ratio reaches 1, Lerp returns the target exactly, the values match and counting
        // stops.
        _shouldBeginCounting = false;
      }
    }
  }
}
