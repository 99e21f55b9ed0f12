/*
 * Gives the whole number of seconds between a DateTime and the Unix epoch, with fractions cut
 * toward zero; earlier times give negative values.
 */
using System;

public class DateTimeUtils 
{
	static public DateTime UnixEpoch
	{
		get
		{
			return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		}
	}
	
	static public long TotalSecondsSinceUnixEpoch(DateTime dateTime)
	{
		TimeSpan timespan = dateTime - UnixEpoch;
		Int64 totalTimeStamp = (Int64)timespan.TotalSeconds;
		
		return totalTimeStamp;
	}
}
