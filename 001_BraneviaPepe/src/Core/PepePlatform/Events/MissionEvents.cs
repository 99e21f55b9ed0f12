/*
 * Declares the message types for mission results: errors tagged with the place they arose, started
 * actions, action lists for everyone or per character, drawn actions, reads, claimed rewards and
 * speed-ups. Most wrap PlayerAction or GIAction values, and the per-character events add a
 * CharacterId.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Core.PepePlatform.Mission.Errors;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Events {
    public class MissionErrorEvent {
	public EMissionEventOrigin Source;
	public EMissionErrors Error;
    }
    public class MissionStartActionEvent {
	public PlayerAction PlayerAction;
    }

    public class MissionListActionsByCharacterEvent {
	public string CharacterId;
	public List<GIAction> Actions;
    }

    public class MissionListActionsEvent {
	public List<GIAction> Actions;
    }

    public class MissionListPlayerActionsEvent {
	public List<PlayerAction> PlayerActions;
    }

    public class MissionListDrawnActionsEvent {
	public string CharacterId;
	public List<PlayerAction> PlayerActions;
    }

    public class MissionListPlayerActionsByCharacterEvent {
	public string CharacterId;
	public List<PlayerAction> PlayerActions;
    }

    public class MissionReadActionEvent {
	/// <summary>
	/// This field is typed as the System.Action delegate, not as PlayerAction or GIAction.
	/// </summary>
	public System.Action Action;
    }

    public class MissionReadPlayerActionEvent {
	public PlayerAction PlayerAction;
    }

    public class MissionClaimRewardEvent {
	public PlayerAction PlayerAction;
	public IEnumerable<string> PlayerItems;
    }

    public class MissionSpeedUpEvent {
	/// <summary>
	/// This field is a string, not a PlayerAction object.
	/// </summary>
	public string PlayerAction;
    }
}
