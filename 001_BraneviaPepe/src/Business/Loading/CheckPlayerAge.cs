/*
 * A loading step that asks the age-selection facade to check the player's age. Only if the age is
 * still unverified afterwards does it yield a WaitForMessage instruction for
 * AgeSelectionHiddenMessage before finishing.
 */
using System.Collections;
using Branevia.Pepe.Business.UI.COPPA;
using Branevia.Pepe.Common.Util.Coroutine.Instructions;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Loading
{
	public class CheckPlayerAge : BaseLoadingStep
	{
		private IAgeSelectionFacade _ageSelectionFacade;
		
		public CheckPlayerAge(IMessageRouter messageRouter, IAgeSelectionFacade ageSelectionFacade ) : base(messageRouter)
		{
			_ageSelectionFacade = ageSelectionFacade;
		}
		
		protected override IEnumerator StartStep()
		{
			_ageSelectionFacade.CheckPlayerAge();
			
			if (!_ageSelectionFacade.AgeVerified)
				yield return new WaitForMessage<AgeSelectionHiddenMessage>();
		}
	}
}
