/*
 * Holds one MaterialDataInfo as list item data; only the constructor can set it.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;

namespace Branevia.Pepe.Business.UI.Materials
{
    public class MaterialRequirementItemInfo
    {
        public MaterialDataInfo MaterialInfo { get; private set; }

        public MaterialRequirementItemInfo(MaterialDataInfo materialInfo)
        {
            MaterialInfo = materialInfo;
        }
    }
}
