/*
 * Declares the gacha-opening operation and a replaceable Action through which callers receive each
 * drop result.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Services.Gacha
{
    public abstract class IGacha : IClientSubService
    {
        public abstract bool OpenGacha(string gachaId, string recipeId);

        public Action<GachaDropMessage> GachaDropListeners { get; set; }

        protected IGacha(ClientServices pParent) : base(pParent)
        {
        }
    }
}
