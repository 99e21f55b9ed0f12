/*
 * Forwards skill-bar requests for the attacker to the UI as messages through MessageRouter and
 * holds no state. Setting skills sends the attacker together with both skill lists, while showing
 * and hiding send shared single-instance messages.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
	public class InputController  : IInputController
	{
		public InputController()
		{
		}

		#region IInputController

		public void SetSkills(PrankCharacter attacker, IEnumerable<UISkillInfo> prankSkills, IEnumerable<UISkillInfo> passiveSkills)
		{
			MessageRouter.RaiseMessage(new SetAttackerSkills {
				Attacker      = attacker,
				PassiveSkills = passiveSkills,
				PrankSkills   = prankSkills
			});
		}

		public void ShowSkills()
		{
			MessageRouter.RaiseMessage(ShowAttackerSkills.Instance);
		}

		public void HideSkills()
		{
			MessageRouter.RaiseMessage(HideAttackerSkills.Instance);
		}

		#endregion
	}
}
