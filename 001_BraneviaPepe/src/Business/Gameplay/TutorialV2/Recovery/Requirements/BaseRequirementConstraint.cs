/*
 * Base for step requirements whose settings arrive as JSON text. A subclass's SetData uses
 * Deserialize to parse the text into a new instance of its own type, then copies that instance's
 * fields. IsSatisfied here gates every subclass check on client services being ready and on the
 * data having parsed.
 */
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using LitJson;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
    public abstract class BaseRequirementConstraint : IStepRequirementConstraint
    {
        public abstract void SetData(string data);

        /// <summary>
        /// Cleared when data is empty or does not parse, so IsSatisfied then always fails.
        /// </summary>
        private bool _validRequirement = true;
        
        public object GetData()
        {
            // Returns the constraint itself, so its public fields serve as the data.
            return this;
        }

        protected T Deserialize<T>(string data) where T : BaseRequirementConstraint
        {
            if (string.IsNullOrEmpty(data))
            {
                _validRequirement = false;
                return null;
            }

            // Parses into a separate new object rather than filling this one, so callers must copy
            // its fields.
            var constraint = JsonMapper.ToObject<T>(data);
            if (constraint == null)
            {
                _validRequirement = false;
                return null;
            }

            return constraint;
        }

        /// <summary>
        /// Always false until client services are registered and initialized.
        /// </summary>
        public virtual bool IsSatisfied()
        {
            if (ServiceFactory.Instance.HasInstance<ClientServices>() == false ||
                !ServiceFactory.Instance.Resolve<ClientServices>().Initialized)
            {
                return false;
            }

            return _validRequirement;
        }
    }
}
