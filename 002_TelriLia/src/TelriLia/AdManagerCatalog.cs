/*
 * Keeps the registered ad type managers in a list and answers whether any of them currently
 * reports a showing ad; with no managers registered the answer is false.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelriLia
{
    public class AdManagerCatalog
    {
        private readonly List<AdTypeManager> _adTypesAll;

        public AdManagerCatalog()
        {
            _adTypesAll = new List<AdTypeManager>();
        }

        public void AddManager(AdTypeManager manager)
        {
            _adTypesAll.Add(manager);
        }

        public virtual bool DisplayingAd()
        {
            return (from managerShowing in _adTypesAll where managerShowing.IsShowingAd() select managerShowing)
                .Any();
        }
    }
}
