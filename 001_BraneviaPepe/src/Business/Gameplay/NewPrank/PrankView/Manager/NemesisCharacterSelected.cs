/*
 * Plain data holder with one public field: a nemesis character identifier.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager
{
    public class NemesisCharacterSelected
    {
        public string NemesisCharacterIdentifier;
    }
}
