using System;
using UnityEngine;

public class UnixTimeStamp : MonoBehaviour {

	/// <summary>
	/// convert unix time to string
	/// <returns>
	/// Date and Time
	/// </returns>
	/// </summary>
	public static string UnixTimeStampToDateTime(int unixTimeStamp)
	{
		// Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		// The result is in the device's local time zone, with the date and time on separate lines.
		dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
		return string.Format("{0:yyyy/MM/dd\nHH:mm:ss}",dtDateTime);
	}

	public static string UnixTimeStampToTime(int unixTimeStamp)
	{
		// Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		// Unlike the method above, this is not converted to local time, so it shows UTC: 3661
		// gives "01:01:01".
		dtDateTime = dtDateTime.AddSeconds( unixTimeStamp );
		return string.Format("{0:HH:mm:ss}",dtDateTime);
	}
	
	 public static string SecondToStringDateNormal(int sec)
	 {
		 TimeSpan time = TimeSpan.FromSeconds(sec);
		 
		 if (sec > 60)
		 {
		 
			 if (sec > 3600)
			 {
				 if (sec >= 86400)
				 {
					 // From one day on, the days come first: 86400 gives "01:00:00:00", 90061 "01:01:01:01".
					 return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", time.Days, time.Hours,
						 time.Minutes, time.Seconds);
				 }

				 else
				 {
					 return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours,
						 time.Minutes, time.Seconds);
				 }

			 }
      
			 else
			 {
				 return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes,  time.Seconds);
			 }
          
		 }
		 else
		 {
			 // Every branch below a day gives HH:mm:ss, so 59 gives "00:00:59". Days are dropped
			 // only when there are none to show.
			 return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours,
				 time.Minutes, time.Seconds);
		 }
	 }
	 
	 public static string SecondToStringDate(int sec)
     {
		 TimeSpan time = TimeSpan.FromSeconds(sec);
		 
		 if (sec > 60)
		 {
		 
			 if (sec > 3600)
			 {
				 if (sec >= 86400)
				 {
					 return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", time.Days, time.Hours,
						 time.Minutes, time.Seconds);
				 }

				 else
				 {
					 return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours,
						 time.Minutes, time.Seconds);
				 }

			 }
      
			 else
			 {
				 return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes,  time.Seconds);
			 }
          
		 }
		 else
		 {
			 return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours,
				 time.Minutes, time.Seconds);
		 }
     }
	 
	 public static string MatchTimeFormat(int sec)
	 {
		 var  minutes = sec / (float) 60;
		 // The seconds are what is left over the whole minutes: 125 gives 2.0833 minutes and 5
		 // seconds, so the result is "02:05".
		 var  seconds = sec % 60;
		
		 // The minutes are not capped at 59, so 3600 gives "60:00".
		 return string.Format("{0:D2}:{1:D2}", (int)minutes, seconds);
	 }
}
