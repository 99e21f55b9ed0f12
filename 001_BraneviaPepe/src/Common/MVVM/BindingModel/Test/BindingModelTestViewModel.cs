/*
 * Sample view model that fills a CharacterModelBinding with nested test data, passes it and a
 * fresh XpPotionModelBinding to InjectObject, and sets the old-style OldBinding directly.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
    [Injects(typeof(CharacterModelBinding), typeof(XpPotionModelBinding))]
    public class BindingModelTestViewModel : ViewModel
    {
        public PropertyBinding<string> OldBinding;

        private readonly CharacterModelBinding _character = new CharacterModelBinding();

        public void OnEnable()
        {
            OldBinding.Value = "Hello World from old binding!";

            // Each Name assignment calls NotifyChanges, which defers observer calls to the end of
            // the frame.
            _character.Name = "Original Name";
            _character.ThisIsAFieldWhichIsSet = 42;
            _character.Skills = new List<SkillModelBinding>()
            {
                new SkillModelBinding(){ Name = "Safety Safe" },
                new SkillModelBinding(){ Name = "Mystery Gift" }
            };
            // This replaces the list on the XpPotionData created by the CharacterModelBinding
            // constructor; assigning the list raises no NotifyChanges.
            _character.XpPotionData.AvailableXpPotions = new List<XpPotionModelBinding>()
            {
                new XpPotionModelBinding(),
                new XpPotionModelBinding(),
                new XpPotionModelBinding()
            };
            _character.LevelData = new LevelData()
            {
                Level = 8,
                XpData = new XpData()
                {
                    CurrentXp = 100,
                    TotalXp = 200
                },
                XpDataAfterLevelUp = new XpData()
                {
                    CurrentXp = 50,
                    TotalXp = 300
                }
            };

            InjectObject(_character);
            // Changed after InjectObject, so the setter's NotifyChanges call fires on an object
            // that has already been injected.
            _character.Name = "Modified Name";

            InjectObject(new XpPotionModelBinding());
        }
    }
}
