/*
 * Serializable credential record with a social-binding flag; equality checks Owner, Login and
 * Password and leaves SocialLoginBound out.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account
{
    [Serializable]
    public class LoginData
    {
        public string Owner;
        public string Login;
        public string Password;
        public bool SocialLoginBound;

        public LoginData()
        {

        }

        public bool Equals(LoginData lData)
        {
            return lData.Owner == Owner &&
                   lData.Login == Login &&
                   lData.Password == Password;
        }
    }
}
