/*
 * Shows a character's icon by resolving its path through the AssetFacade service and passing that
 * path to the base bundle raw image binding. A missing or non-character value passes null instead.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Common.MVVM
{
    [BindingTypes(typeof(GICharacter))]
    public class CharacterIconBinding : BundleRawImageBinding
    {
        protected override void SetValue(object val)
        {
            var character = val as GICharacter;
            if (character == null)
            {
                base.SetValue(null);
                return;
            }

            AssetFacade assetFacade = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>();
            var characterIconPath = assetFacade.GetCharacterIconPath(character);

            base.SetValue(characterIconPath);
        }
    }
}
