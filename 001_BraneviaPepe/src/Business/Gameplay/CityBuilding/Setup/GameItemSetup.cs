/*
 * Holds the game item definitions of a Unity asset as typed arrays and runs a callback, such as
 * item serialization, across them. ForAll walks a fixed sequence of the arrays through the private
 * ForEach helper. Serialize and Deserialize are thin wrappers that pass each item's own method to
 * ForAll, so an array is processed only if ForAll lists it.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Setup
{
    public class GameItemSetup : ScriptableObject
    {
        /// <summary>
        /// Each array starts empty rather than null, so a freshly created asset can go through
        /// ForAll without a null check.
        /// </summary>
        public GIPotion[] potions = new GIPotion[0];
        public GIRegion[] regions = new GIRegion[0];
        public GISkill[] skills = new GISkill[0];
        public GISkin[] skins = new GISkin[0];
        public GIToken[] tokens = new GIToken[0];
        public GICrate[] crates = new GICrate[0];
        public GIGacha[] Gachas = new GIGacha[0];
        public GIPlayerProgression[] PlayerProgressions = new GIPlayerProgression[0];
        public GIExperience[] Experiences = new GIExperience[0];
        public GICurrency[] currencies = new GICurrency[0];
        public GIRecipeAcquireBuilding[] rcpAdquireBuilding = new GIRecipeAcquireBuilding[0];
        public GIRecipeConsumePotion[] rcpConsumePotion = new GIRecipeConsumePotion[0];
        public GIRecipeUnlockCharacter[] rcpUnlockCharacter = new GIRecipeUnlockCharacter[0];
        public GIRecipeUpgradeBuilding[] rcpUpgradeBuilding = new GIRecipeUpgradeBuilding[0];
        public GIRecipeUpgradeCharacterLevel[] rcpUpgradeCharacterLevel = new GIRecipeUpgradeCharacterLevel[0];
        public GIRecipeUpgradeCharacterQuality[] rcpUpgradeCharacterQuality = new GIRecipeUpgradeCharacterQuality[0];
        public GIAction[] actions = new GIAction[0];

        /// <summary>
        /// Plain indexed loop over any list; a null list or a null callback throws
        /// NullReferenceException.
        /// </summary>
        private void ForEach<T>(System.Collections.Generic.IList<T> array, Action<T> action)
        {
            for (var i = 0; i < array.Count; i++)
            {
                action(array[i]);
            }
        }

        /// <summary>
        /// Visits the arrays in the order written below; the typed arrays accept the GIBaseItem
        /// callback because Action is contravariant in its argument.
        /// </summary>
        public void ForAll(Action<GIBaseItem> action)
        {
            ForEach(potions, action);
            ForEach(regions, action);
            ForEach(skills, action);
            ForEach(skins, action);
            ForEach(tokens, action);
            ForEach(crates, action);
            ForEach(Gachas, action);
            ForEach(Experiences, action);
            ForEach(currencies, action);
            ForEach(rcpAdquireBuilding, action);
            ForEach(rcpConsumePotion, action);
            ForEach(rcpUnlockCharacter, action);
            ForEach(rcpUpgradeBuilding, action);
            ForEach(rcpUpgradeCharacterLevel, action);
            ForEach(rcpUpgradeCharacterQuality, action);
            ForEach(actions, action);
        }

        public void Serialize()
        {
            ForAll(delegate(GIBaseItem item) { item.Serialize(); });
        }

        internal void Deserialize()
        {
            ForAll(delegate(GIBaseItem item) { item.Deserialize(); });
        }
    }
}
