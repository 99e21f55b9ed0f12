/*
 * Animates a horizontal bar by moving its RectTransform's right anchor toward each bound value,
 * clamped to 0.08–1. SetValue restarts from the previous target, and Update advances the bar by
 * _speed per second. On reaching the target, Update calls the parameterless method named in
 * _targetHitCommandBinding on the nearest ViewModel found in Awake. Disabling mid-animation snaps
 * the bar to the target without making that call.
 */
using System.Reflection;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
    [RequireComponent(typeof(RectTransform))]
    public class CharProgressBarBindingV2 : Binding
    {
        [SerializeField]
        private float _speed = 1.0f;
        [SerializeField]
        private string _targetHitCommandBinding;
        
        private RectTransform _rect;
        private float _target;
        private float _currValue;
        private bool _go = false;
        private MethodInfo _methodInfo;
        private ViewModel _selectedViewModel;

        protected override void Awake()
        {
            _rect = GetComponent<RectTransform>();
            
            // The method is looked up once here, so changing _targetHitCommandBinding later has no
            // effect.
            if (!string.IsNullOrEmpty(_targetHitCommandBinding))
            {
                ResolveCommandBinding();
            }

            base.Awake();
        }
        
        protected override void SetValue(object val)
        {
			// Starts from the previous target, not the value on screen: set to 0.9 while moving
			// from 0.2 to 0.6, the bar jumps to 0.6 and fills to 0.9.
			_currValue = _target;
            // The value must be a boxed float, and the unboxing cast throws for other types; 0.02
            // becomes 0.08 and 1.5 becomes 1.
            _target = Mathf.Clamp((float) val, 0.08f, 1f);
            _go = true;
        }

		protected override void OnDisable()
		{
			if (_go)
			{
				_rect.anchorMax = new Vector2(_target, _rect.anchorMax.y);
				_rect.offsetMax = new Vector2(0, _rect.offsetMax.y);
				_go = false;
			}
		}

		private void Update()
		{
			if (_go)
			{
				// Only moves upward: from 0.9 to a target of 0.3, the check below passes at once
				// and the bar snaps to 0.3 in one frame.
				_currValue += Time.deltaTime * _speed;

				if (_currValue >= _target)
				{
					_currValue = _target;
					_go = false;
					// Without a resolved method, the animation still finishes but nothing is
					// called.
					if (_methodInfo != null && _selectedViewModel != null)
					{
						_methodInfo.Invoke(_selectedViewModel, null);
					}
				}

				_rect.anchorMax = new Vector2(_currValue, _rect.anchorMax.y);
				// Zero right offset keeps the bar's right edge exactly on the anchor.
				_rect.offsetMax = new Vector2(0, _rect.offsetMax.y);
			}
		}

        private void ResolveCommandBinding()
        {
            if (!string.IsNullOrEmpty(_targetHitCommandBinding))
            {
                GameObject parentView = gameObject;
                ViewModel viewModel = null;

                // Walks up from this object, so a ViewModel here wins over one on a parent.
                while (parentView != null && viewModel == null)
                {
                    viewModel = parentView.GetComponent<ViewModel>();
                    parentView = parentView.transform.parent != null ? parentView.transform.parent.gameObject : null;
                }

                if (viewModel != null)
                {
                    // GetMethod finds public methods only and throws AmbiguousMatchException if
                    // the name is overloaded.
                    MethodInfo methodInfo = viewModel.GetType().GetMethod(_targetHitCommandBinding);
                    if (methodInfo != null)
                    {
                        // Methods with parameters are ignored, because the call passes no
                        // arguments.
                        if (methodInfo.GetParameters().Length == 0)
                        {
                            _methodInfo = methodInfo;
                            _selectedViewModel = viewModel;
                        }
                    }
                }
            }
        }
    }
}
