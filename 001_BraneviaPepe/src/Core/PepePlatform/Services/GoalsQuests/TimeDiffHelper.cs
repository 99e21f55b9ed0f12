using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
	/// <summary>
	/// Seconds gone by since a moment, with the moment of the measure handed back so the caller
	/// can stamp it.
	/// </summary>
	public static class TimeDiffHelper
	{
		public static double GetElapsedTimeInSeconds(DateTime since, out DateTime now)
		{
			now = DateTime.UtcNow;
			return (now - since).TotalSeconds;
		}
	}
}
