/*
 * Animates a progress bar's fill, held as the right anchor of its RectTransform, towards the XP
 * proportion of each new LevelProgressModel, wrapping through one full bar per level gained.
 * SetValue sets the start, target and loop count, and Update advances the bar until it reaches the
 * target. OnDisable snaps the bar to the target and resets the level, so the next value starts
 * fresh.
 */
using Branevia.Pepe.Assets.source.Business.UI.CharacterStats.Model;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(RectTransform))]
    public class LevelProgressBarBinding : Binding
    {
        public float Speed = 0.5f;
        public AnimationCurve Curve;
        private RectTransform _rectTransform;
        private float _elapsedTime;
        private bool _active;
        private int _loops;
        private float _target;
        private float _currValue;
        private int _level;
        /// <summary>
        /// Minimum fill. The target and the displayed value are both clamped up to it.
        /// </summary>
        private float _lowerBound = 0.1f;
        
        protected override void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if (val is LevelProgressModel data)
            {
                if (_level == 0)
                {
                    _level = data.Level;
                }
                else
                {
                    // Levels gained since the last value; a drop in level gives a negative count,
                    // which Update treats like zero. Example: level 3 at 0.8, then level 4 at 0.3,
                    // gives one loop. The bar fills from 0.8 to 1, restarts at the lower bound and
                    // stops at 0.3.
                    _loops = data.Level - _level;
                    _level = data.Level;
                }
                
                _currValue = _target;
                _target = Mathf.Clamp(data.XpProportion,_lowerBound, 1);
                _elapsedTime = 0;
                _active = true;
            }
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            if (_active)
            {
                _rectTransform.anchorMax = new Vector2(_target,  _rectTransform.anchorMax.y);
                _target = 0;
                _level = 0;
                _active = false;
            }
        }


        private void Update()
        {
            if (_active)
            {
                _elapsedTime += Time.deltaTime;
                // The curve value is added every frame, so it acts as a step size that changes
                // with elapsed time, not as a position.
                _currValue += Curve.Evaluate(_elapsedTime * Speed);
                
                if (_loops > 0)
                {
                    if (_currValue >= 1)
                    {
                        _currValue = 0;
                        _loops--;
                    }
                }
                else if(_currValue >= _target )
                {
                    _currValue = _target;
                    _active = false;
                }

                _currValue = _currValue < _lowerBound ? _lowerBound : _currValue;
                
                _rectTransform.anchorMax = new Vector2(_currValue,  _rectTransform.anchorMax.y);
            }
        }
    }
}
