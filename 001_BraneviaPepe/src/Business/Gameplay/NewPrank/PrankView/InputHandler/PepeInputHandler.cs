/*
 * Turns player taps, or an automatic choice, into one attack decision per turn: the chosen
 * defender and skill id are reported through OnInput. WaitForInput opens a turn by copying the
 * legal, stealthed and taunting targets and carrying the previous defender choice over. It then
 * either picks a skill at once when auto battle is on, or shows the skill and avatar UI and waits.
 * Message-router callbacks for character taps, skill taps and the auto-battle toggle act only
 * while _waitingInput is set. A skill tap or an auto-battle switch clears it and hides the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Messages;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler
{
	public class PepeInputHandler : IInputHandler, IDisposable
	{		
		/// <summary>
		/// The three router subscriptions stay registered until Dispose removes them, so each
		/// instance must be disposed or its handlers keep firing.
		/// </summary>
		public PepeInputHandler(IPrankViewManager prankViewManager)
		{
			MessageRouter.AddListener<OnSelectedCharacter>(SetDefender);
			MessageRouter.AddListener<OnSelectedSkill>(SetPrankSkill);
			MessageRouter.AddListener<OnAutoBattleButtonClick>(SetAutoBattle);

			_prankViewManager   = prankViewManager;
			_validTargets = new List<PrankCharacter>();
			_stealthTargets = new List<PrankCharacter>();
			_tauntTargets = new List<PrankCharacter>();
			_tauntTargetIds = new List<string>();
		}

		public event Action<PrankCharacter, string> OnInput;

		protected PrankCharacter GetSelectedDefender()
		{
			// Valid only after WaitForInput has filled _validTargets; the index is kept in step
			// with that list.
			return _validTargets[_lastSelectedDefenderIndex];
		}

		protected virtual void SetAutoBattle(OnAutoBattleButtonClick obj)
		{
			// The flag is stored even when no turn is open, so the next WaitForInput takes the
			// automatic path.
			_autoBattle = obj.AutoBattleOn;
			
			// Asked autoplay but didn't start waiting for input yet
			if (!_waitingInput) 
				return;
			
			// A turn is already waiting, so the skill is chosen for it now and the same UI a
			// manual pick would close is hidden.
			AutoSelectSkill();
			
			_waitingInput = false;
			_prankViewManager.HideAttackerSkills();
			_prankViewManager.HideAvatars();
		}

		protected virtual void SetPrankSkill(OnSelectedSkill selectedSkill)
		{
			// Skill taps outside a turn are ignored, and clearing the flag below makes a second
			// tap in the same turn a no-op.
			if (!_waitingInput) return;
				
			// Do action
			if (OnInput != null)
				OnInput(GetSelectedDefender(), selectedSkill.SkillId);
			
			_prankViewManager.HideAttackerSkills();
			_prankViewManager.HideAvatars();
			
			_waitingInput = false;
		}
		
		public void Dispose()
		{
			MessageRouter.RemoveListener<OnSelectedCharacter>(SetDefender);
			MessageRouter.RemoveListener<OnSelectedSkill>(SetPrankSkill);
			MessageRouter.RemoveListener<OnAutoBattleButtonClick>(SetAutoBattle);
		}

		protected virtual void SetDefender(OnSelectedCharacter newSelectedDefender)
		{
			if (!_waitingInput)
				return;
			
			// FindIndex returns -1 when the tapped character is not a legal target this turn.
			int newIndex = _validTargets.FindIndex(i => i.UniqueId == newSelectedDefender.CharacterId);
			
			if (newIndex < 0)
			{
				// The selection is left unchanged here; the view only gets the current defender,
				// the tapped id and the taunters' ids to explain the refusal.
				if (_tauntTargets.Count > 0)
				{
					_prankViewManager.TauntDefenderSelection(_validTargets[_lastSelectedDefenderIndex].UniqueId, newSelectedDefender.CharacterId, _tauntTargetIds);
				}
				
				// Stealthed characters are checked on their own, so a tap can produce both taunt
				// and stealth feedback.
				int stealthIndex = _stealthTargets.FindIndex(i => i.UniqueId == newSelectedDefender.CharacterId);
				if (stealthIndex >= 0)
				{
					_prankViewManager.StealthDefenderSelection(_validTargets[_lastSelectedDefenderIndex].UniqueId, newSelectedDefender.CharacterId);
				}
				
				return;
			}
			
			_lastSelectedDefenderIndex = newIndex;
			
			var defender = _validTargets[_lastSelectedDefenderIndex];
            _prankViewManager.SelectDefender(defender, IsNemesis(defender), false);
		}

		private void AutoSelectSkill()
		{
			using (var nextSkillList = PooledList<PrankActiveSkill>.Get())
			{
				_attacker.GetAvailableSkills(nextSkillList);
				PrankActiveSkill skill = nextSkillList.First();
				// Keeps the highest CurrentCooldown, and ">=" sends ties to the later skill:
				// cooldowns [2, 0, 2] end on index 2.
				for (int i = 1; i < nextSkillList.Count; i++)
				{
					PrankActiveSkill candidate = nextSkillList[i];
					if (candidate.CurrentCooldown >= skill.CurrentCooldown)
					{
						skill = candidate;
					}
				}

				if (OnInput != null)
				{
					OnInput(GetSelectedDefender(), skill.Id);
				}
			}
		}

		private void SelectInitialDefender(IList<PrankCharacter> defenders, IList<PrankCharacter> lastDefenders)
		{
			// lastDefenders is the previous turn's list, so _lastSelectedDefenderIndex still
			// points into it; on the first turn it is empty and defenders[0] is used.
			string nextInitialDefenderID = (lastDefenders != null && lastDefenders.Count > 0) ? lastDefenders[_lastSelectedDefenderIndex].UniqueId : defenders[0].UniqueId;
			// Set new index (in the new list of defenders from _lastDefenders)
            _lastSelectedDefenderIndex = 0;
			// Index 0 is already the fallback, so the search starts at 1: with previous pick C and
			// new list [A, C] it lands on 1; if C is absent it stays 0.
			for (int i = 1; i < defenders.Count; i++)
			{
				if (defenders[i].UniqueId == nextInitialDefenderID)
				{
                    _lastSelectedDefenderIndex = i;
					break;
				}
			}


			PrankCharacter newInitialDefender = defenders [_lastSelectedDefenderIndex];
			_prankViewManager.SelectDefender (newInitialDefender, IsNemesis(newInitialDefender), true);
		}

		private bool IsNemesis(PrankCharacter defender)
		{
			// Nemesis means the defender carries any of the attacker's nemesis tags.
			return defender.Tags.HasAnyTag(_attacker.NemesisTags);
		}

		public virtual void WaitForInput(PrankModel prankModel, PrankCharacter attacker, IList<PrankCharacter> validTargets, IList<PrankCharacter> tauntTargets, IList<PrankCharacter> stealthTargets)
		{
			_attacker = attacker;
			// Must run before the clears below, because it reads the old _validTargets to find
			// last turn's defender by id.
			SelectInitialDefender(validTargets, _validTargets);
			_validTargets.Clear();
			_stealthTargets.Clear();
			_tauntTargets.Clear();
			_tauntTargetIds.Clear();
			foreach (PrankCharacter target in validTargets)
				_validTargets.Add(target);
			foreach (PrankCharacter target in stealthTargets)
				_stealthTargets.Add(target);

			foreach (PrankCharacter target in tauntTargets)
				_tauntTargets.Add(target);

			for (int i = 0; i < _tauntTargets.Count; i++)
			{
				_tauntTargetIds.Add(_tauntTargets[i].UniqueId);
			}
			
			// On the automatic path no UI is shown and _waitingInput stays false, so tap messages
			// are ignored for this turn.
			if (_autoBattle)
			{
				// IA chooses
				AutoSelectSkill();
				return;
			}
			
			MessageRouter.RaiseMessage (new AttackerSelectedMessage { Character = attacker });
            MessageRouter.RaiseMessage(new WaitingSkillSelection());
			
			_prankViewManager.SelectAttacker(attacker, validTargets);
			_prankViewManager.ShowAttackerSkills();
			_prankViewManager.ShowAvatars();

            // Wait for input
            _waitingInput = true;
		}

		#region Private atributes

		private readonly IPrankViewManager _prankViewManager;

		private PrankCharacter _attacker;
		private readonly List<PrankCharacter> _validTargets;
		private readonly List<PrankCharacter> _stealthTargets;
		private readonly List<PrankCharacter> _tauntTargets;
		private readonly List<string> _tauntTargetIds;
		/// <summary>
		/// Index into _validTargets; it survives between turns and is remapped by id in
		/// SelectInitialDefender.
		/// </summary>
		private int _lastSelectedDefenderIndex;
		private bool _waitingInput;
		private bool _autoBattle;
		#endregion

	}
}
