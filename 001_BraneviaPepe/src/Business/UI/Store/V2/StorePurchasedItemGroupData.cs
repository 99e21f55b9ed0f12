/*
 * Builds the grouped result of one purchase: copies the given characters and materials, stamps the
 * group's special-reveal flag onto every character, merges entries that share a character id by
 * summing pieces received, and sorts characters by rarity. Either list stays null when its input
 * is null or empty, so consumers must check before use.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures.Utilities.Sorting;
using Branevia.DataStructures.Utilities;

namespace Branevia.Pepe.Business.UI.Store.V2
{
    public class StorePurchasedItemGroupData
    {
        public bool HasSpecialReveal;
        public String PurchasedItemName;

        public readonly List<StorePurchasedCharacterData> Characters;
        public readonly List<StorePurchasedMaterialData> Materials;

        public readonly string RewardId;

        public StorePurchasedItemGroupData(String purchasedItemName, bool hasSpecialReveal,
                                           ICollection<StorePurchasedCharacterData> characters,
                                           ICollection<StorePurchasedMaterialData> materials,
                                           string rewardId)
        {
            PurchasedItemName = purchasedItemName;
            HasSpecialReveal = hasSpecialReveal;
            RewardId = rewardId;

            if (characters != null && characters.Count > 0)
            {
                Characters = new List<StorePurchasedCharacterData>(characters);
                // Changes the caller's character objects themselves, because the copied list holds
                // the same references.
                SetSpecialReveal(hasSpecialReveal);
                RemoveDuplicateCharacters();
                ListUtilities.Sort(Characters, CompareCharacters, SortingAlgorithms.MergeSort);
            }

            if (materials != null && materials.Count > 0)
            {
                Materials = new List<StorePurchasedMaterialData>(materials);
            }
        }

        private void SetSpecialReveal(bool hasSpecialReveal)
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                StorePurchasedCharacterData character = Characters[i];
                character.HasSpecialReveal = hasSpecialReveal;
            }
        }

        private void RemoveDuplicateCharacters()
        {
            for (int i = 0; i < Characters.Count - 1; i++)
            {
                StorePurchasedCharacterData lhs = Characters[i];

                for (int j = i + 1; j < Characters.Count; j++)
                {
                    StorePurchasedCharacterData rhs = Characters[j];

                    // Ids compare ordinally; the first occurrence survives and absorbs later ones,
                    // e.g. A(2), B(1), A(3) becomes A(5), B(1).
                    if (String.Equals(lhs.Character.Id, rhs.Character.Id, StringComparison.Ordinal))
                    {
                        lhs.PiecesReceived += rhs.PiecesReceived;
                        // Decrementing j makes the element shifted into slot j get checked next.
                        Characters.RemoveAt(j--);
                    }
                }
            }
        }

        private static int CompareCharacters(StorePurchasedCharacterData a, StorePurchasedCharacterData b)
        {
            // Ascending order, so the lowest rarity comes first.
            return a.Rarity.CompareTo(b.Rarity);
        }
    }
}
