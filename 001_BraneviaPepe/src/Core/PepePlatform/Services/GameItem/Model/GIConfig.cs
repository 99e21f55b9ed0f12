/*
 * Abstract serializable base that forwards its id and name to GIModel unchanged.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public abstract class GIConfig : GIModel
    {
        protected GIConfig(string id, string name) : base(id, name)
        {
            
        }
    }
}
