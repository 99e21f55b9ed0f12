/*
 * Tutorial step item whose own fields come from a transport record through a constructor-data
 * struct that the public constructor builds and the protected constructor unpacks, so subclasses
 * can supply their values the same way. Besides the base fields it carries display text, ordering
 * values, dependency ids, required item amounts and a reward reference. Copy shares the other
 * step's list and dictionary rather than cloning them.
 */
using System;
using System.Collections.Generic;

using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item.Tutorial;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GITutorialStep : GIBaseItem
    {
        /// <summary>
        /// The record is read twice: once for the base fields passed straight through, and once by
        /// TutorialStepCtorData for the step's own fields.
        /// </summary>
        public GITutorialStep(TTutorialStep tutorialStepData) :
            this(tutorialStepData.Id, tutorialStepData.Name, tutorialStepData.RequiredPlayerLevel, tutorialStepData.AssetsMap,
                new TutorialStepCtorData(tutorialStepData))
        {
        }

        /// <summary>
        /// Only assignments happen here; any transformation of the record, such as the enum
        /// conversion or building the item dictionary, is done in the struct before this runs.
        /// </summary>
        protected GITutorialStep(string id, string name, short requiredPlayerLevel,
            Dictionary<TEAssetType, string> assetsMap, TutorialStepCtorData ctorData)
            : base(id, name, requiredPlayerLevel, assetsMap)
            {
                Label            = ctorData.Label;
                Dependencies     = ctorData.Dependencies;
                Key              = ctorData.Key;
                Description      = ctorData.Description;
                Priority         = ctorData.Priority;
                StepType         = ctorData.StepType;
                RequiredItems    = ctorData.RequiredItems;
                RewardReference  = ctorData.RewardReference;
            }

        protected struct TutorialStepCtorData
        {
            public string Label;
            public List<string> Dependencies;
            public int Key;
            public string Description;
            public int Priority;
            public ETutorialStepType StepType;
            public Dictionary<string, int> RequiredItems;
            public string RewardReference;

            public TutorialStepCtorData(TTutorialStep tutorialStepData)
            {
                Key              = tutorialStepData.Key;
                Label            = tutorialStepData.Label;
                Dependencies     = tutorialStepData.Dependencies;
                Description      = tutorialStepData.Description;
                Priority         = tutorialStepData.ClientPriority;
                StepType         = ThriftEnumConversion.ToETutorialStepType(tutorialStepData.Type);
                RewardReference  = tutorialStepData.RewardReference;

                // Flattens the indexed list of item references into an id-to-amount dictionary
                // presized to the count. Dictionary.Add throws on a repeated identifier, so two
                // entries for the same item with amounts 1 and 2 fail rather than summing to 3.
                var count = tutorialStepData.RequiredItemsMap.Count;
                RequiredItems    = new Dictionary<string, int>(count);
                for (int i = 0; i < count; ++i)
                {
                    RequiredItems.Add(tutorialStepData.RequiredItemsMap[i].ItemIdentifier,
                        tutorialStepData.RequiredItemsMap[i].ItemAmount);
                }

            }
        }

        public override GameItemType Type
        {
            get { return GameItemType.TutorialStep; }
        }

        public string Label { get; private set; }

        public List<string> Dependencies { get; private set; }

        public int Key { get; private set; }

        public string Description { get; private set; }

        public int Priority { get; private set; }

        public ETutorialStepType StepType { get; private set; }

        public Dictionary<string, int> RequiredItems { get; private set; }

        /// <summary>
        /// The id of the reward the step gives, if any.
        /// </summary>
        public string RewardReference { get; private set; }

        /// <summary>
        /// Copies every step field from another GITutorialStep, sharing Dependencies and
        /// RequiredItems by reference, then lets the base copy the rest; other model types leave
        /// the step unchanged.
        /// </summary>
        public override void Copy(GIModel newItem)
        {
            GITutorialStep item = newItem as GITutorialStep;
            if (item == null)
            {
                return;
            }
            Label               = item.Label;
            Dependencies        = item.Dependencies;
            Key                 = item.Key;
            Description         = item.Description;
            Priority            = item.Priority;
            StepType            = item.StepType;
            RequiredItems       = item.RequiredItems;
            RewardReference     = item.RewardReference;
            base.Copy(item);
        }
    }
}
