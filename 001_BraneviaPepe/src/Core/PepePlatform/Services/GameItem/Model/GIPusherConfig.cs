/*
 * Config item holding an app key taken from the transport record and an auth address built by
 * appending a fixed auth path to the API endpoint of the service configuration singleton, read
 * once in the constructor. It reports type Unknown, and Copy takes both values from another
 * instance of the same class.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Config.Chat;
using Branevia.Pepe.Business.Manager.Data;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIPusherConfig : GIConfig
    {
        public GIPusherConfig(TPusherConfig pusherConfig) : base(pusherConfig.Id, pusherConfig.Name)
        {
            AppKey  = pusherConfig.AppKey;
            AuthUri = PepeServiceConfiguration.Instance.APIEndpoint + "/pusher/auth";
        }

        public override GameItemType Type
        {
            get { return GameItemType.Unknown; }
        }

        public string AppKey { get; private set; }

        public string AuthUri { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GIPusherConfig item = newItem as GIPusherConfig;
            if (item == null)
            {
                return;
            }
            AppKey = item.AppKey;
            AuthUri = item.AuthUri;
        }
    }
}
