/*
 * Binds one row of the collection list. Data of any type other than CollectionRowContainerData is
 * ignored; otherwise the row's characters go to ItemsBinding and the layout spacing is taken from
 * CollectionViewModel.ItemsSpacing at that moment.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    public class CollectionRowContainerViewModel : ViewModel
    {
        [SerializeField]
        private HorizontalLayoutGroup _horizontalLayoutGroup;

        public PropertyBinding<List<CharacterDataInfo>> ItemsBinding;

        public override void SetData(object data)
        {
            var rowContainer = data as CollectionRowContainerData;
            if (rowContainer != null)
            {
                ItemsBinding.Value = rowContainer.Items;
                _horizontalLayoutGroup.spacing = CollectionViewModel.ItemsSpacing;
            } 
        }
    }
}
