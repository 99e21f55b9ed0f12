/*
 * Base for queued UI commands. Each carries an integer priority taken from EQueuePriority, an
 * optional rule that keeps it invalid while the tutorial is running, and a list of execution
 * constraints. Subclasses implement Execute and may narrow IsValid and CanExecute.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public abstract class BaseQueueCommand
    {
        private readonly List<IExecutionConstraint> _constraints;
        private readonly bool _invalidDuringTutorial;
        
        private TutorialFacade _tutorialFacade;

        protected BaseQueueCommand(EQueuePriority priority, bool invalidDuringTutorial = false)
        {
            _invalidDuringTutorial = invalidDuringTutorial;
            Priority = (int) priority;
            _constraints = new List<IExecutionConstraint>();
        }

        public int Priority { get; protected set; }

        public virtual bool IsValid()
        {
            // The tutorial check applies only when requested and when the tutorial is not globally
            // disabled; the facade is resolved once, on first use.
            if (_invalidDuringTutorial && !TutorialFacade.DisableTutorial)
            {
                if (_tutorialFacade == null)
                {
                    _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
                }

                return _tutorialFacade.OnRailsTutorialCompleted && !_tutorialFacade.HasActiveStep && !TutorialManagerV2.Instance.StepActive;
            }

            return true;
        }

        public virtual bool CanExecute()
        {
            // Every constraint must pass; with none added, the command can always execute.
            for (var i = 0; i < _constraints.Count; i++)
            {
                if (!_constraints[i].Check())
                {
                    return false;
                }
            }

            return true;
        }

        public void AddConstraint(IExecutionConstraint constraint)
        {
            _constraints.Add(constraint);
        }

        public abstract void Execute();
    }
}
