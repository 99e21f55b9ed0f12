/*
 * A message that carries the data of a gacha side button that has finished loading.
 */
namespace Branevia.Pepe.Business.UI.Gacha
{
	public struct GachaSideButtonLoadedMessage
	{
		public GachaSideButtonData LoadedSideButtonData;
	}
}
