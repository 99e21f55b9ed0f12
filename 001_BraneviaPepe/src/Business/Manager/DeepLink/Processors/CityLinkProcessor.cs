/*
 * Opens one or more UI states listed in the link's "state" query value, or CITY_BUILDER when that
 * value is absent.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Business.Manager.DeepLink.Invoker;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class CityLinkProcessor : IDeepLinkProcessor
    {
        private readonly List<string> _cityStates;

        public CityLinkProcessor()
        {
            _cityStates = new List<string>();
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            // The list is reused between calls, so it is emptied first.
            _cityStates.Clear();
            
            if (url.Query.TryGetValue("state", out var uiStates))
            {
                // A comma or semicolon separates states, so "A,B" gives two; empty pieces, as in
                // "A,,B", are kept.
                _cityStates.AddRange(uiStates.Split(new[] {';', ','}));
            }
            else
            {
                _cityStates.Add("CITY_BUILDER");
            }

            return new SetUiStatesCommand(_cityStates);
        }
    }
}
