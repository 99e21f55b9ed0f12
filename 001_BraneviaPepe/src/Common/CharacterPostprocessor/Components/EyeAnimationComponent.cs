/*
 * Drives eye shader properties on a character's head renderers, either from fixed serialized
 * values or from custom curves matched to the Animator's current clip. Start gathers renderers
 * whose name contains "head" and that hold a material named with "eye", and gives each its own
 * copies of those materials. Each Update first picks a value source. If a data holder is set and
 * the current clip on layer 0 has data under its name, the eight curves are sampled at the clip's
 * looped time; otherwise the serialized fields are used. Renderers are written through a property
 * block only when a value changed beyond a tolerance.
 */
using Branevia.DataStructures;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Util;
using Frictionless;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Components
{
    public class EyeAnimationComponent : MonoBehaviour, ICharacterPrefabComponent
    {
        /// <summary>
        /// Reused buffer for the Animator's clip info, so each Update fills it in place instead of
        /// allocating.
        /// </summary>
        private readonly List<AnimatorClipInfo> _clipInfo;

        /// <summary>
        /// Last clip seen on layer 0, compared by reference each frame to detect a clip change.
        /// Resetting it to null forces the next Update to look the clip up again.
        /// </summary>
        private AnimationClip _currentClipObject;
        private string _currentClipName;

        //take care when changing these, the values are set by the custompostprocessor, the order depends on the shaderfunction
        [FormerlySerializedAs("_useOldMethod")]
        public bool UseOldMethod;
        [SerializeField, UsedImplicitly] private string _characterNameForAutoLoading;

        /// <summary>
        /// Fixed values used whenever no curve data applies. Their order is right scale, offset X,
        /// offset Y and lid, then the same four for the left eye, matching the slots of _properties
        /// and _currentAnimationDataCurves.
        /// </summary>
        [Header("Eye Attributes (old method only)")]
        [SerializeField, UsedImplicitly] private float _rightEyeScale;
        [SerializeField, UsedImplicitly] private float _rightEyeOffsetX;
        [SerializeField, UsedImplicitly] private float _rightEyeOffsetY;
        [SerializeField, UsedImplicitly] private float _rightEyeLid;

        
        [SerializeField, UsedImplicitly] private float _leftEyeScale;
        [SerializeField, UsedImplicitly] private float _leftEyeOffsetX;
        [SerializeField, UsedImplicitly] private float _leftEyeOffsetY;
        [SerializeField, UsedImplicitly] private float _leftEyeLid;

        private readonly List<AnimatedRenderer> _renderers;
        /// <summary>
        /// Eight shader properties, filled in Start. Slot i here, slot i in
        /// _currentAnimationDataCurves and the i-th serialized eye field must all describe the same
        /// property.
        /// </summary>
        private AnimatedMaterialProperty[] _properties;

        private Animator _animator;

        private CustomAnimationDataHolder _customAnimationDataHolder;
        private CustomAnimationDataHolder.CustomAnimationData _currentAnimationData;

        /// <summary>
        /// Curves of the current clip's data in the same eight slots. A slot is null when the data
        /// has no curve of that name, and that property then keeps its last value.
        /// </summary>
        private CustomAnimationDataHolder.CustomAnimationCurve[] _currentAnimationDataCurves;

        public EyeAnimationComponent()
        {
            _clipInfo = new List<AnimatorClipInfo>();
            _renderers = new List<AnimatedRenderer>();
            // Sized to the eight eye properties that SetDataCurves fills and Update iterates over.
            _currentAnimationDataCurves = new CustomAnimationDataHolder.CustomAnimationCurve[8];
        }

        private void OnDestroy()
        {
            _customAnimationDataHolder = null;
            _currentAnimationData = null;
            _currentClipObject = null;
            _currentClipName = null;
            _currentAnimationDataCurves = null;

            // The material copies are created per renderer in Start and destroyed here.
            for (int i = 0; i < _renderers.Count; i++)
            {
                _renderers[i].ReleaseMaterials();
            }
        }
        
        public void SetCustomAnimationData(CustomAnimationDataHolder customAnimationDataHolder)
        {
            // A null holder is ignored, so any data already set stays in use.
            if (customAnimationDataHolder == null)
            {
                return;
            }

            _customAnimationDataHolder = customAnimationDataHolder;
            // Clearing the cached clip makes the next Update look up the current clip in the new
            // holder, even if the clip itself has not changed.
            _currentClipObject = null;
        }

        /// <summary>
        /// Only UseOldMethod is carried over. The target must be an EyeAnimationComponent or the
        /// cast throws.
        /// </summary>
        public void CopyTo(ref UnityEngine.Object copyTarget)
        {
            ((EyeAnimationComponent)copyTarget).UseOldMethod = UseOldMethod;
        }

        [UsedImplicitly]
        private void Start()
        {
            // The Animator is read in Update only when a data holder is set.
            _animator = GetComponent<Animator>();

            // These names are the shader's property names, and their order fixes the slot numbers
            // used throughout the component.
            _properties = new[]
            {
                new AnimatedMaterialProperty("_RightEyeScale"),
                new AnimatedMaterialProperty("_RightEyeOffsetX"),
                new AnimatedMaterialProperty("_RightEyeOffsetY"),
                new AnimatedMaterialProperty("_RightEyeLid"),

                new AnimatedMaterialProperty("_LeftEyeScale"),
                new AnimatedMaterialProperty("_LeftEyeOffsetX"),
                new AnimatedMaterialProperty("_LeftEyeOffsetY"),
                new AnimatedMaterialProperty("_LeftEyeLid")
            };
            
            using (var renderers = PooledList<Renderer>.Get())
            {
                // Includes inactive children, so heads that are switched off at start are also
                // wired up.
                GetComponentsInChildren(true, renderers);

                for (int r = 0; r < renderers.Count; r++)
                {
                    Renderer renderer = renderers[r];

                    // Only handle renderers that have an eye material assigned to them
                    if (renderer.name.IndexOf("head", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue;
                    }

                    var materials = renderer.sharedMaterials;

                    for (int i = 0; i < materials.Length; i++)
                    {
                        if (materials[i] == null)
                            continue;

                        if (string.IsNullOrEmpty(materials[i].name))
                            continue; // material has no name
                        
                        // One eye material is enough to adopt the renderer; AnimatedRenderer then
                        // finds every eye material on it.
                        if (materials[i].name.IndexOf("eye", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            _renderers.Add(new AnimatedRenderer(renderer));
                            break;
                        }
                    }
                }
            }

            // This basically says that the data file won't be distributed together with the character
            // prefab. That's why we need to load the data files on rigtime.
            if (UseOldMethod)
            {
                // Without a name to load by, the component disables itself so Update never runs.
                if (string.IsNullOrEmpty(_characterNameForAutoLoading))
                {
                    enabled = false;
                    return;
                }

                // Resolved from the service container; the character name and this GameObject are
                // handed to it to attach eye animation.
                var assets = ServiceFactory.Instance.Resolve<AssetFacade>();
                assets.AttachEyeAnimation(_characterNameForAutoLoading, gameObject);
            }
        }

        /// <summary>
        /// These curve names start lower-case and are matched ordinally against each curve's
        /// PropertyName, so the data must use exactly these spellings. A name that is not found
        /// leaves null in its slot.
        /// </summary>
        private void SetDataCurves(CustomAnimationDataHolder.CustomAnimationData customAnimationData)
        {
            _currentAnimationDataCurves[0] = customAnimationData.GetCurve("_rightEyeScale");
            _currentAnimationDataCurves[1] = customAnimationData.GetCurve("_rightEyeOffsetX");
            _currentAnimationDataCurves[2] = customAnimationData.GetCurve("_rightEyeOffsetY");
            _currentAnimationDataCurves[3] = customAnimationData.GetCurve("_rightEyeLid");

            _currentAnimationDataCurves[4] = customAnimationData.GetCurve("_leftEyeScale");
            _currentAnimationDataCurves[5] = customAnimationData.GetCurve("_leftEyeOffsetX");
            _currentAnimationDataCurves[6] = customAnimationData.GetCurve("_leftEyeOffsetY");
            _currentAnimationDataCurves[7] = customAnimationData.GetCurve("_leftEyeLid");
        }

        [UsedImplicitly]
        private void Update()
        {
            // Stays null, which selects the serialized fallback below, unless three things hold: a
            // holder is set, the Animator reports a clip on layer 0, and that clip has data.
            var currentCustomAnimationData = (CustomAnimationDataHolder.CustomAnimationData)null;

            if (_customAnimationDataHolder != null)
            {
                // Only the first clip entry on layer 0 is considered.
                _animator.GetCurrentAnimatorClipInfo(0, _clipInfo);

                if (_clipInfo.Count > 0)
                {
                    // The lookup and curve resolution run only when the clip object changes, not
                    // every frame.
                    if (_currentClipObject != _clipInfo[0].clip)
                    {
                        _currentClipObject = _clipInfo[0].clip;
                        _currentClipName = _currentClipObject.name;

                        _currentAnimationData = _customAnimationDataHolder.GetAnimation(_currentClipName);

                        // When the new clip has no data, the old curves stay in the array but are
                        // not read, because currentCustomAnimationData then stays null.
                        if (_currentAnimationData != null)
                        {
                            SetDataCurves(_currentAnimationData);
                        }
                    }

                    currentCustomAnimationData = _currentAnimationData;
                }
            }

            var didChange = false;

            if (currentCustomAnimationData == null)
            {
                // The |= operator keeps evaluating every property, since each UpdateValue stores
                // its new value as a side effect. A short-circuiting || would skip the later ones.
                didChange |= _properties[0].UpdateValue(_rightEyeScale);
                didChange |= _properties[1].UpdateValue(_rightEyeOffsetX);
                didChange |= _properties[2].UpdateValue(_rightEyeOffsetY);
                didChange |= _properties[3].UpdateValue(_rightEyeLid);

                didChange |= _properties[4].UpdateValue(_leftEyeScale);
                didChange |= _properties[5].UpdateValue(_leftEyeOffsetX);
                didChange |= _properties[6].UpdateValue(_leftEyeOffsetY);
                didChange |= _properties[7].UpdateValue(_leftEyeLid);
            }
            else
            {
                var animatorState = _animator.GetCurrentAnimatorStateInfo(0);

                // The fractional part of normalizedTime times the clip length gives seconds into
                // the current loop. For example, normalizedTime 2.25 with a 4-second clip gives
                // 1.0. Evaluate then wraps this time again by the curve's own length.
                var animationTime = (animatorState.normalizedTime - Mathf.FloorToInt(animatorState.normalizedTime)) *
                                    _currentClipObject.length;

                for (var i = 0; i < _currentAnimationDataCurves.Length; i++)
                {
                    didChange |= _properties[i].UpdateValue(_currentAnimationDataCurves[i], animationTime);
                }
            }

            // No renderer is touched when all eight values are within tolerance of their last
            // values.
            if (!didChange)
            {
                return;
            }

            for (int i = 0; i < _renderers.Count; i++)
            {
                _renderers[i].ApplyProperties(_properties);
            }
        }

        /// <summary>
        /// Animated materials - handles updating of material properties
        /// </summary>
        private class AnimatedRenderer
        {
            private readonly GameObject _gameObject;
            private readonly Renderer _renderer;

            /// <summary>
            /// Slots in the renderer's material array whose material name contains "eye".
            /// </summary>
            private readonly List<int> _eyeMaterialIndices;

            private readonly MaterialPropertyBlock _propertyBlock;

            /// <summary>
            /// Material copies owned by this renderer wrapper and destroyed by ReleaseMaterials.
            /// </summary>
            private readonly List<Material> _instances = new List<Material>();

            public AnimatedRenderer(Renderer renderer)
            {
                _eyeMaterialIndices = new List<int>();
                _propertyBlock = new MaterialPropertyBlock();

                _renderer = renderer;
                _gameObject = _renderer.gameObject;

                // Locate all materials that need instancing and store their index for when updating them
                for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                {
                    if (renderer.sharedMaterials[i] != null
                        && renderer.sharedMaterials[i].name.IndexOf("eye", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        _eyeMaterialIndices.Add(i);
                    }
                }

                // Reading renderer.sharedMaterials gives a copy of the array; it has to be assigned
                // back for the instances to take effect.
                var materials = renderer.sharedMaterials;

                // Indices may be in non-sequential order, mainly depending on which order the materials were set in 
                // However, this should only dip into the shared materials list, so the overhead should be minimum
                for (int i = 0; i < _eyeMaterialIndices.Count; i++)
                {
                    // Replaces the slot with a new copy of its material and records the copy so it
                    // can be released later.
                    materials[_eyeMaterialIndices[i]] = UnityEngine.Object.Instantiate(materials[_eyeMaterialIndices[i]]);
                    _instances.Add(materials[_eyeMaterialIndices[i]]);
                }

                renderer.sharedMaterials = materials;
            }

            public void ReleaseMaterials()
            {
                // Destroys every copy made in the constructor and then forgets them, so a second
                // call does nothing.
                for (int i = 0; i < _instances.Count; i++)
                {
                    UnityEngine.Object.Destroy(_instances[i]);
                }

                _instances.Clear();
            }

            public void ApplyProperties(IList<AnimatedMaterialProperty> properties)
            {
                // Renderers whose GameObject is inactive in the hierarchy are skipped for this
                // change.
                if (!_gameObject.activeInHierarchy)
                {
                    return;
                }

                for (int i = 0; i < properties.Count; i++)
                {
                    for (int j = 0; j < _eyeMaterialIndices.Count; j++)
                    {
                        // The block belongs to the whole renderer, so each write applies to every
                        // material on it regardless of j.
                        properties[i].UpdatePropertyBlock(_propertyBlock);
                    }
                }

                // SetPropertyBlock applies the block to the whole renderer and leaves the material
                // copies' own values unchanged.
                _renderer.SetPropertyBlock(_propertyBlock);
            }
        }

        /// <summary>
        /// Value class for material pair and property id... just to shorten code
        /// </summary>
        private class AnimatedMaterialProperty
        {
            /// <summary>
            /// Shader property id from Shader.PropertyToID, computed once in the constructor.
            /// </summary>
            private readonly int _propertyId;

            public AnimatedMaterialProperty(string propertyName)
            {
                _propertyId = Shader.PropertyToID(propertyName);
            }

            /// <summary>
            /// Last value written. It starts at zero, so a first update to zero reports no change.
            /// </summary>
            private float _value;

            /// <summary>
            /// Stores the value and returns true only if it differs from the last one beyond
            /// IsAlmost's tolerance.
            /// </summary>
            public bool UpdateValue(float newValue)
            {
                if (IsAlmost(newValue, _value))
                {
                    return false;
                }

                _value = newValue;
                return true;
            }

            /// <summary>
            /// The default epsilon, 10e-6f, equals 1e-5.
            /// </summary>
            private static bool IsAlmost(float v1, float v2, float epsilon = 10e-6f)
            {
                // https://realtimecollisiondetection.net/blog/?p=89
                // https://en.wikipedia.org/wiki/Floating-point_arithmetic#Testing_for_equality

                float absA = Math.Abs(v1);
                float absB = Math.Abs(v2);

                float diff = Math.Abs(v1 - v2);

                if (v1 == v2) // shortcut, handles infinities
                    return true;

                // Near zero a relative test breaks down, so the absolute difference is compared
                // instead.
                if (v1 == 0f || v2 == 0f || diff < epsilon) // a or b is zero or both are extremely close
                    return diff < epsilon;

                // Relative test. For example, 100 and 100.0005 differ by 0.0005, and 0.0005 /
                // 200.0005 is about 2.5e-6, which is below 1e-5, so they count as equal.
                return diff / (absA + absB) < epsilon;
            }

            public bool UpdateValue(CustomAnimationDataHolder.CustomAnimationCurve curve, float time)
            {
                // A slot with no curve reports no change and keeps its previous value.
                if (curve == null)
                {
                    return false;
                }

                var newValue = curve.Evaluate(time);
                
                return UpdateValue(newValue);
            }

            /// <summary>
            /// Writes the stored value whether or not it changed this frame.
            /// </summary>
            public void UpdatePropertyBlock(MaterialPropertyBlock propertyBlock)
            {
                propertyBlock.SetFloat(_propertyId, _value);
            }
        }
    }
}
