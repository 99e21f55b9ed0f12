/*
 * Shows one material requirement of an evolution level. SetData stores a MaterialRequirementModel,
 * and OnShow copies whether enough is owned, the item and its amount label into the bindings.
 * FindMaterial either opens the reward info popup for an item already owned in sufficient amount,
 * or asks the model to search for that item.
 */
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.CharacterEvolution
{
    public class CharacterEvolutionRequirementViewModel : ViewModel
    {
        #region Private and Protected Fields
        
        protected MaterialRequirementModel _materialRequirement;
        
        #endregion

        #region Public Fields

        public PropertyBinding<bool> HasEnough;
        public PropertyBinding<GIBaseItem> GameItem;
        public PropertyBinding<string> AmountLabel;

        #endregion

        #region ViewModel Implementation

        public override void SetData(object data)
        {
            base.SetData(data);
            _materialRequirement = data as MaterialRequirementModel;
        }
        
        public override void OnShow()
        {
            base.OnShow();
            if (_materialRequirement == null)
            {
                return;
            }
            HasEnough.Value = _materialRequirement.HasEnough;
            GameItem.Value = _materialRequirement.GameItem;
            AmountLabel.Value = _materialRequirement.AmountLabel;
            // Moves the row to sibling index 1, the second child of its parent, each time it is
            // shown.
            transform.SetSiblingIndex(1);
        }

        #endregion
        
        #region Public Features

        /// <summary>
        /// Does nothing without data. Which branch runs depends on HasEnough at the time of the
        /// click.
        /// </summary>
        public void FindMaterial()
        {
            if (_materialRequirement == null)
            {
                return;
            }
            if (_materialRequirement.HasEnough)
            {
                UIManager.Instance.ChangeState("INFO_REWARDS_POPUP", _materialRequirement.GameItem);
            }
            else
            {
                _materialRequirement.FindMaterial();
            }
        }
        
        #endregion
    }
}
