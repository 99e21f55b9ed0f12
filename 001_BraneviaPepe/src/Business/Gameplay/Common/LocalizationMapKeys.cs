/*
 * Fixed string keys for title, short description, description and information-button text, grouped
 * as constants.
 */
namespace Branevia.Pepe.Business.Gameplay.Common
{
    public class LocalizationMapKeys
    {
        public const string Title = "TITLE";
        public const string ShortDescription = "SHORT_DESCRIPTION";
        public const string Description = "DESCRIPTION";
        public const string InformationButton = "INFORMATION_BUTTON";
    }
}
