/*
 * Wraps one battle around a prank flow. The constructor builds the model from the given data,
 * creates the flow and subscribes to its events. Every flow event is queued and drained in arrival
 * order: each is applied to this instance's state first and then re-raised to outside listeners.
 * Draining pauses while the battle waits for input or has ended. The input callback attached to
 * wait events logs the choice, resumes the state, hands the input to the model and drains whatever
 * is still queued.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Branevia.Pepe.Battle.Events;
using Branevia.Pepe.Battle.Flow;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle
{
    /// <summary>
    /// Represents one instance of a battle. It keeps a log of the inputs players took during the battle.
    /// </summary>
    public sealed class BattleInstance
    {
        /// <summary>
        /// Raised once per drained flow event, after HandleFlowEvent has run, so listeners already
        /// see the updated BattleState.
        /// </summary>
        public event PrankFlowEventHandler BattleEvent;
        
        public EBattleState BattleState { get; private set; }
        public PrankModel PrankModel { get; private set; }
        /// <summary>
        /// A read-only view over _battleInputs, so inputs added later show up through it without
        /// copying.
        /// </summary>
        public readonly ReadOnlyCollection<BattleInput> BattleInputs;
        
        public const string Version = "1.1.0";

        
        private readonly PrankFlow _prankFlow;
        private readonly Queue<BasePrankFlowEvent> _eventQueue;
        private readonly List<BattleInput> _battleInputs;
        
        /// <summary>
        /// Set while the queue is being drained. Events that arrive during handling, for example
        /// from ChangeState or SetInput, are then only enqueued, and the outer loop picks them up
        /// in order instead of recursing.
        /// </summary>
        private bool _processingEventQueue;

        public BattleInstance(BattleInstanceData battleInstanceData)
        {
            this._battleInputs = new List<BattleInput>();
            this.BattleInputs = new ReadOnlyCollection<BattleInput>(this._battleInputs);
            
            this._eventQueue = new Queue<BasePrankFlowEvent>();
            
            this.PrankModel = PrankModelFactory.CreatePrankModel(battleInstanceData);

            this._prankFlow = new PrankFlow(this.PrankModel);
            this._prankFlow.FlowEvent += this.HandlePrankFlowEvent;
        }
        
        public void StartBattle()
        {
            this.BattleState = EBattleState.InProgress;
            this._prankFlow.StartBattle();
        }

        /// <summary>
        /// Gets the winning team of this battle. You can check if the battle has ended by inspecting the BattleState.
        /// </summary>
        /// <returns>EPrankTeam.Undefined if battle hasn't ended</returns>
        public EPrankTeam GetWinnerTeam()
        {
            // Before the battle has ended there is no winner, so Undefined is returned whatever
            // the knock-out state is.
            if (this.BattleState != EBattleState.Ended)
            {
                return EPrankTeam.Undefined;
            }

            // Team1 wins if any of its characters is still standing; otherwise Team2 is returned,
            // including when Team1 is empty.
            for (int i = 0; i < this.PrankModel.Team1.Count; i++)
            {
                PrankCharacter character = this.PrankModel.Team1[i];
                if (!character.IsKnockedOut)
                {
                    return EPrankTeam.Team1;
                }
            }

            return EPrankTeam.Team2;
        }

        private void HandlePrankFlowEvent(object sender, PrankFlowEventArgs e)
        {
            this._eventQueue.Enqueue(e.PrankFlowEvent);
            this.ProcessEventQueue();
        }

        private void ProcessEventQueue()
		{
            if (this._processingEventQueue)
            {
                return;
            }

			this._processingEventQueue = true;
            // Draining stops with events still queued once the state becomes WaitingForInput or
            // Ended; HandleInput resumes it after input arrives.
            while (this._eventQueue.Count > 0 && (this.BattleState != EBattleState.WaitingForInput && this.BattleState != EBattleState.Ended))
            {
                BasePrankFlowEvent flowEvent = this._eventQueue.Dequeue();
                this.HandleFlowEvent(flowEvent);
                if (this.BattleEvent != null)
                {
                    this.BattleEvent(this, new PrankFlowEventArgs(flowEvent));
                }
            }
			this._processingEventQueue = false;
        }

        private void HandleFlowEvent(BasePrankFlowEvent flowEvent) 
        {
            // Gives the flow a callback into HandleInput. Switching to WaitingForInput stops the
            // drain loop after this event has been broadcast.
            if (flowEvent is WaitForInputPrankFlowEvent)
            {
				WaitForInputPrankFlowEvent e = flowEvent as WaitForInputPrankFlowEvent;
                e.Input = this.HandleInput;
				this.BattleState = EBattleState.WaitingForInput;
            }

            if (flowEvent is StateChangePrankFlowEvent)
            {
                StateChangePrankFlowEvent e = flowEvent as StateChangePrankFlowEvent;
                // Leaving the BattleEnd state marks the battle as ended, but the requested state
                // change is still passed to the flow before the loop stops.
                if (e.FromState == EPrankFlowState.BattleEnd)
                {
                    this.BattleState = EBattleState.Ended;
                }
                this._prankFlow.ChangeState(e.ToState);
            }
        }
        
        /// <summary>
        /// Handles the player's target selection. The player can attack the opponent's character or ally character.
        /// </summary>
        /// <param name="selectedTarget">The target character of the skill.</param>
        /// <param name="skillId">The id of the skill performed by the player.</param>
        private void HandleInput(PrankCharacter selectedTarget, string skillId)
        {
            // The input is logged before it is applied, recording the target's item id, its team
            // and the skill id.
            this._battleInputs.Add(new BattleInput(selectedTarget.GameItemId, skillId, selectedTarget.Team));
            
			// The state is reset before SetInput so that any events it raises can be drained by
			// the ProcessEventQueue call below.
			this.BattleState = EBattleState.InProgress;
            this.PrankModel.SetInput(selectedTarget, skillId);
            this.ProcessEventQueue();
        }
    }
}
