/*
 * Answers server time from the device clock alone, and both lifecycle hooks do nothing.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.GlobalTime
{
    public class GlobalTimeLocal : IGlobalTime
    {
        private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public GlobalTimeLocal(ClientServices pParent)
            : base(pParent)
        {

        }

        public override void Initialize()
        {
        
        }

        public override void AfterInitialize()
        {
        }

        public override long ServerTime()
        {
            // Ticks are 100 ns, so dividing by 10000 gives Unix milliseconds. Unlike GoalsLocal,
            // no offset is added.
            return (DateTime.Now.ToUniversalTime().Ticks - _unixEpoch.Ticks) / 10000;
        }
    }
}
