/*
 * Static ad-message logging entry points at three levels; each one ignores null or empty messages.
 */
using UnityEngine;

namespace Cymetec.Util
{
	public static class AdsLogger
	{
		public static void Log(string msg)
		{
			if (!string.IsNullOrEmpty(msg))
			{
			}
		}
		
		public static void LogWarning(string msg)
		{
			if (!string.IsNullOrEmpty(msg))
			{
			}
		}
		
		public static void LogError(string msg)
		{
			if (!string.IsNullOrEmpty(msg))
			{
			}
		}
	}
}
