/*
 * Tests for the battle engine, run on the battle data the program ships, read from the
 * repository's StreamingAssets folder. A battle of brawler and sneak against guard is started, and
 * every flow event it raises is collected in a list. Each test then answers the latest
 * WaitForInputPrankFlowEvent with a target and a skill id, and checks the events, health,
 * cooldowns and tags that result. Other tests check tag clones, float comparison tolerance, skill
 * parsing under a comma-decimal culture, and when status feedback payloads merge.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.DataImport.Json;
using Branevia.Pepe.Battle.Flow;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Battle.Skills.Parameter;
using Branevia.Pepe.Battle.Skills.Parameter.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using UnityEngine;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// Test classes that share the "Engine" collection are not run in parallel with one another by
    /// xUnit.
    /// </summary>
    [Collection("Engine")]
    public class BattleTests
    {
        /// <summary>
        /// The battle data the program ships, read the way PrankDataProviderFactory reads it.
        /// </summary>
        private static JsonPrankDataProvider LoadBattleData()
        {
            // The shipped data sits under the repository root rather than the test output folder,
            // so every path is built from the root that FindRepositoryRoot finds.
            string folder = Path.Combine(FindRepositoryRoot(), "001_BraneviaPepe", "StreamingAssets");
            return LoadBattleData(Path.Combine(folder, "PrankSkillsData", "Content"));
        }

        /// <summary>
        /// The stats file is always the shipped one, and only the skills folder can be swapped, as
        /// the tag test does with a temporary copy. The folder is passed with a trailing separator,
        /// for example "…/Content/" rather than "…/Content".
        /// </summary>
        private static JsonPrankDataProvider LoadBattleData(string skillsFolder)
        {
            string folder = Path.Combine(FindRepositoryRoot(), "001_BraneviaPepe", "StreamingAssets");
            return new JsonPrankDataProvider(Path.Combine(folder, "PrankStatsData", "Content", "temp_combat_attributes_v2.json"),
                skillsFolder + Path.DirectorySeparatorChar, UnityJsonParserWrapper.Instance);
        }

        private static string FindRepositoryRoot()
        {
            // The search walks up from the test binaries' folder to the first ancestor holding
            // Pepe.sln, so the tests must run from inside the repository. Past the file system
            // root, Parent is null and the loop's next check throws.
            DirectoryInfo directory = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "Pepe.sln")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }

        private static BattleTeam Team(params string[] characterIds)
        {
            // Every member gets level 1, quality 1, evolution 0 and the region "region_city".
            // Display names drop everything up to the first underscore: "hero_brawler" becomes
            // "brawler", and an id with no underscore gives IndexOf -1, so the name starts at 0
            // and keeps the whole id.
            int count = characterIds.Length;
            return new BattleTeam
            {
                CharacterIds = characterIds,
                CharacterNames = characterIds.Select(x => x.Substring(x.IndexOf('_') + 1)).ToArray(),
                Regions = Enumerable.Repeat("region_city", count).ToArray(),
                Levels = Enumerable.Repeat(1, count).ToArray(),
                Qualities = Enumerable.Repeat(1, count).ToArray(),
                Evolutions = Enumerable.Repeat(0, count).ToArray()
            };
        }

        /// <summary>
        /// Starts a battle of brawler and sneak against guard; every flow event the battle raises
        /// is collected in events.
        /// </summary>
        private static BattleInstance StartBattle(List<BasePrankFlowEvent> events)
        {
            return StartBattle(events, LoadBattleData());
        }

        private static BattleInstance StartBattle(List<BasePrankFlowEvent> events, JsonPrankDataProvider battleData)
        {
            var data = new BattleInstanceData(Team("hero_brawler", "hero_sneak"), Team("hero_guard"), 20240601, null, "region_city", battleData);
            var battle = new BattleInstance(data);
            // The handler is attached before StartBattle, so the events raised while starting,
            // including the first WaitForInputPrankFlowEvent, land in the list.
            battle.BattleEvent += (sender, e) => events.Add(e.PrankFlowEvent);
            battle.StartBattle();
            return battle;
        }

        [Fact]
        public void BattleFromDataRunsToTheEndAndNamesTheTeamStillStanding()
        {
            var events = new List<BasePrankFlowEvent>();
            BattleInstance battle = StartBattle(events);

            int inputs = 0;
            // Each pass answers one turn, and the battle must be waiting for input between turns.
            // The limit of 200 inputs turns a battle that never ends into a failure instead of a
            // hang.
            while (battle.BattleState != EBattleState.Ended)
            {
                Assert.Equal(EBattleState.WaitingForInput, battle.BattleState);
                Assert.True(inputs < 200, "the battle does not end");

                // The latest wait event belongs to the turn now open, because older events stay in
                // the list.
                var input = (WaitForInputPrankFlowEvent) events.Last(x => x is WaitForInputPrankFlowEvent);
                PrankCharacter owner = input.TurnOwner;
                // The owner's silence state is passed in, so the skill picked is the last one the
                // owner can use right now.
                PrankActiveSkill skill = owner.ActiveSkills.Last(x => x.IsAvailable(owner.IsSilenced));
                input.Input(input.ValidTargets[0], skill.Id);
                inputs++;
            }

            // Every answered input is recorded exactly once.
            Assert.Equal(inputs, battle.BattleInputs.Count);
            Assert.Contains(events, x => x is CharacterSkillPrankFlowEvent);
            Assert.Contains(events, x => x is KOPrankFlowEvent);

            bool team1Standing = battle.PrankModel.Team1.Any(x => !x.IsKnockedOut);
            bool team2Standing = battle.PrankModel.Team2.Any(x => !x.IsKnockedOut);
            // The two flags differ only when one team has someone standing and the other has none,
            // which rules out both teams standing and both teams being knocked out.
            Assert.NotEqual(team1Standing, team2Standing);
            Assert.Equal(team1Standing ? EPrankTeam.Team1 : EPrankTeam.Team2, battle.GetWinnerTeam());
        }

        [Fact]
        public void SkillTheTurnOwnerDoesNotHoldPassesTheTurnWithoutEffect()
        {
            var events = new List<BasePrankFlowEvent>();
            BattleInstance battle = StartBattle(events);

            // Right after the start, the last event must be the wait for the first turn, or the
            // cast throws.
            var input = (WaitForInputPrankFlowEvent) events.Last();
            PrankCharacter owner = input.TurnOwner;
            PrankCharacter target = input.ValidTargets[0];
            // The skill is taken from the enemy target, and the next line proves the turn owner
            // lacks it.
            string otherSkill = target.ActiveSkills[0].Id;
            Assert.DoesNotContain(owner.ActiveSkills, x => x.Id == otherSkill);
            int targetHealth = target.Stats.Health.CurrentValue;
            int[] cooldowns = owner.ActiveSkills.Select(x => x.CurrentCooldown).ToArray();
            // Clearing the list leaves only the events this one input raises for the assertions
            // below.
            events.Clear();

            input.Input(target, otherSkill);

            // The input is recorded, no skill runs and no cooldown starts; the flow moves on to the
            // next turn, which waits for input again.
            Assert.Equal(otherSkill, battle.BattleInputs.Single().SkillId);
            Assert.DoesNotContain(events, x => x is CharacterSkillPrankFlowEvent);
            Assert.Equal(targetHealth, target.Stats.Health.CurrentValue);
            Assert.Equal(cooldowns, owner.ActiveSkills.Select(x => x.CurrentCooldown).ToArray());
            // The turn went straight from the Prank state to TurnEnd.
            Assert.Contains(events, x => x is StateChangePrankFlowEvent change && change.FromState == EPrankFlowState.Prank && change.ToState == EPrankFlowState.TurnEnd);
            Assert.Equal(EBattleState.WaitingForInput, battle.BattleState);
            Assert.IsType<WaitForInputPrankFlowEvent>(events.Last());
        }

        /// <summary>
        /// Skill data in the shipped form, with the brawler's two starting skills replaced: brawler_1
        /// marks the enemy, takes the mark off again, hits it for a share of its health and then tags
        /// its previous target; brawler_2 is a passive that tags the enemy who lost the mark, and on
        /// damage tags the brawler himself.
        /// </summary>
        [Fact]
        public void TagLossAndOnDamagePassivesHitTheCharactersTheSkillNames()
        {
            // The shipped skill files are copied to a temporary folder so that only
            // ac_brawler.json is replaced, and every other character keeps its shipped skills.
            string shipped = Path.Combine(FindRepositoryRoot(), "001_BraneviaPepe", "StreamingAssets", "PrankSkillsData", "Content");
            string skills = Directory.CreateTempSubdirectory("skills").FullName;
            foreach (string file in Directory.GetFiles(shipped))
            {
                File.Copy(file, Path.Combine(skills, Path.GetFileName(file)));
            }
            // An empty toggle condition, used by both replacement skills.
            const string none = "\"ToggleCondition\": {\"Condition\": \"\", \"Subject\": \"\", \"Parameter\": \"\"}";
            // Builds one effect object; every effect made here is instant, with chance "1".
            string effect(string name, string parameter, string power, string target) =>
                $"{{\"Effect\": \"{name}\", \"Duration\": \"instant\", \"Parameter\": \"{parameter}\", \"Power\": \"{power}\", \"Target\": \"{target}\", \"Chance\": \"1\", \"FeedbackEvent\": \"1\"}}";
            // Builds one trigger whose condition is given by the condition, subject and parameter,
            // followed by its effect list.
            string trigger(string condition, string subject, string parameter, params string[] effects) =>
                $"{{\"Condition\": {{\"Condition\": \"{condition}\", \"Subject\": \"{subject}\", \"Parameter\": \"{parameter}\"}}, \"EffectList\": [{string.Join(", ", effects)}]}}";
            // Overwrites the copied brawler file with the two skills that the test's summary
            // describes.
            File.WriteAllText(Path.Combine(skills, "ac_brawler.json"), "{\"SkillList\": [" +
                $"{{\"SkillId\": \"brawler_1\", \"SkillType\": \"on tap\", \"CooldownTurns\": \"0\", \"WarmupTurns\": \"0\", {none}, \"TriggerList\": [" +
                trigger("none", "", "", effect("grant tag", "probe_mark", "1", "Target Enemy"), effect("remove tag", "probe_mark", "1", "Target Enemy"),
                    effect("deal percent damage", "0", "0.1", "Target Enemy"), effect("grant tag", "probe_hit", "1", "Previous Target")) + "]}, " +
                $"{{\"SkillId\": \"brawler_2\", \"SkillType\": \"passive\", \"CooldownTurns\": \"0\", \"WarmupTurns\": \"0\", {none}, \"TriggerList\": [" +
                trigger("x loses tag y", "Any Enemy", "probe_mark", effect("grant tag", "probe_lost", "1", "Conditional Target X")) + ", " +
                trigger("x hp is above y on damage activation", "Self", "0", effect("grant tag", "probe_boost", "1", "Self")) + "]}]}");

            var events = new List<BasePrankFlowEvent>();
            BattleInstance battle = StartBattle(events, LoadBattleData(skills));
            // The folder is removed before any input, so the skill data must already be read once
            // the battle has started.
            Directory.Delete(skills, true);
            var input = (WaitForInputPrankFlowEvent) events.Last(x => x is WaitForInputPrankFlowEvent);
            // Other characters' turns are spent with their first skill on their first valid target
            // until the brawler's turn comes up.
            while (input.TurnOwner.GameItemId != "hero_brawler")
            {
                input.Input(input.ValidTargets[0], input.TurnOwner.ActiveSkills[0].Id);
                input = (WaitForInputPrankFlowEvent) events.Last(x => x is WaitForInputPrankFlowEvent);
            }
            PrankCharacter brawler = input.TurnOwner;
            // The guard is the only enemy, so Single also checks that he is the only valid target.
            PrankCharacter guard = input.ValidTargets.Single();
            int guardHealth = guard.Stats.Health.CurrentValue;

            input.Input(guard, "brawler_1");

            // The guard lost the mark, so the passive tags him; the hit's passive tags the brawler,
            // and the skill's last effect still reaches the guard it hit.
            Assert.True(guard.Stats.Health.CurrentValue < guardHealth);
            Assert.True(brawler.Tags.HasTag("probe_boost"));
            Assert.True(guard.Tags.HasTag("probe_lost"));
            Assert.False(brawler.Tags.HasTag("probe_lost"));
            Assert.True(guard.Tags.HasTag("probe_hit"));
            Assert.False(brawler.Tags.HasTag("probe_hit"));
        }

        [Fact]
        public void ClonedTagsAndValueComparisonsStandOnTheirOwn()
        {
            var tags = new PrankCharacterTags("brawler");
            // The clone gets a tag added once and removed twice, which is one removal more than it
            // added. It must end without the tag, while the original keeps count 1 and age 0.
            PrankCharacterTags clone = tags.Clone();
            clone.AddTag("brawler");
            clone.RemoveTag("brawler");
            clone.RemoveTag("brawler");

            Assert.False(clone.HasTag("brawler"));
            Assert.Equal(1, tags.GetTagCount("brawler"));
            Assert.Equal(0, tags.GetTagAge("brawler"));

            // 0.5 and 0.5009 are equal within the comparison's tolerance.
            ILogicalParameter equal = new ConstantFloatParameter(0.5f).Equal(new ConstantFloatParameter(0.5009f));
            // Both arguments are null, and the constant parameters evaluate without them here.
            Assert.True(equal.Evaluate(null, null));
        }

        [Fact]
        public void SkillDataReadsTheSameOnAMachineWithCommaDecimals()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so parsing that depends on the current culture
            // would misread "1.8" and "0.1".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // brawler_2 deals damage of power "1.8" with parameter "0.1" in the shipped data.
                var damage = (DamageEffect) LoadBattleData().GetSkillDataProvider().GetSkill("brawler_2").Triggers[0].Effects[0];

                Assert.Equal(1.8f, damage.Power);
                Assert.Equal(0.1f, damage.Variance);
            }
            finally
            {
                // The culture is restored in finally, so a failed assertion does not leave later
                // tests on this thread running under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StatusFeedbackMergesOnlyForTheSameSceneObjectAndFeedbackStep()
        {
            // The feedback of a status removal, steal or conversion: on one scene object at one step it plays once; on a
            // second object, or at a later step, it plays there too.
            ISceneObject first = new GameObject("first").AddComponent<BaseSceneObject>();
            // Two separate scene objects, so a merge across objects can be tried.
            ISceneObject second = new GameObject("second").AddComponent<BaseSceneObject>();
            // The two units match except for the last argument, the feedback step, which is 1 here
            // and 2 below.
            var stepOne = new StatusEffectUnit(EStatusEffectType.Taunt, new EffectDuration(EDurationTickEvent.TurnEnd, 2), 1f, ETargetType.SelectedTarget, 1);
            var stepTwo = new StatusEffectUnit(EStatusEffectType.Taunt, new EffectDuration(EDurationTickEvent.TurnEnd, 2), 1f, ETargetType.SelectedTarget, 2);

            var remove = new RemoveStatusFeedbackPayload(first, new RemoveStatusOutcome(stepOne, null, null));
            // A merge with the same scene object and step returns the receiving payload itself.
            // The two lines after it show that a different object or a different step gives null,
            // meaning no merge.
            Assert.Same(remove, remove.Merge(new RemoveStatusFeedbackPayload(first, new RemoveStatusOutcome(stepOne, null, null))));
            Assert.Null(remove.Merge(new RemoveStatusFeedbackPayload(second, new RemoveStatusOutcome(stepOne, null, null))));
            Assert.Null(remove.Merge(new RemoveStatusFeedbackPayload(first, new RemoveStatusOutcome(stepTwo, null, null))));

            // The steal payload is held to the same three cases.
            var steal = new StealStatusFeedbackPayload(first, new StealStatusOutcome(stepOne, null, null));
            Assert.Same(steal, steal.Merge(new StealStatusFeedbackPayload(first, new StealStatusOutcome(stepOne, null, null))));
            Assert.Null(steal.Merge(new StealStatusFeedbackPayload(second, new StealStatusOutcome(stepOne, null, null))));
            Assert.Null(steal.Merge(new StealStatusFeedbackPayload(first, new StealStatusOutcome(stepTwo, null, null))));

            // The conversion payload is held to the same three cases.
            var convert = new ConvertStatusFeedbackPayload(first, new ConvertStatusOutcome(stepOne, null, null));
            Assert.Same(convert, convert.Merge(new ConvertStatusFeedbackPayload(first, new ConvertStatusOutcome(stepOne, null, null))));
            Assert.Null(convert.Merge(new ConvertStatusFeedbackPayload(second, new ConvertStatusOutcome(stepOne, null, null))));
            Assert.Null(convert.Merge(new ConvertStatusFeedbackPayload(first, new ConvertStatusOutcome(stepTwo, null, null))));
        }
    }
}
