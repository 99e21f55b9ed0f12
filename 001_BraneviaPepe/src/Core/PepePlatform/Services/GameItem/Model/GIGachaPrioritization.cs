/*
 * Groups prioritized gacha references by tag from a transport prioritization config. Each group is
 * built from the gacha model list the caller passes in. The heaviest group becomes the default.
 * The getters expose lookup by tag, all groups, or the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;
using Pepe.Client.Services.Transport.Data.Game.Config.Gacha;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIGachaPrioritization : GIConfig
    {
        public GIGachaPrioritization(
            List<GIModel> gachas,
            TGachaPrioritization gachaPrioritizationData)
            : base(gachaPrioritizationData.Id, gachaPrioritizationData.Name)
        {
            // These repeat the Id and Name that the base constructor receives.
            Id = gachaPrioritizationData.Id;
            Name = gachaPrioritizationData.Name;
            GachaPrioritizedModelGroups = new Dictionary<string, PrioritizedModelReferenceGroup>();

            if (gachaPrioritizationData.GachaReferenceGroupList != null)
            {
                for (int i = 0; i < gachaPrioritizationData.GachaReferenceGroupList.Count; i++)
                {
                    var tGachaReferenceGroup = gachaPrioritizationData.GachaReferenceGroupList[i];

                    // Add throws if two groups share a tag.
                    GachaPrioritizedModelGroups.Add(
                        tGachaReferenceGroup.Tag,
                        new PrioritizedModelReferenceGroup(tGachaReferenceGroup, gachas)
                    );
                }
            }

            // The highest Weight wins. Among equal weights, the stable sort keeps the first one in
            // dictionary order. With no groups the default is null.
            DefaultGroup = GachaPrioritizedModelGroups.Values.OrderByDescending(i => i.Weight).FirstOrDefault();
        }

        public override GameItemType Type
        {
            get { return GameItemType.Unknown; }
        }

        public Dictionary<string, PrioritizedModelReferenceGroup> GachaPrioritizedModelGroups { get; private set; }

        public PrioritizedModelReferenceGroup DefaultGroup { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GIGachaPrioritization item = newItem as GIGachaPrioritization;
            if (item == null)
            {
                return;
            }

            // The dictionary and default group are shared with the source item.
            GachaPrioritizedModelGroups = item.GachaPrioritizedModelGroups;
            DefaultGroup = item.DefaultGroup;
        }

        public PrioritizedModelReferenceGroup GetGroupByTag(string tag)
        {
            // An unknown tag gives null, and a null tag throws inside Dictionary.
            GachaPrioritizedModelGroups.TryGetValue(tag, out var group);
            return group;
        }

        public IEnumerable<PrioritizedModelReferenceGroup> GetGroups()
        {
            return GachaPrioritizedModelGroups.Values;
        }

        public PrioritizedModelReferenceGroup GetDefaultGachaConfigurationGroup()
        {
            return DefaultGroup;
        }
    }
}
