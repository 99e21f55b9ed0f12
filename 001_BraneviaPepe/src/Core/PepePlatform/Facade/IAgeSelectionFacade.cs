/*
 * Age gate: check the player's age, handle the chosen age, show the terms of service and report
 * AgeVerified.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public interface IAgeSelectionFacade
    {
        bool AgeVerified { get; }
        void CheckPlayerAge();
        void HandleSelectedAge(int selectedAge);
        void ShowTermsOfService();
    }
}
