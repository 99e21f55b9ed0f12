/*
 * Defines the base event and state types for the account state machine, and the login events and
 * states built on them. An event names itself through Event and carries a string-keyed Parameter
 * dictionary. A state names itself through State, does its work in the OnEnterState coroutine with
 * the context object it receives, and reports outcomes by raising events on the StateMachine given
 * to SetFSM.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Social;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine
{
    //Base evento, tutti gli evtBase devono estendere questa
    public  abstract   class    BaseEvent
    {
        /// <summary>
        /// Tells the machine which kind of event this is, and each concrete event returns one fixed
        /// value.
        /// </summary>
        public abstract EEvents Event { get;  }

		protected BaseEvent()
		{
			// Never null after construction, but the public field can be replaced, as
			// StateLoadCredentials does with an object initializer.
			Parameter = new Dictionary<string, object>();
		}
		
		public Dictionary<string, object> Parameter;
    }

	//SrateBase, tutti gli stati devono estendere questa
	public abstract class BaseState : IState
	{		
		public abstract EAccountState   State { get; }

		/// <summary>
		/// The default entry does nothing and finishes at once, which StateBan relies on.
		/// </summary>
		public virtual  IEnumerator     OnEnterState(object ctx, BaseEvent evt) { yield break; }

        public void SetFSM(StateMachine fsm){ _fsm = fsm; }

        /// <summary>
        /// Does nothing until SetFSM has been called, so events raised by a state that is not
        /// attached are lost.
        /// </summary>
        protected void TriggerEvent(BaseEvent evt)
        {
            if (_fsm != null)
                _fsm.TriggerEvent(evt);
        }

        private StateMachine _fsm;
	}
}

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login
{
    #region Event definitions

    public class EvtSuccess : BaseEvent
    {
        public override EEvents Event { get { return EEvents.Success; } }
    }

	public class EvtFailure : BaseEvent
    {
        public override EEvents Event { get { return EEvents.Failure; } }
    }

	public class EvtReset : BaseEvent
    {
        public override EEvents Event { get { return EEvents.Reset; } }
    }

    public class EvtBan : BaseEvent
    {
        public override EEvents Event { get { return EEvents.Ban; } }
    }

    public class EvtAccessTokenTimeout : BaseEvent
    {
        public override EEvents Event { get { return EEvents.Timeout; } }
    }

    public class EvtTryAgain : BaseEvent
    {
        public override EEvents Event { get { return EEvents.TryAgain; } }
    }
    #endregion

    #region State definitions
    
    public  class   StateConnected : BaseState
    {
        public override EAccountState State { get { return EAccountState.Connected; } }

        public override IEnumerator OnEnterState(object ctx, BaseEvent evt)
        {
			// Ignores ctx and evt, broadcasts that the connection is established, and finishes.
			Branevia.Messaging.MessageRouter.RaiseMessage(new Messages.ConnectionEstablished());
            yield break;
        }
    }

    public  class   StateCheckSocial : BaseState
    {
        public override EAccountState State { get { return EAccountState.CheckSocial; } }
        
        public override IEnumerator OnEnterState(object ctx, BaseEvent evt)
        {
            // Any ctx that is not an AccountSystem ends the coroutine without raising an event.
            var context = ctx as AccountSystem;
            if (context != null)
            {
                // Waits one frame at a time while the profile state is at or below Authenticating
                // in the enum's order. Any later value ends the wait, and IsAuthenticated then
                // picks success or failure.
                while (context.SocialProfile.ConnectionState <= ESocialConnectionState.Authenticating)
                    yield return null;

                if (context.SocialProfile.IsAuthenticated)
                    TriggerEvent(new EvtSuccess());
                else
                    TriggerEvent(new EvtFailure());
            }
        }
    }

    public  class   StateLoadCredentials : BaseState
    {
        public override EAccountState State { get { return EAccountState.LoadCredentials; } }
        
        public  override    IEnumerator     OnEnterState(object ctx, BaseEvent evt)
        {
            // Only the AccountSystem type check matters here; ctx is not used further.
            var context = ctx as AccountSystem;
            if (context != null)
            {
                var accountProvider = Frictionless.ServiceFactory.Instance
                    .Resolve<Storage.IClientDataStorage>().AccountDataProvider;

                // The outcome arrives later through OnSuccess or OnError; this coroutine ends at
                // once without waiting for it.
                accountProvider.GetLogin(OnSuccess, OnError);
            }
            
            yield break;
        }

        private void OnSuccess(LoginData loginData)
        {
            // Keys match the LoginData property names, and SocialLoginBound is stored as a boxed
            // bool among the object values.
            var parms = new Dictionary<string, object>
            {
                { "Owner", loginData.Owner },
                { "Login", loginData.Login },
                { "Password", loginData.Password },
                { "SocialLoginBound", loginData.SocialLoginBound }
            };

            TriggerEvent(new EvtSuccess() {Parameter = parms});
        }
        
        /// <summary>
        /// The error detail is dropped, and a failure event with an empty Parameter is raised.
        /// </summary>
        private void OnError(Errors.ServiceErrors.BaseServiceError obj)
        {
            TriggerEvent(new EvtFailure());
        }
    }
    
    public  class   StateBan : BaseState
    {
        /// <summary>
        /// Has no entry behaviour of its own.
        /// </summary>
        public override EAccountState State { get { return EAccountState.Banned; } }
    }
    #endregion
}

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login.Messages
{
	//messaggi
	public class ConnectionEstablished {}
}
