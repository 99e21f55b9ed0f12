/*
 * Shows and changes the collection sort order, which is held in the CollectionFacade's Sorting
 * property. Every path ends in SetSortingOption, which sets the localized label, closes the
 * dropdown and writes the choice back to the facade. Each Sort button passes one fixed option.
 * When the facade is not registered, the getter falls back to Power.
 */
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;

namespace Branevia.Pepe.UI.CharactersCollection
{
    public class CollectionFilterViewModel : ViewModel
    {
        public PropertyBinding<bool>   DropDownIsActive;
        public PropertyBinding<string> SelectedFilter;

        public override void OnShow()
        {
            // Re-applies the stored option on show, which refreshes the label and closes the
            // dropdown.
            SetSortingOption((CollectionFacade.ESortingOptions)GetCurrentSortingOption());
        }

        public override void OnHide()
        {
            DropDownIsActive.Value = false;
        }

        public object GetCurrentSortingOption()
        {
            // The enum is returned boxed as an int, the form SetCurrentSortingOption casts back.
            return (int) (ServiceFactory.Instance.HasInstance<CollectionFacade>() ?
                ServiceFactory.Instance.Resolve<CollectionFacade>().Sorting :
                CollectionFacade.ESortingOptions.Power);
        }

        public void SetCurrentSortingOption(object obj)
        {
            if (ServiceFactory.Instance.HasInstance<CollectionFacade>())
            {
                // obj must hold a value the runtime can unbox as int; a boxed string, for example,
                // throws InvalidCastException.
                ServiceFactory.Instance.Resolve<CollectionFacade>().Sorting = (CollectionFacade.ESortingOptions) (int) obj;
            }
            SetSortingOption(ServiceFactory.Instance.Resolve<CollectionFacade>().Sorting);
        }

        private void SetSortingOption(CollectionFacade.ESortingOptions criteria)
        {
            // The label key is "filter_" plus the lowercased enum name, e.g. LevelUp gives
            // "filter_levelup".
            SelectedFilter.Value = ServiceFactory.Instance.Resolve<LocalizationService>().Localize("filter_" + criteria.ToString().ToLower());
            DropDownIsActive.Value = false;

            if (ServiceFactory.Instance.HasInstance<CollectionFacade>())
            {
                UnityEngine.Debug.Log("Sorting by" + criteria);
                ServiceFactory.Instance.Resolve<CollectionFacade>().Sorting = criteria;
            }
        }
        
        public void ToggleMenu()
        {
            DropDownIsActive.Value = !DropDownIsActive.Value;
        }
        
        public void SortByPower()
        {
			SetSortingOption(CollectionFacade.ESortingOptions.Power);
        }
        
        public void SortByRarity()
        {
			SetSortingOption(CollectionFacade.ESortingOptions.Rarity);
        }
        
        public void SortByLevelUp()
        {
			SetSortingOption(CollectionFacade.ESortingOptions.LevelUp);
        }
        
        public void SortByRank()
        {
			SetSortingOption(CollectionFacade.ESortingOptions.Rank);
        }
        
        public void SortByTuneUp()
        {
            SetSortingOption(CollectionFacade.ESortingOptions.TuneUp);
        }

    }
}
