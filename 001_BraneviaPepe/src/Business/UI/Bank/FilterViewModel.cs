/*
 * Exposes the bank's defender sort order to a filter control. OnShow builds localized labels from
 * the sorting enum names, and the get/set pair converts between the control's object value and the
 * facade's enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class FilterViewModel : ViewModel
    {
        public PropertyBinding<IEnumerable<string>> SortingOptions;

        private BankFacade _bankFacade
        {
            get
            {
                // Resolved on every access rather than cached.
                return ServiceFactory.Instance.Resolve<BankFacade>();
            }
        }

        public override void OnShow()
        {
            base.OnShow();

            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            var options = from sOpt in Enum.GetNames(typeof(BankFacade.ESortingOptions))
                          select localization.Localize("filter_" + sOpt.ToLower());

            SortingOptions.Value = options;
        }

        public object GetCurrentSortingOption()
        {
            return (int)_bankFacade.DefendersListOrder;
        }

        public void SetCurrentSortingOption(object obj)
        {
            // The cast needs obj to be a boxed enum value or a boxed int of the underlying type.
            _bankFacade.DefendersListOrder = (BankFacade.ESortingOptions)obj;
        }
    }
}
