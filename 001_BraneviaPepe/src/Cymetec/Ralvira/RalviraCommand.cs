using System;

namespace Cymetec.Ralvira
{
    /// <summary>One recorded step of a Ralvira test.</summary>
    [Serializable]
    public abstract class RalviraCommand
    {
        /// <summary>The kind of step, as shown to the tester ("Wait" for a WaitCommand).</summary>
        public virtual string CommandName
        {
            get { return GetType().Name.Replace("Command", string.Empty); }
        }

        /// <summary>What the step acts on, as shown to the tester; empty for a step with no target.</summary>
        public virtual string TargetDisplayName
        {
            get { return string.Empty; }
        }

        /// <summary>A fresh copy of this command for a run, so a run never changes the recording.</summary>
        public RalviraCommand Instantiate()
        {
            return (RalviraCommand)MemberwiseClone();
        }
    }
}
