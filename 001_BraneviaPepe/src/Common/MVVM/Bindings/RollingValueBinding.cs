using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// Binding used to scroll through any value.
  ///
  /// The values are written to Text, Slider or Image fields as indicated by the component attached to it.
  ///
  /// The value will iterate over the numbers in the set interval. 
  /// If you wish to set a fixed value, you may use <see cref="UseFixedStartingValue"/> and <see cref="FixedStartingValue"/>.
  /// </summary>
  [BindingTypes(new[] {typeof(int), typeof(float)})]
  public class RollingValueBinding : Binding
  {
    /// <summary>
    /// Set to true if the number will be rounded.
    /// </summary>
    public bool RoundValue = true;

    /// <summary>
    /// Set to true if the rolling animation should still run when the value is set while the gameObject is inactive
    /// </summary>
    public bool WaitForActiveToAnimate = false;

    /// <summary>
    /// How are the minimum and maximum duration (in seconds) the rolling animation finishes?
    /// </summary>
    [MinMaxRange(0, 60)]
    [Tooltip("How are the minimum and maximum duration (in seconds) the rolling animation finishes?")]
    public MinMaxRangeData RollingDuration = new MinMaxRangeData(3, 10);

    /// <summary>
    /// Set to true if you want to bypass the starting value with the <see cref="FixedStartingValue"/>
    /// </summary>
    public bool UseFixedStartingValue = false;

    /// <summary>
    /// The fixed value to use as the starting value, for when <see cref="UseFixedStartingValue"/> is true.
    /// </summary>
    public float FixedStartingValue = 0f;

    [Range(0, 10)]
    [Tooltip("This value represent the minimum digits the string must have in order to be transformed in an Unit representation.")]
    public int MinimumNumberDigits;

    // Only the rounded path passes this to ToUnitPresentation.
    [SerializeField]
    private int MaxNumberBeforeRound;

    public UnityEvent OnFinished;

    private bool _initialized;
    private Image _filledSprite;
    private Slider _slider;
    private Text _text;
    private float _startingValue;
    private float _currentValue;
    private float _targetValue;
    private float _speed;
    private float _elapsedDifference;
    private float _difference;

    /// <summary>
    /// Internal flag if method was called in the Awake callback of Unity LifeCycle.
    /// </summary>
    private bool _isOnAwake;

    /// <summary>
    /// Internal flag if method was called in the Start callback of Unity LifeCycle.
    /// </summary>
    private bool _isOnStart;

    /// <summary>
    /// Internal flag if method was called in the OnEnable callback of Unity LifeCycle.
    /// </summary>
    private bool _isOnEnable;

    /// <summary>
    /// The previous applied int value.
    /// </summary>
    private int? _previousAppliedIntValue;

    /// <summary>
    /// The previous applied float value.
    /// </summary>
    private float? _previousAppliedFloatValue;

    /// <summary>
    /// Format for positive.
    /// </summary>
    [Header("Text Configurations")]
    public string PositiveStringFormat = "{0}";


    /// <summary>
    /// Format for zero.
    /// </summary>
    public string ZeroStringFormat = "{0}";


    /// <summary>
    /// Format for negative.
    /// </summary>
    public string NegativeStringFormat = "-{0}";

    /// <inheritdoc />
    protected override void Awake()
    {
      // The lifecycle flags are set only for the duration of the base call, so Finish can tell it
      // was reached from inside Awake, Start or OnEnable and skip OnFinished.
      _isOnAwake = true;
      base.Awake();
      _isOnAwake = false;
    }

    /// <inheritdoc />
    protected override void Start()
    {
      _isOnStart = true;
      base.Start();
      _isOnStart = false;
    }

    /// <inheritdoc />
    protected override void OnEnable()
    {
      _isOnEnable = true;
      base.OnEnable();
      _isOnEnable = false;
    }


    /// <inheritdoc />
    protected override void SetValue(object val)
    {
      // Null and types other than int or float are ignored.
      if (val == null)
      {
        return;
      }

      if (val is int)
      {
        SetValue((int)val);
      }
      else if (val is float)
      {
        SetValue((float)val);
      }
    }

    private void SetValue(float value)
    {
      if (!_initialized)
      {
        Initialize();
      }

      // Set while inactive without WaitForActiveToAnimate: the value is shown at once, Update is
      // disabled and OnFinished is not raised.
      if (!gameObject.activeInHierarchy && !WaitForActiveToAnimate)
      {
        _currentValue = value;
        ApplyCurrentValue();
        enabled = false;
        return;
      }

      // A fill image or slider overrides this below, since the animation then starts from what
      // they currently show.
      if (UseFixedStartingValue)
      {
        _currentValue = FixedStartingValue;
      }

      if (_filledSprite != null)
      {
        _currentValue = _filledSprite.fillAmount;
      }
      else if (_slider != null)
      {
        _currentValue = _slider.value;
      }

      ApplyCurrentValue();
      _startingValue = _currentValue;
      _targetValue = value;

      _difference = Mathf.Abs(_targetValue - _startingValue);
      // Duration grows with the distance: InverseLerp maps a difference of 100 to 100000 onto 0 to
      // 1, clamped. With the default 3 to 10 seconds, a difference of 50 takes 3 s and one of
      // 50050 takes 6.5 s, about 7700 units per second. A zero difference gives maximum speed so
      // the next Update finishes at once.
      _speed = _difference <= 0 ? float.MaxValue : _difference / Mathf.Lerp(RollingDuration.Min, RollingDuration.Max, Mathf.InverseLerp(100, 100000, _difference));
      _elapsedDifference = 0f;
      enabled = true;
    }

    /// <summary>
    /// Initialize the RollingValueBinding class to it's starting state.
    /// </summary>
    private void Initialize()
    {
      // Any combination of Text, Slider and Image may be present; every one found is updated.
      _text = GetComponent<Text>();
      _slider = GetComponent<Slider>();
      _filledSprite = GetComponent<Image>();

      // Porting Sprite Fill Bindings (used for progress bar).
      // Checks if the filled sprite type is a "Filled" type, this prevents player icons from animating
      // on the screen from left to right, this change is allowing a silhouette to be in place and then
      // the player to reveal itself, instead of sliding its way into position.
      if (_filledSprite != null && _filledSprite.type != Image.Type.Filled)
      {
        _filledSprite = null;
      }

      _initialized = true;
    }

    /// <summary>
    /// Applies the current value of the binding <see cref="_currentValue"/> to the target values.
    /// </summary>
    private void ApplyCurrentValue()
    {
      if (RoundValue)
      {
        int newValue = Mathf.RoundToInt(_currentValue);

        // Save a few ticks by not updating the UI every single frame. A fill amount is a fraction
        // of 0 to 1, so it is never rounded and follows every frame.
        if (_previousAppliedIntValue == newValue && _filledSprite == null)
        {
          return;
        }

        if (_text != null)
        {
          // The format is picked from the sign of the unrounded value, while the number passed in
          // is the magnitude; with the default formats, -3 shows as "-" followed by the
          // presentation of 3.
          _text.text = string.Format(GetFormat(_currentValue), StringUtils.ToUnitPresentation(Mathf.Abs(newValue), MinimumNumberDigits, MaxNumberBeforeRound));
        }
        if (_filledSprite != null)
        {
          _filledSprite.fillAmount = _currentValue;
        }
        if (_slider != null)
        {
          _slider.value = newValue;
        }

        _previousAppliedIntValue = newValue;
      }
      else
      {
        // Save a few ticks by not updating the UI every single frame.
        if (_previousAppliedFloatValue == _currentValue)
        {
          return;
        }

        if (_text != null)
        {
          _text.text = string.Format(GetFormat(_currentValue), StringUtils.ToUnitPresentation(Mathf.Abs(_currentValue).ToString(), MinimumNumberDigits));
        }
        if (_filledSprite != null)
        {
          _filledSprite.fillAmount = _currentValue;
        }
        if (_slider != null)
        {
          _slider.value = _currentValue;
        }

        _previousAppliedFloatValue = _currentValue;
      }
    }

    /// <summary>
    /// Get the string format to use in this binding.
    /// </summary>
    /// <param name="value">Value to base the format to use.</param>
    /// <returns>Return a format based on the value.</returns>
    private string GetFormat(float value)
    {
      // Only an exact zero uses ZeroStringFormat.
      if (value > 0)
      {
        return PositiveStringFormat;
      }

      if (value < 0)
      {
        return NegativeStringFormat;
      }

      return ZeroStringFormat;
    }

    private void Update()
    {
      // Progress is measured in value units per frame. With Time.deltaTime at zero the animation
      // stops here without calling Finish.
      var elapsedValue = Mathf.Abs(_speed * Time.deltaTime);
      if (elapsedValue <= 0)
      {
        enabled = false;
        return;
      }

      _elapsedDifference += elapsedValue;
      // Fraction of the distance covered; Mathf.Lerp clamps it, so overshoot in the last frame
      // lands exactly on the target.
      _currentValue = Mathf.Lerp(_startingValue, _targetValue, _elapsedDifference / _difference);

      ApplyCurrentValue();

      if (_elapsedDifference >= _difference)
      {
        Finish();
      }
    }

    private void Finish()
    {
      //Do not execute the event if the method was called in the OnEnable, Awake or Start callbacks
      if (_isOnAwake || _isOnEnable || _isOnStart)
      {
        return;
      }

      if (OnFinished != null)
      {
        OnFinished.Invoke();
      }
      enabled = false;
    }
  }
}
