/*
 * Maps the first path segment, lower-cased, to a game-mode screen: campaign, competitive, event,
 * or the fixed game-mode list for anything else or for no segment. The campaign case looks the
 * named campaign up in BattleModeFacade and, when screens are already open, selects it directly
 * instead of returning a UI command.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Business.Manager.DeepLink.Invoker;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.source.Business.Gameplay.GameModes;
using Frictionless;
using Branevia.UI.Base;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class GameModesLinkProcessor : IDeepLinkProcessor
    {
        public GameModesLinkProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            // With no segment, the game modes list opens filtered to fixed campaigns.
            if (url.Path.Count <= 0) {
                return new SetUiStatesCommand("GAME_MODES", null, CampaignsProvider.ECampaignGroupFlags.Fixed);
            }

            IDeepLinkCommand uiCommand = null;
            
            //Gets the GameMode GameItem name from URI
            string gameItemName = url.Path[0].ToLower();
            switch (gameItemName) 
            {
                case "campaign":
                    {
                        // Without a "name" query value, the fixed game modes list opens.
                        if (url.Query.TryGetValue("name", out string campaignName)) 
                        {
                            //Resolve campaign
                            CampaignInfo campaignInfo = ServiceFactory.Instance.Resolve<BattleModeFacade>().Campaigns.Find((CampaignInfo p) => p.GameItem.Name.Equals(campaignName, System.StringComparison.OrdinalIgnoreCase));

                            // With a match and at least one current UI state, the campaign is
                            // selected through the facade and uiCommand stays null, so this call
                            // returns no command.
                            if (UIManager.Instance.CurrentStates.Count > 0 && campaignInfo != null)
                            {
                                // Find returns null when no campaign name matches; the else branch
                                // then opens the game modes screen instead.
                                ServiceFactory.Instance.Resolve<BattleModeFacade>().SelectCampaign(campaignInfo);
                            }
                            else
                            {
                                // Opening CAMPAIGN uses the first chapter, so a matched campaign
                                // is expected to have at least one.
                                uiCommand = campaignInfo != null
                                    ? new SetUiStatesCommand("CAMPAIGN", null, campaignInfo.Chapters[0])
                                    : new SetUiStatesCommand("GAME_MODES", null, CampaignsProvider.ECampaignGroupFlags.Fixed);
                            }
                        }
                        else
                        {
                            uiCommand = new SetUiStatesCommand("GAME_MODES", null, CampaignsProvider.ECampaignGroupFlags.Fixed);                        
                        }
                    }
                    break;
                case "competitive":
                    uiCommand = new SetUiStatesCommand("PRIZE_BATTLE");
                    break;
                case "event":
                    // Event opens the same list screen with the Event flag instead of Fixed.
                    uiCommand = new SetUiStatesCommand("GAME_MODES", null, CampaignsProvider.ECampaignGroupFlags.Event);
                    break;
                default:
                    uiCommand = new SetUiStatesCommand("GAME_MODES", null, CampaignsProvider.ECampaignGroupFlags.Fixed);
                    break;
            }
            return uiCommand;
        }
    }
}
