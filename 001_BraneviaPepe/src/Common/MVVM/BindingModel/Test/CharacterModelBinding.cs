/*
 * Test model whose public fields and properties are collected by BindingModelInjector. Name and Id
 * notify observers when set, and XpPotionData keeps a back-reference so it can notify through this
 * model.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
    [BindingModel("Character")]
    public class CharacterModelBinding : BaseModelBinding
    {
        private string _name;
        private string _id;

        public int ThisIsAField;
        public int ThisIsAFieldWhichIsSet;
        public LevelData LevelData;

        /// <summary>
        /// The injector skips members marked ExcludeFromBinding, so no binding is made for this
        /// field.
        /// </summary>
        [ExcludeFromBinding]
        public int ThisShouldBeIgnored;

        public IList<SkillModelBinding> Skills;

        public XpPotionData XpPotionData;

        public CharacterModelBinding()
        {
            XpPotionData = new XpPotionData(this);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyChanges(); }
        }

        public string Id
        {
            get { return _id; }
            set { _id = value; NotifyChanges(); }
        }

        /// <summary>
        /// Public wrapper over the protected base method, so XpPotionData can report changes.
        /// </summary>
        [ExcludeFromBinding]
        public void NotifyChanges()
        {
            base.NotifyChanges();
        }
    }
}
