using System;

namespace Branevia.Pepe.intro.scripts
{
    /// <summary>
    /// One entry of the intro's inspector list: the animator trigger (IntroAct) that plays for the
    /// tutorial step of this label.
    /// </summary>
    [Serializable]
    public class StepToAct
    {
        public string TutorialStep;
        public string IntroAct;
    }
}
