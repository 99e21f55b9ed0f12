/*
 * Chooses which shop screen a link opens from its first path segment, lower-cased so that "GEMS"
 * and "gems" match. Known tab names map to an EStoreIdentifier and open SHOP_GENERIC with a
 * SetShopLocationCommand and a UIContext naming that store. "buildings" opens its own
 * SHOP_BUILDINGS screen, and no segment or an unknown one opens SHOP_GENERIC with no location.
 */
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Business.Manager.DeepLink.Invoker;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class StoreLinkProcessor : IDeepLinkProcessor
    {
        public StoreLinkProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            // Without a path segment there is no tab to select, so the plain generic shop opens.
            if (url.Path.Count <= 0) {
                return new SetUiStatesCommand("SHOP_GENERIC");
            }
            
            // Stays null in every tab case; only buildings and the default set it, and that
            // decides below whether a location command is added.
            IDeepLinkCommand uiCommand = null;
            // Assigned in every branch of the switch, as the compiler requires before its use
            // below.
            EStoreIdentifier startingStore;
            
            //Gets the store tab name from URI
            string storeTabName = url.Path[0].ToLower();
            switch (storeTabName) 
            {
                // Each tab case only picks the identifier and leaves building the command to the
                // shared code after the switch.
                case "gold":
                    {
                        startingStore = EStoreIdentifier.Gold;
                        break;
                    }
                
                case "gems":
                    {
                        startingStore = EStoreIdentifier.Gems;
                        break;
                    }
                
                case "crates":
                    {
                        startingStore = EStoreIdentifier.Crates;
                        break;
                    }
                
                case "tickets":
                {
                    startingStore = EStoreIdentifier.Tickets;
                    break;
                }
                
                case "special_offer":
                {
                    startingStore = EStoreIdentifier.SpecialOffer;
                    break;
                }
                
                case "toon":
                {
                    startingStore = EStoreIdentifier.Toon;
                    break;
                }
                
                case "league":
                    {
                        startingStore = EStoreIdentifier.League;
                        break;
                    }
                // The numbered generic stores follow the same pattern: "generic_store_3" maps to
                // GenericStore3.
                case "generic_store_1":
                {
                    startingStore = EStoreIdentifier.GenericStore1;
                    break;
                }
                case "generic_store_2":
                {
                    startingStore = EStoreIdentifier.GenericStore2;
                    break;
                }
                case "generic_store_3":
                {
                    startingStore = EStoreIdentifier.GenericStore3;
                    break;
                }
                case "generic_store_4":
                {
                    startingStore = EStoreIdentifier.GenericStore4;
                    break;
                }
                case "generic_store_5":
                {
                    startingStore = EStoreIdentifier.GenericStore5;
                    break;
                }
                case "generic_store_6":
                {
                    startingStore = EStoreIdentifier.GenericStore6;
                    break;
                }
                case "generic_store_7":
                {
                    startingStore = EStoreIdentifier.GenericStore7;
                    break;
                }
                case "generic_store_8":
                {
                    startingStore = EStoreIdentifier.GenericStore8;
                    break;
                }
                case "generic_store_9":
                {
                    startingStore = EStoreIdentifier.GenericStore9;
                    break;
                }
                case "generic_store_10":
                {
                    startingStore = EStoreIdentifier.GenericStore10;
                    break;
                }
                // Buildings sets its own command, so the location step after the switch is skipped
                // for it.
                case "buildings":
                {
                    startingStore = EStoreIdentifier.Buildings;
                    uiCommand = new SetUiStatesCommand("SHOP_BUILDINGS");
                    break;
                }
                // An unrecognised tab falls back to the generic shop without a location command,
                // with startingStore set to None.
                default:
                    {
                        startingStore = EStoreIdentifier.None;
                        uiCommand = new SetUiStatesCommand("SHOP_GENERIC");
                        break;
                    }
            }
        
            // Reached only for the tab cases; for example, "gems" gives EStoreIdentifier.Gems.
            if (uiCommand == null) {
                IDeepLinkCommand setStoreLocationCommand = new SetShopLocationCommand(startingStore);
                UIContext context = new UIContext();
                // The context value is the enum member's name, so "gems" stores "Gems" under the
                // "context" key.
                context.Add("context", startingStore.ToString());
                uiCommand = new SetUiStatesCommand("SHOP_GENERIC", setStoreLocationCommand, context);
            }
            
            return uiCommand;
        }
    }
}
