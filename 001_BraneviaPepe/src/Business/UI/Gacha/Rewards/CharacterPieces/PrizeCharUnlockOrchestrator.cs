/*
 * Runs a character-piece unlock sequence as a per-frame state machine. Initialize loads the
 * character and sets the ticket counts. Start moves from Idle to UpdateProgressBar and hooks
 * Update into EventProxy.OnUpdate, and each frame after that the current node returns the next
 * state. The nodes raise CharacterPiecePrizeMessage through MessageRouter so views can follow the
 * bar and react when TriggerAnims is entered. Initialize must run before Start, because it is what
 * puts the machine in Idle.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Util;
using Frictionless;
using UnityEngine;


namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public class PrizeCharUnlockOrchestrator
    {
        public CharacterDataInfo Character { get; private set; }
        public bool ShowGainedPiecesAmount { get; private set; }
        public string OkButtonRedirect { get; private set; }

        private StateMachineNodeBase _currentState;
        private ContextData _data;
        /// <summary>
        /// Each orchestrator holds its own node instances, so node fields such as the bar progress
        /// are not shared. Dead maps to null, which ChangeState treats as the end of the sequence.
        /// </summary>
        private readonly Dictionary<EState, StateMachineNodeBase> _stateActions = new Dictionary<EState, StateMachineNodeBase> {
                                                                                                { EState.Idle, new StateMachineNodeIdle() },
                                                                                                { EState.UpdateProgressBar, new StateMachineNodeUpdateBar() },
                                                                                                { EState.TriggerAnims, new StateMachineNodeTriggerAnim() },
                                                                                                { EState.Dead, null },
                                                                                        };

        /// <summary>
        /// TicketsMax and TicketsTarget both get the pieces needed to unlock, so the bar runs to
        /// the full unlock amount. Calling this again puts the machine back in Idle.
        /// </summary>
        public void Initialize(string characterId, string okButtonRedirect = "COLLECTION_STATS")
        {
            Character = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId(characterId);
            int piecesToUnlock = Character.PiecesToUnlock();
            _data.TargetQuality = Character.GetUnlockRecipe().TargetQuality;
            _data.TicketsMax = piecesToUnlock;
            _data.TicketsTarget = piecesToUnlock;
            _currentState = _stateActions[EState.Idle];
            OkButtonRedirect = okButtonRedirect;
            ShowGainedPiecesAmount = false;
        }

        public ContextData GetContextData()
        {
            return _data;
        }

        public void Start()
        {
            // Only Idle starts the sequence, so a second Start while running adds no second update
            // listener.
            if (_currentState.GetNodeType() == EState.Idle) {
                ChangeState(EState.UpdateProgressBar);
                EventProxy.OnUpdate.AddListener(Update);
            }
        }

        private void ChangeState(EState newState)
        {
            // Returning the current state changes nothing, so OnEnterState runs once per entry
            // rather than every frame.
            if (_currentState != null && newState != _currentState.GetNodeType()) {
                _currentState = _stateActions[newState];
                if (_currentState != null) {
                    _currentState.OnEnterState(_data);
                }
                else {
                    // Entering Dead stops per-frame updates, and Update does nothing while the
                    // current state is null.
                    EventProxy.OnUpdate.RemoveListener(Update);
                }
            }
        }

        private void Update()
        {
            if (_currentState != null) {
                ChangeState(_currentState.UpdateState(_data));
            }
        }
    }

    public class CharacterPiecePrizeMessage
    {
        public ContextData Data;
        public EState State;
        public EStatus Status;
        public float Progress;
    }

    public abstract class StateMachineNodeBase
    {
        public abstract EState GetNodeType();
        public abstract EState UpdateState(ContextData charData);

        public virtual void OnEnterState(ContextData charData)
        {
        }
    }

    public class StateMachineNodeIdle : StateMachineNodeBase
    {
        public override EState GetNodeType()
        {
            return EState.Idle;
        }

        public override EState UpdateState(ContextData data)
        {
            return EState.Idle;
        }
    }

    public class StateMachineNodeTriggerAnim : StateMachineNodeBase
    {
        public override EState GetNodeType()
        {
            return EState.TriggerAnims;
        }

        /// <summary>
        /// TriggerAnims lasts one update: its work is the Enter message, and the next update ends
        /// the machine.
        /// </summary>
        public override EState UpdateState(ContextData data)
        {
            return EState.Dead;
        }

        public override void OnEnterState(ContextData data)
        {
            MessageRouter.RaiseMessage(new CharacterPiecePrizeMessage { Data = data, State = GetNodeType(), Status = EStatus.Enter, Progress = 1f });
        }
    }

    public class StateMachineNodeUpdateBar : StateMachineNodeBase
    {
        public override EState GetNodeType()
        {
            return EState.UpdateProgressBar;
        }

        public override EState UpdateState(ContextData data)
        {
            if (data.TicketsCurrent < data.TicketsTarget) {
                // Progress grows by elapsed seconds and is capped at the target fraction. With
                // TicketsMax and TicketsTarget both 10, the bar fills in about one second, and
                // after 0.25 s TicketsCurrent is FloorToInt(0.25 * 10) = 2.
                _progress = Mathf.Min(_progress + Time.deltaTime, (float)data.TicketsTarget / data.TicketsMax);
                data.TicketsCurrent = Mathf.FloorToInt(_progress * data.TicketsMax);
            }

            MessageRouter.RaiseMessage(new CharacterPiecePrizeMessage { Data = data, State = GetNodeType(), Status = EStatus.Update, Progress = _progress });
            // If TicketsCurrent already meets TicketsTarget, the first update only raises the
            // message and moves on to TriggerAnims.
            return data.TicketsCurrent >= data.TicketsTarget ? EState.TriggerAnims : EState.UpdateProgressBar;
        }

        public override void OnEnterState(ContextData data)
        {
            // Starting from the current ticket fraction lets the bar begin at tickets already
            // counted, e.g. 4 of 10 starts at 0.4.
            _progress = (float)data.TicketsCurrent / data.TicketsMax;
        }

        private float _progress;
    }
}
