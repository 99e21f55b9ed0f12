/*
 * Holds one account's credentials and bound social identity, and converts to and from the
 * storage-side LoginData. A round trip through storage loses SocialData, because only a bound flag
 * goes out and nothing social comes back.
 */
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
        /// Social accounts match by SocialId alone, so two values with different access tokens but
        /// the same id are equal.
        /// </summary>
        public bool Equals(LoginData lData)
        {
            return lData.Owner == Owner &&
                   lData.Login == Login &&
                   lData.Password == Password &&
                   lData.SocialData.SocialId == SocialData.SocialId;
        }

        // The account storage (IAccountDataProvider) holds Services.Account.LoginData, which keeps only whether a social account is bound.
        public static implicit operator PepePlatform.Services.Account.LoginData(LoginData l)
        {
            return new PepePlatform.Services.Account.LoginData { Owner = l.Owner, Login = l.Login, Password = l.Password, SocialLoginBound = !string.IsNullOrEmpty(l.SocialData.SocialId) };
        }

        public static implicit operator LoginData(PepePlatform.Services.Account.LoginData l)
        {
            // SocialLoginBound is not read back, so the result always has a default SocialData
            // with no SocialId.
            return new LoginData { Owner = l.Owner, Login = l.Login, Password = l.Password };
        }
    }
}
