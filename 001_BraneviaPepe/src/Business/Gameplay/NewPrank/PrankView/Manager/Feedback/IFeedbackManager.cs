/*
 * Turns effect outcomes into feedback. ProcessFeedbacks takes outcomes, and FlushFeedbacks flushes
 * everything, one feedback step or, via FlushFeedbacksDelayed, after a delay. It also resets, adds
 * or hides text feedback, removes persistent buff feedback, and reports busy state.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public interface IFeedbackManager : INotifyBusyState
    {
        void ResetFeedbackSystem();
        void ProcessFeedbacks(IEnumerable<BaseEffectOutcome> outcomes);
        void FlushFeedbacks();
        void FlushFeedbacks(int feedbackStep);
        void AddTextFeedback(string sceneObjectId);
        void HideAllTextFeedback();
        void RemovePersistentBuffFeedback(ISceneObject sceneObject);
        void FlushFeedbacksDelayed(float delay);
    }
}
