/*
 * Runs a roulette wheel from bound RouletteBehavior values with a per-frame state machine: idle,
 * accell, full_speed, check_result, decel, end. An Accepted status while idle starts a spin, and a
 * Ready status while running supplies the result and the possible end behaviours. Update fires
 * spin_start, waits at least _minFullSpeedTime and the result, then sets TargetObject to the stop
 * angle and fires one random spin_end trigger. Once animator layer 0 reaches a prize or Normal
 * state, it returns to idle and calls OnSpinEndMethodBinding on the ViewModel found in Awake. A
 * GachaResetMessage or re-enable goes straight back to idle.
 */
using System.Collections.Generic;
using System.Reflection;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Gacha.Enumerations;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Facade;
using UnityEngine;
using static Branevia.Pepe.Core.PepePlatform.Facade.GachaFacade;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Value sent through the binding: the winning slot index, the spin phase and the end
    /// behaviours to choose from.
    /// </summary>
    public class RouletteBehavior
    {
        public int Result;
        public ESpinStatus SpinStatus = ESpinStatus.Ready;
        public List<EGachaBehavior> Behavior = new List<EGachaBehavior>();
    }
    
    [RequireComponent(typeof(Animator))]
    public class RouletteBehaviorBinding : Binding
    {
        private const string StateIdle     = "idle";
        private const string StateAccell   = "accell";
        private const string StateFullSpeed = "full_speed";
        private const string StateCheckResult = "check_result";
        private const string StateDecel    = "decel";
        private const string StateEnd      = "end";

        /// <summary>
        /// At 36 degrees per slot, 10 slots cover a full turn.
        /// </summary>
        private const float AnglePerChildren = 36.0f;
        
        [SerializeField]
        private float _minFullSpeedTime = 0.7f;

        /// <summary>
        /// Time spent in full_speed for the current spin, reset when a spin starts.
        /// </summary>
        private float _elapsedTime = 0;
        private float _finalStopAngle = 0;
        /// <summary>
        /// Set once a Ready result arrives; check_result waits on it.
        /// </summary>
        private bool _resultOk = false;
        private List<EGachaBehavior> _behavior;
        
        [SerializeField]
        private string OnSpinEndMethodBinding;
        [SerializeField]
        private GameObject TargetObject;
        
        /// <summary>
        /// Every state except idle counts as Running.
        /// </summary>
        private string _currentState = StateIdle;
        private ViewModel _baseViewModel;
        private Animator _animator;
        
        public bool Running
        {
            get { return _currentState != StateIdle; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _currentState = StateIdle;

            MessageRouter.AddListener<GachaResetMessage>(OnGachaReset);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            MessageRouter.RemoveListener<GachaResetMessage>(OnGachaReset);
        }

        protected override void Awake()
        {
            // Takes the first ViewModel on this object with a public method of that name; if none
            // has it, the end-of-spin call is skipped.
            ViewModel[] viewModels = GetComponents<ViewModel>();
            for (int i = 0; i < viewModels.Length; i++)
            {
                MethodInfo methodInfo = viewModels[i].GetType().GetMethod(OnSpinEndMethodBinding);
                if (methodInfo != null)
                {
                    _baseViewModel = viewModels[i];
                    break;
                }
            }
            
            // GetComponentInParent looks at this object first, where an Animator is required.
            _animator = GetComponentInParent<Animator>();
            
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if (val is RouletteBehavior rouletteBehavior)
            {
                // A new spin only starts from idle; Accepted while running is ignored.
                if (rouletteBehavior.SpinStatus == ESpinStatus.Accepted && !Running)
                {
                    _elapsedTime = 0;
                    _currentState = StateAccell;
                    _resultOk = false;
                }
                else if (rouletteBehavior.SpinStatus == ESpinStatus.Ready && Running)
                {
                    // The behaviour list is kept by reference and picked from later, in
                    // check_result.
                    _behavior = rouletteBehavior.Behavior;
                    // Result 3 gives 360 - 3 × 36 = 252 degrees; Result 0 gives 360, the same pose
                    // as 0.
                    _finalStopAngle = 360 - (rouletteBehavior.Result * AnglePerChildren);
                    // A result that arrives during full_speed still waits out _minFullSpeedTime
                    // before the wheel stops.
                    _resultOk = true;
                }
            }
        }

        private void OnGachaReset(GachaResetMessage message)
        {
            // Drops a running spin without firing any end trigger or end callback.
            if (Running)
            {
                _currentState = StateIdle;
            }
        }

        private void Update()
        {
            switch (_currentState)
            {
                case StateAccell:
                    // Accell lasts a single frame: it fires the start trigger and moves on.
                    _animator.SetTrigger("spin_start");
                    _currentState = StateFullSpeed;
                    break;
                case StateFullSpeed :
                    _elapsedTime += Time.deltaTime;
                    // With the default 0.7, the wheel leaves full_speed on the first frame the
                    // time passes 0.7 s.
                    if (_elapsedTime > _minFullSpeedTime)
                    {
                        _currentState = StateCheckResult;
                    }
                    break;
                case StateCheckResult :
                    // Without a result the wheel stays here, checking every frame.
                    if (_resultOk)
                    {
                        // The wheel is set to its final angle before the end animation trigger
                        // fires.
                        TargetObject.transform.localRotation = Quaternion.Euler(0, 0, _finalStopAngle);

                        EGachaBehavior behavior;
                        if (_behavior != null && _behavior.Count > 0)
                        {
                            // The int overload of Random.Range excludes the upper bound, so any
                            // index of the list may be picked.
                            int randIndex = Random.Range(0, _behavior.Count);
                            behavior = _behavior[randIndex];
                        }
                        else
                        {
                            // With no behaviours given, the normal ending is used.
                            behavior = EGachaBehavior.SpinNormal;
                        }
                        
                        switch (behavior)
                        {
                            case EGachaBehavior.SpinSlow:
                                _animator.SetTrigger("spin_end_01");
                                break;
                            case EGachaBehavior.SpinSlowBounce:
                                _animator.SetTrigger("spin_end_02");
                                break;
                            case EGachaBehavior.SpinNormal:
                                _animator.SetTrigger("spin_end_03");
                                break;
                            case EGachaBehavior.SpinNormalBounce:
                                _animator.SetTrigger("spin_end_04");
                                break;
                            case EGachaBehavior.Jackpot:
                                _animator.SetTrigger("spin_end_jackpot");
                                break;
                            default:
                                // Any behaviour not listed above uses the same trigger as
                                // SpinNormalBounce.
                                _animator.SetTrigger("spin_end_04");
                                break;
                        }
                        
                        _currentState = StateDecel;
                    }
                    break;
                case StateDecel :
                    // Decel waits until layer 0's current state has one of these names; if none is
                    // reached, the wheel stays Running.
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsName("prize_shake") ||
                        _animator.GetCurrentAnimatorStateInfo(0).IsName("prize_jackpot_shake") ||
                        _animator.GetCurrentAnimatorStateInfo(0).IsName("Normal"))
                        _currentState = StateEnd;
                    break;
                case StateEnd :
                    // Idle is set before the callback, so the callback can start a new spin.
                    _currentState = StateIdle;
                    if (_baseViewModel != null)
                    {
                        _baseViewModel.Invoke(OnSpinEndMethodBinding, 0);
                    }
                    break;
                case StateIdle :
                default :
                    break;
            }
        }
    }
}
