/*
 * Implements ISocialProfile with fixed empty answers: no account name or keys, a zero timestamp,
 * never authenticated, no-op Init, Authenticate and achievement calls, and no credentials to give.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Services;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Social
{    
	public class SocialProfileEditor : ISocialProfile
    {
       #region Public methods

        /// <summary>
        /// Initialized rather than None, so StateCheckSocial stops waiting at once and
        /// fails.
        /// </summary>
        public ESocialConnectionState ConnectionState { get { return ESocialConnectionState.Initialized; } }

        public string AccountName { get { return string.Empty; } }

        public string UserId { get { return string.Empty; } }

        public string PublicKeyUrl { get { return string.Empty; } }

        public string Signature { get { return string.Empty; } }

        public string Salt { get { return string.Empty; } }

        public long TimeStamp { get { return 0; } }

        public bool IsAuthenticated { get { return false; } }

        public bool AchievementsEnabled { get { return false; } }

        public void Init()
        {
        }

        public void Authenticate()
        {
        }

        /// <summary>
        /// Calls back synchronously with null, so a caller waiting for a token has its answer
        /// before this method returns.
        /// </summary>
        public void GenerateNewAccessToken(Action<string> callback)
        {
            callback(null);
        }

        public void ReportAchievement(string achievementId)
        {
        }

        public void ShowAchievementUI()
        {
        }

        /// <summary>
        /// Returns null rather than an empty dictionary. The result must be checked before it
        /// reaches AccountService's SocialLogin, Bind or Unbind, whose GetThriftCredentials throws
        /// on null.
        /// </summary>
        public Dictionary<ESocialCredentialParmType, string> GetSocialCredentials()
        {
            return null;
        }

        #endregion
    }
}
