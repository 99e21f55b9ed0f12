/*
 * Tutorial config that selects its steps from already built step models and parses marker settings
 * from JSON metadata with LitJson. FeatureMarkerConfig is only filled by SetFeatureMarkerConfig
 * and stays null until that is called. Copy refills the existing lists in place, so anything
 * holding those list instances sees the new contents.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;

using LitJson;

using Pepe.Client.Services.Transport.Data.Game.Config.Tutorial;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GITutorialConfig : GIConfig
    {
        public List<MarkerConfig> MarkerConfig;
        public List<FeatureMarkerConfig> FeatureMarkerConfig;

        public List<GITutorialStep> TutorialSteps;

        public GITutorialConfig(TTutorialConfig tutorialConfigData, List<GIModel> availableSteps) : base(tutorialConfigData.Id, tutorialConfigData.Name)
        {
            Id = tutorialConfigData.Id;

            TutorialSteps = new List<GITutorialStep>();

            if (tutorialConfigData.TutorialSteps != null)
            {
                // Steps follow the order of availableSteps, not the order of ids in the config,
                // and the "as" cast adds null for a matching model that is not a GITutorialStep.
                for (int i = 0; i < availableSteps.Count; ++i)
                {
                    if (tutorialConfigData.TutorialSteps.Contains(availableSteps[i].Id))
                    {
                        TutorialSteps.Add(availableSteps[i] as GITutorialStep);
                    }
                }
            }

            // Null or whitespace-only metadata gives an empty list; SetMarkerConfig below checks
            // only null and empty, so whitespace passed there reaches the JSON parser.
            MarkerConfig = tutorialConfigData.Metadata != null && !tutorialConfigData.Metadata.Trim().Equals(String.Empty)
                ? JsonMapper.ToObject<List<MarkerConfig>>(tutorialConfigData.Metadata)
                : new List<MarkerConfig>();
        }

        public override GameItemType Type
        {
            get { return GameItemType.TutorialConfig; }
        }

        public void SetMarkerConfig(string configMetadata)
        {
            MarkerConfig = !string.IsNullOrEmpty(configMetadata)
                ? JsonMapper.ToObject<List<MarkerConfig>>(configMetadata)
                : new List<MarkerConfig>();
        }

        public void SetFeatureMarkerConfig(string configMetadata)
        {
            FeatureMarkerConfig = !string.IsNullOrEmpty(configMetadata)
                ? JsonMapper.ToObject<List<FeatureMarkerConfig>>(configMetadata)
                : new List<FeatureMarkerConfig>();
        }

        public override void Copy(GIModel newItem)
        {
            GITutorialConfig markerData = newItem as GITutorialConfig;

            if (markerData == null)
            {
                return;
            }

            // Clearing first keeps the same list instance; the loop then adds the other config's
            // elements, which are shared rather than cloned.
            MarkerConfig.Clear();
            for (int i = 0; i < markerData.MarkerConfig.Count; i++)
            {
                MarkerConfig.Add(markerData.MarkerConfig[i]);
            }

            TutorialSteps.Clear();
            for (int i = 0; i < markerData.TutorialSteps.Count; i++)
            {
                TutorialSteps.Add(markerData.TutorialSteps[i]);
            }
        }
    }
}
