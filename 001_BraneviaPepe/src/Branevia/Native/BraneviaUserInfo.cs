namespace Branevia.Native
{
    /// <summary>
    /// The platform player's identity proof, as the native sign-in returns it.
    /// </summary>
    public class BraneviaUserInfo
    {
        public string PublicKeyUrl;
        public string Signature;
        public string Salt;
        public string Timestamp;
    }
}
