/*
 * Shared cooldown for button input. CheckSpamming returns true and restarts the 0.8 second window
 * only when that much game time has passed since the last accepted click.
 */
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Common.MVVM
{

	public static class ButtonSpammingBlocker
	{
		private static readonly float CooldownTime = 0.8f;
		private static float _lastClickTime;

		public static bool CheckSpamming()
		{
			var isValid = true;
			var elapsedTime = Time.time - _lastClickTime;

			if (elapsedTime < CooldownTime)
			{
				DebugLog.Warning("Prevented button spamming: " + elapsedTime);
				isValid = false;
			}
			else
			{
				_lastClickTime = Time.time;
			}

			return isValid;
		}
	}
}
