/*
 * The kind of energy popup: None at 0, or the campaign energy popup.
 */
namespace Branevia.Pepe.Business.UI.Shop
{
	public enum EEnergyPopupType
	{
		None,
		CampaignEnergy
	}
}
