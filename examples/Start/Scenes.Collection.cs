using System;
using System.Linq;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Business.UI.CharactersCollection;
using Branevia.Pepe.Business.UI.CharacterStats;
using Branevia.Pepe.Business.UI.CharacterStatus;
using Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces;
using Branevia.Pepe.Business.UI.ResourcesPopup;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.UI.CharactersCollection;
using UnityEngine;

namespace Start
{
    /// <summary>scene_ui's content of the characters' collection (COLLECTION) and its character's screens beyond their view models.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The collection's scroll view of rows, which its pooled binding fills from the screen's rows of characters
        /// (RowContainersBinding), each row a list of the characters' cells; a cell tapped leads to the stats screen; its
        /// sort (CollectionFilterViewModel), whose choice the collection reorders by. The stats screen's skills in their
        /// scroll view, a skill tapped opening its description popup (its upgrades' list); the evolution card's requirements.
        /// The character's view (PrizeCharacterViewModel, over the stats, evolution and unlocked character's screens): its
        /// default state and its rank up and level up, whose clip's end tells the screens that the character's animation
        /// has ended. The find-resources popup's cards, one a source of the item, whose Go leads to it.
        /// </summary>
        private static void CollectionUi(SceneContent scene, GameObject ui)
        {
            Component row = PooledListOf(scene, ViewOf<CollectionViewModel>(ui), "RowContainersBinding", typeof(CollectionPooledScrollableBinding));
            ListOf(scene, row.gameObject, "ItemsBinding", typeof(CollectionItemViewModel));
            scene.Serialized(scene.Child(ViewOf<CollectionViewModel>(ui), "Sort", typeof(RectTransform)).AddComponent<CollectionFilterViewModel>(), 0);
            PooledListOf(scene, ViewOf<CharacterStatsSkillsViewModel>(ui), "SkillsList", typeof(CharacterStatsSkillsScrollableBinding));
            ListOf(scene, ViewOf<SkillsDescriptionPopupViewModel>(ui), "UpgradeSkills", typeof(SkillsDescriptionPopupItemViewModel));
            ListOf(scene, ui.GetComponentInChildren<CharacterEvolutionViewModel>(true).NextEvolutionViewModel.gameObject, "Requirements", typeof(CharacterEvolutionRequirementViewModel));
            GameObject character = ViewOf<PrizeCharacterViewModel>(ui);
            scene.AnimatorState(character, "idle");
            foreach ((string state, string ended) in new[] { ("rank_up", "CharacterRankUpAnimationEnded"), ("level_up", "CharacterLevelUpAnimationEnded") })
            {
                scene.AnimatorState(character, state);
                AnimationClip clip = character.GetComponent<Animator>().runtimeAnimatorController.animationClips.Last();
                clip.AddEvent(new AnimationEvent { functionName = ended, time = clip.length });
            }

            ListOf(scene, ViewOf<FindResourcesPopupViewModel>(ui), "SourcesList", typeof(FindResourcesPopupItemViewModel));
        }

        /// <summary>
        /// A scroll view that the view model's property fills through the game's pooled binding of the given type, whose
        /// item (a view model below the scroll view, which the binding copies into its content) is returned.
        /// </summary>
        private static Component PooledListOf(SceneContent scene, GameObject view, string property, Type binding)
        {
            GameObject list = scene.Child(view, property, typeof(RectTransform), typeof(PepeScrollRect));
            list.GetComponent<PepeScrollRect>().content = scene.Child(list, "Content", typeof(RectTransform)).GetComponent<RectTransform>();
            Type item = binding.BaseType.GetGenericArguments()[0];
            Component prefab = scene.Child(list, "Item", typeof(RectTransform)).AddComponent(item);
            scene.Serialized(prefab, 0);
            Component pooled = list.AddComponent(binding);
            scene.Set(pooled, "_bindingPropertyName", property);
            scene.Set(pooled, "ViewModelPrefab", prefab);
            return prefab;
        }
    }
}
