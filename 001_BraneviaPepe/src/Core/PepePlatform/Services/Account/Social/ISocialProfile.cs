/*
 * Social platform profile with a connection state, account name and user id, and Init and
 * Authenticate methods. It also has a callback that receives a new access token string,
 * achievement reporting and UI, and credentials returned as a dictionary keyed by
 * ESocialCredentialParmType.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Social
{
    public interface ISocialProfile
    {
        ESocialConnectionState ConnectionState { get; }

        string AccountName { get; }

        string UserId { get; }

        bool IsAuthenticated { get; }

        bool AchievementsEnabled { get; }

        void Init();

        void Authenticate();

        void GenerateNewAccessToken(Action<string> callback);

        void ReportAchievement(string achievementId);

        void ShowAchievementUI();

        Dictionary<ESocialCredentialParmType, string> GetSocialCredentials();
    }
}
