/*
 * Passes when the delivery system's crate availability equals HasCrate, so a HasCrate of false
 * requires that no crate is available. SetData loads HasCrate and leaves it unchanged when
 * deserialization yields null.
 */
using System;
using Frictionless;
using JetBrains.Annotations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
	[Serializable]
	public class CrateDeliveryConstraint : BaseRequirementConstraint
	{
		public bool HasCrate;
		
		public override void SetData(string data)
		{
			CrateDeliveryConstraint requirement = Deserialize<CrateDeliveryConstraint>(data);

			if(requirement == null)
			{
				return;
			}

			HasCrate = requirement.HasCrate;
		}

		public override bool IsSatisfied()
		{
			if (!base.IsSatisfied())
			{
				return false;
			}
			var crateService = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
			return crateService.HasCrateAvailable == HasCrate;
		}
	}
}
