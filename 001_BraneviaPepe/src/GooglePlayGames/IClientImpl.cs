/*
 * Platform hooks: builds native platform configuration and token clients, and, given a native API
 * client pointer, fetches player stats or sets popup gravity.
 */
using System;
using UnityEngine;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(BasicApi.PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient(bool reset);

		void GetPlayerStats(IntPtr apiClientPtr, Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);

		void SetGravityForPopups(IntPtr apiClient, BasicApi.Gravity gravity);
	}
}
