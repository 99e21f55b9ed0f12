/*
 * How a tutorial step advances, by tap, message or time, each to the next step or the next config;
 * the members are not grouped, and MessageBasedAdvanceConfig is last at 6.
 */
namespace Branevia.Pepe.Business.Gameplay.TutorialV2.StepBehaviours
{
    public enum EStepBehaviour
    {
        None,
        TapBasedAdvanceStep,
        TapBasedAdvanceConfig,
        MessageBasedAdvanceStep,
        TimeBasedAdvanceStep,
        TimeBasedAdvanceConfig,
        MessageBasedAdvanceConfig
    }
}
