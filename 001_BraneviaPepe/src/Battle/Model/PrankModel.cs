/*
 * Holds the state of one battle: both teams and their combined list, the current turn owner with
 * its chosen target and skill, and the handlers and data providers that skill code reaches through
 * internal members. One PrankValidator built around this model serves every validator interface
 * and the random number source. The constructor reads the speed multiplier once and then fetches
 * every skill reachable from the characters' skills before any turn runs. Turn flow ticks the
 * action timers and asks for the first ready character.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Model {
  public class PrankModel {
    /// <summary>
    /// Action timer value a character must reach before GetFirstReadyCharacter will pick it.
    /// </summary>
    public const float MaxActionTimer = 100;
    
    private readonly PrankValidator _prankValidator;
    private readonly IGlobalPrankDataProvider _globalDataProvider;
    private readonly IPrankSkillDataProvider _skillDataProvider;
    /// <summary>
    /// Read once in the constructor and held as a copy, so every timer tick in this battle uses
    /// that one value.
    /// </summary>
    private readonly float _speedMultiplier;

    public PrankModel(IEnumerable<PrankCharacter> team1, IEnumerable<PrankCharacter> team2, int seed, string regionId, IGlobalPrankDataProvider globalDataProvider, IPrankSkillDataProvider skillDataProvider) {
      _globalDataProvider = globalDataProvider;
      _skillDataProvider = skillDataProvider;
      _speedMultiplier = _globalDataProvider[EGlobalPrankVariable.SpeedMultiplier];

      Seed = seed;
      Team1 = new ReadOnlyCollection<PrankCharacter>(team1.ToList());
      Team2 = new ReadOnlyCollection<PrankCharacter>(team2.ToList());
      // Team1 members come first in AllCharacters, which decides who wins ties in
      // GetFirstReadyCharacter.
      AllCharacters = new ReadOnlyCollection<PrankCharacter>(Team1.Concat(Team2).ToList());
      RegionId = regionId;
      _prankValidator = new PrankValidator(this);
      SkillHandler = new SkillHandler();
      TriggerHandler = new Skills.Trigger.TriggerHandler();
      EffectHandler = new Skills.Effect.EffectHandler();
      PassiveHandler = new PassiveHandler();

      // Runs last because it walks AllCharacters and uses the skill provider set above.
      PreloadSkills();
    }

    public string RegionId { get; private set; }
    
    public PrankCharacter TurnOwner;
    public PrankCharacter SelectedTarget;
    public PrankActiveSkill SelectedSkill;

    public readonly int Seed;

    public ReadOnlyCollection<PrankCharacter> Team1 { get; private set; }
    public ReadOnlyCollection<PrankCharacter> Team2 { get; private set; }
    public ReadOnlyCollection<PrankCharacter> AllCharacters { get; private set; }

    internal readonly SkillHandler SkillHandler;
    internal readonly Skills.Trigger.TriggerHandler TriggerHandler;
    internal readonly Skills.Effect.EffectHandler EffectHandler;
    internal readonly PassiveHandler PassiveHandler;

    internal IPrankActionValidator ActionValidator => _prankValidator;
    internal IPrankTargetValidator TargetValidator => _prankValidator;
    internal IPrankFlowValidator FlowValidator => _prankValidator;
    internal IPrankCriticalValidator CriticalValidator => _prankValidator;
    internal IPrankCounterValidator CounterValidator => _prankValidator;
    internal IPrankDodgeValidator DodgeValidator => _prankValidator;
    internal IPrankResistanceValidator ResistanceValidator => _prankValidator;
    internal IPrankIntervalValidator IntervalValidator => _prankValidator;
    internal IPrankRandomNumberGenerator RandomNumberGenerator => _prankValidator;
    internal IGlobalPrankDataProvider GlobalDataProvider => _globalDataProvider;
    internal IPrankSkillDataProvider SkillDataProvider => _skillDataProvider;

    private void PreloadSkillsAsync(Action callback) {
      var thread = new Thread(PreloadSkillsThread);
      thread.Start(callback);
    }

    /// <summary>
    /// Walks skill references breadth first: every UseSkill, GrantSkill, GrantSpecialBuff and
    /// GrantBossBuff effect queues a skill id, each queued id is fetched from the skill provider,
    /// and its own effects queue further ids. The case-insensitive loaded set makes each id fetched
    /// once, so skills that refer to each other in a loop still finish.
    /// </summary>
    private void PreloadSkills() {
      var preloadableSkills = new Queue<string>();
      for (int i = 0; i < AllCharacters.Count; i++) {
        PrankCharacter prankCharacter = AllCharacters[i];
        for (int j = 0; j < prankCharacter.ActiveSkills.Count; j++) {
          AddPreloadableSkills(prankCharacter.ActiveSkills[j], preloadableSkills);
        }
      
        for (int j = 0; j < prankCharacter.PassiveSkills.Count; j++) {
          AddPreloadableSkills(prankCharacter.PassiveSkills[j], preloadableSkills);
        }
      }

      var loadedSkills = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      do {
        while (preloadableSkills.Count > 0) {
          string preloadableSkillId = preloadableSkills.Dequeue();
          if (loadedSkills.Contains(preloadableSkillId)) {
            continue;
          }

          ISkill skill = _skillDataProvider.GetSkill(preloadableSkillId);
          AddPreloadableSkills(skill, preloadableSkills);

          loadedSkills.Add(preloadableSkillId);
        }
      } while (preloadableSkills.Count > 0);
    }

    private void PreloadSkillsThread(object data) {
      var callback = (Action) data;
      try {
        PreloadSkills();
      } finally {
        callback?.Invoke();
      }
    }

    /// <summary>
    /// Expects TurnOwner to be set already; the skill is matched by id, ignoring case, among that
    /// character's active skills.
    /// </summary>
    internal void SetInput(PrankCharacter prankCharacter, string skillId) {
      SelectedTarget = prankCharacter;
      SelectedSkill = TurnOwner.ActiveSkills.Find(s => string.Equals(skillId, s.Id, StringComparison.OrdinalIgnoreCase));
    }
    
    /// <summary>
    /// Only the four effect kinds tested here add ids; other effects are passed over.
    /// </summary>
    private static void AddPreloadableSkills(ISkill skill, Queue<string> preloadableSkills) {
      for (int i = 0; i < skill.Triggers.Count; i++) {
        Skills.Trigger.ITrigger skillTrigger = skill.Triggers[i];
        for (int j = 0; j < skillTrigger.Effects.Count; j++) {
          Skills.Effect.BaseEffect skillTriggerEffect = skillTrigger.Effects[j];
          if (skillTriggerEffect is UseSkillEffect useSkillEffect) {
            preloadableSkills.Enqueue(useSkillEffect.SkillId);
          } else if (skillTriggerEffect is GrantSkillEffect grantSkillEffect) {
            preloadableSkills.Enqueue(grantSkillEffect.SkillId);
          } else if (skillTriggerEffect is GrantSpecialBuffEffect grantSpecialBuffEffect) {
            preloadableSkills.Enqueue(grantSpecialBuffEffect.SkillId);
          } else if (skillTriggerEffect is GrantBossBuffEffect grantBossBuffEffect) {
            preloadableSkills.Enqueue(grantBossBuffEffect.SkillId);
          }
        }
      }
    }

    /// <summary>
    /// The returned lists are read-only collections, so adding or removing through the IList
    /// throws.
    /// </summary>
    public IList<PrankCharacter> GetTeam(EPrankTeam prankTeam) {
      switch (prankTeam) {
        case EPrankTeam.Team1:
          return Team1;
        case EPrankTeam.Team2:
          return Team2;
        default:
          throw new ArgumentOutOfRangeException(nameof(prankTeam), prankTeam, $"[PrankModel::GetTeam] Invalid team: {prankTeam}");
      }
    }

    public IList<PrankCharacter> GetOpposingTeam(EPrankTeam prankTeam) {
      switch (prankTeam) {
        case EPrankTeam.Team1:
          return GetTeam(EPrankTeam.Team2);
        case EPrankTeam.Team2:
          return GetTeam(EPrankTeam.Team1);
        default:
          throw new ArgumentOutOfRangeException(nameof(prankTeam), prankTeam, $"[PrankModel::GetOpposingTeam] Invalid team: {prankTeam}");
      }
    }

    /// <summary>
    /// Knocked-out characters keep their timer unchanged.
    /// </summary>
    public void TickActionTimer(PrankCharacter prankChar) {
      if (prankChar.IsKnockedOut) {
        return;
      }
      prankChar.TickActionTimer(_speedMultiplier);
    }

    public void TickActionTimers() {
      for (int i = 0; i < AllCharacters.Count; i++) {
        TickActionTimer(AllCharacters[i]);
      }
    }

    /// <summary>
    /// Takes 0 for the first team and returns the standing members of the second; any other number
    /// returns the standing members of the first team.
    /// </summary>
    public PrankCharacter[] GetPossibleTargets(int team) {
      IList<PrankCharacter> teams = team == 0 ? Team2 : Team1;
      return teams.Where(t => !t.IsKnockedOut).ToArray();
    }

    /// <summary>
    /// Picks the character with the highest timer among those not knocked out, at or above
    /// MaxActionTimer and with an available skill; the strict comparison keeps the earlier one on
    /// ties. Example: timers 90, 130, 130 give the second character; if none qualifies the result
    /// is null.
    /// </summary>
    public PrankCharacter GetFirstReadyCharacter() {
      float currentBiggestTimer = float.MinValue;
      PrankCharacter currentReadiest = null;
      for(int i = 0; i < AllCharacters.Count; i++) {
        PrankCharacter ch = AllCharacters[i];
        if (ch.IsKnockedOut || ch.ActionTimer < MaxActionTimer || ch.ActionTimer <= currentBiggestTimer || !ch.HasAvailableSkills()) {
          continue;
        }
        currentBiggestTimer = ch.ActionTimer;
        currentReadiest = ch;
      }

      return currentReadiest;
    }
  }
}
