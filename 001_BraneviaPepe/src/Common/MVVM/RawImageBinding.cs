/*
 * Drives a RawImage from either a bare Texture or a RawImageBindingSetup. A setup's Loading state
 * shows a loading wheel. Its On state shows the texture, starting transparent when loading took
 * longer than _maxLoadingTimeWithoutFadeIn, in which case Update raises alpha over
 * _fadeInDuration. Awake makes the image transparent before base.Awake binds.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.MVVM.Bindings;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(RawImage))]
    [BindingTypes(typeof(Texture), typeof(RawImageBindingSetup))]
    public class RawImageBinding : Binding
    {
        [SerializeField]
        [FormerlySerializedAs("SetNativeSizeAfterBinding")]
        private bool _setNativeSizeAfterBinding;
        [SerializeField] [Header("Legacy Configuration")] private bool _disableImageWhenNullValue;
        /// <summary>
        /// Prefab cache loaded from Resources on first need and shared by every instance.
        /// </summary>
        private static GameObject _loadingWheelPrefab;
        private RawImage _rawImage;
        [SerializeField] [Header("Optional Parameters")]
        [Tooltip("If no prefab is specified, we instantiate it when needed.")]
        private GameObject _loadingWheel;
        /// <summary>
        /// Realtime of the last Loading state, which On measures against.
        /// </summary>
        private float _loadingStartTime;
        private bool _isFadingIn;

        [SerializeField] private float _maxLoadingTimeWithoutFadeIn = 0.2f;
        [SerializeField] private float _fadeInDuration = 0.3f;

        private bool _isInitialized;

        protected override void Awake()
        {
            _rawImage = GetComponent<RawImage>();

            // since this bind is called on Awake, we need to set alpha 0 so we're sure it won't be shown as null
            _rawImage.color = new Color(_rawImage.color.r, _rawImage.color.g, _rawImage.color.b, 0f);

            base.Awake();
        }

        protected override void SetValue(object val)
        {
            // Every value that isn't a setup, including null, takes the texture path.
            var setup = val as RawImageBindingSetup;
            if (setup == null)
            {
                LegacySetValue(val);
            }
            else
            {
                SetValue(setup);
            }
        }

        private void LegacySetValue(object val)
        {
            // A null value or one that isn't a texture leaves the texture and alpha unchanged, and
            // only the enabled flag reacts to it.
            var tex = val as Texture;
            if (tex != null)
            {
                _rawImage.texture = tex;
                _rawImage.color = new Color(_rawImage.color.r, _rawImage.color.g, _rawImage.color.b, 1);
                if (_setNativeSizeAfterBinding)
                {
                    _rawImage.SetNativeSize();
                }
            }

            if (_disableImageWhenNullValue)
            {
                _rawImage.enabled = tex != null;
            }
        }

        private void SetValue(RawImageBindingSetup setup)
        {
            // The wheel is set up on the first setup value, so use with bare textures alone never
            // creates one.
            InitializeLoadingWheel();

            switch (setup.RawImageBindingState)
            {
                case ERawImageBindingState.Off:
                    _loadingWheel.SetActive(false);
                    _rawImage.enabled = false;
                    break;
                case ERawImageBindingState.Loading:
                    _loadingStartTime = Time.realtimeSinceStartup;
                    _loadingWheel.SetActive(true);
                    _rawImage.enabled = false;
                    break;
                case ERawImageBindingState.On:
                    _loadingWheel.SetActive(false);
                    _rawImage.enabled = true;
                    _rawImage.texture = setup.Texture;
                    if (_setNativeSizeAfterBinding)
                    {
                        _rawImage.SetNativeSize();
                    }

                    // For example, Loading at 10.0 s and On at 10.5 s gives 0.5 > 0.2, so alpha
                    // starts at 0 and fades in. Without an earlier Loading, the start time is 0,
                    // so the time since startup is measured.
                    _isFadingIn = Time.realtimeSinceStartup - _loadingStartTime > _maxLoadingTimeWithoutFadeIn;
                    var alpha = _rawImage.color;
                    _rawImage.color = new Color(alpha.r, alpha.g, alpha.b, _isFadingIn ? 0 : 1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void InitializeLoadingWheel()
        {
            // Runs once per instance.
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;

            if (!_loadingWheel)
            {
                if (!_loadingWheelPrefab)
                {
                    _loadingWheelPrefab = Resources.Load<GameObject>("LoadingWheelSmall");
                }
                _loadingWheel = Instantiate(_loadingWheelPrefab);
            }
            _loadingWheel.transform.SetParent(transform);
            // The wheel keeps unit scale and, when it is a RectTransform, is centred on its
            // anchors.
            _loadingWheel.transform.position = Vector3.zero;
            _loadingWheel.transform.localScale = Vector3.one;

            var rectTransform = _loadingWheel.transform as RectTransform;
            if (rectTransform != null)
            {
                rectTransform.anchoredPosition = Vector2.zero;
            }
        }

        private void Update()
        {
            if (!_isFadingIn)
            {
                return;
            }

            var color = _rawImage.color;
            // The step is 1 / _fadeInDuration per second: with 0.3, about 3.33 alpha per second,
            // so alpha goes from 0 to 1 in 0.3 s.
            color.a = Mathf.MoveTowards(color.a, 1, 1 / _fadeInDuration * Time.deltaTime);

            // Snaps to exactly 1 and stops the fade.
            if (Mathf.Approximately(color.a, 1))
            {
                color.a = 1;
                _isFadingIn = false;
            }

            _rawImage.color = color;
        }
    }
}
