/*
 * One account state: its EAccountState, an OnEnterState that returns an IEnumerator given a
 * context and a MemBus event, and SetFSM to attach the state machine.
 */
using System.Collections;
using System.Collections.Generic;
using MemBus;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine
{
    public interface IState
    {
        EAccountState State { get; }

        IEnumerator OnEnterState(object ctx, BaseEvent evt);

        void SetFSM(StateMachine fsm);
    }
}
