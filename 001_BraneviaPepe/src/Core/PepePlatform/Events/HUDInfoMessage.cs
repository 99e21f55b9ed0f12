/*
 * Maps a game item to the reward kind shown on the HUD and carries that kind in HUD messages. The
 * two subclasses add no logic; the confirmation one only adds an Amount. Both pass the item to the
 * base constructor, which stores the mapped kind in PreviewType.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

// ReSharper disable once CheckNamespace
namespace Branevia.Pepe.Core.PepePlatform.Events
{
    public class HUDInfoMessage
    {
        public UIRewardType PreviewType;
        
        /// <summary>
        /// Leaves PreviewType at its enum default, for senders that set it themselves.
        /// </summary>
        public HUDInfoMessage() { }
        
        public HUDInfoMessage(GIModel gameItem)
        {
            PreviewType = GIModelToUIRewardType(gameItem);    
        }
        
        /// <summary>
        /// Expects a non-null item whose runtime class matches its Type, since currencies and
        /// tokens are cast to GICurrency and GIToken.
        /// </summary>
        public static UIRewardType GIModelToUIRewardType(GIModel gameItem)
        {
            switch (gameItem.Type)
            {
                case GameItemType.Currency:
                    if (((GICurrency)gameItem).Behaviour == CurrencyBehaviour.HardCurrency)
                    {
                        return UIRewardType.Gem;
                    }

                    if (((GICurrency)gameItem).Behaviour == CurrencyBehaviour.Trophy)
                    {
                        return UIRewardType.Trophy;
                    }

                    // Any currency behaviour other than hard currency or trophy counts as Gold.
                    return UIRewardType.Gold;
                case GameItemType.Token:
                    var token = (GIToken)gameItem;

                    switch (token.Behaviour)
                    {
                        case TokenBehaviour.PremiumSpinRefill:
                            return UIRewardType.GoldenTicket;
                        case TokenBehaviour.SpinRefill:
                            return UIRewardType.Ticket;
                    }

                    // Other token behaviours leave the switch and end as Unknown, as do item types
                    // with no case.
                    break;
                
                case GameItemType.Experience:
                case GameItemType.AccountExperience:
                    return UIRewardType.XP;
            }

            return UIRewardType.Unknown;
        }
    }
    
    public class HUDInfoPreviewMessage : HUDInfoMessage
    {
        public HUDInfoPreviewMessage() { }
        
        public HUDInfoPreviewMessage(GIModel gameItem) : base(gameItem) { }
    }
    
    public class HUDInfoConfirmationMessage : HUDInfoMessage
    {
        public int Amount;
        
        public HUDInfoConfirmationMessage() { }
        
        public HUDInfoConfirmationMessage(GIModel gameItem) : base(gameItem) { }
    }
}
