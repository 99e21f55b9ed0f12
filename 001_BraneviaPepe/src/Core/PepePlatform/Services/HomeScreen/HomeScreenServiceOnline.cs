/*
 * Online home screen service that is ready as soon as it is initialized and fetches character
 * slots on request. Responses are wrapped in CharactersSlotsData; failures are mapped to a
 * critical service error.
 */
using System;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.HomeScreen.Slot;
using Pepe.Client.Services.Transport.HomeScreen.Slot;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Services.HomeScreen
{
    public class HomeScreenServiceOnline : BaseHomeScreenService
    {
        public HomeScreenServiceOnline(ClientServices pParent) : base(pParent)
        {
        }
        
        public override void Initialize()
        {
            // Ready is set at once, with no server call made during initialization.
            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {
        }

        public override void GetCharacterSlots(Action<CharactersSlotsData> successCallback)
        {
            // On success the raw response is wrapped before the callback. On error only OnError
            // runs, so successCallback is never called.
            var request = new GetSlots(response => { successCallback(new CharactersSlotsData(response)); },
                OnError);

            PepePlatformFacade.Instance().MakeRequest<THomeScreenSlotResponse, ErrorResponse>(request, false);
        }

        private void OnError(ErrorResponse response)
        {
            // Maps the failure into the HomeScreenCharactersSlots error group and reports it as
            // critical.
            var error = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.HomeScreenCharactersSlots,
                response);

            NotifyCriticalError(error);
        }
    }
}
