using System;

namespace Branevia.Pepe.Core.PepePlatform.Account
{
    [Serializable]
    public struct LoginData
    {
        public string Owner;
        public string Login;
        public string Password;
        public SocialData SocialData;

        /// <summary>
        /// Social data is compared by SocialId alone. The access token is ignored.
        /// </summary>
        public bool Equals(LoginData lData)
        {
            return lData.Owner == Owner &&
                   lData.Login == Login &&
                   lData.Password == Password &&
                   lData.SocialData.SocialId == SocialData.SocialId;
        }
    }
}
