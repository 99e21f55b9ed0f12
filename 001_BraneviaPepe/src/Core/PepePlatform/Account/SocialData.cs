using System;

namespace Branevia.Pepe.Core.PepePlatform.Account
{
    /// <summary>
    /// Struct used to encapsulate information about a social account
    /// </summary>
    [Serializable]
    public struct SocialData
    {
        public string SocialId;
        public string AccessToken;

        /// <summary>
        /// Two values count as equal when their SocialId matches; AccessToken is ignored, so a
        /// refreshed token still matches.
        /// </summary>
        public bool Equals(SocialData other)
        {
            return (SocialId == other.SocialId);
        }
    }
}
