/*
 * Abstract home screen service whose one operation fetches the character slot layout and hands it
 * to a callback.
 */
using System;
using Pepe.Client.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.HomeScreen
{

    public abstract class BaseHomeScreenService : IClientSubService
    {
        public abstract void GetCharacterSlots(Action<CharactersSlotsData> successCallback);
        
        protected BaseHomeScreenService(ClientServices pParent) : base(pParent)
        {
        }
    }
}
