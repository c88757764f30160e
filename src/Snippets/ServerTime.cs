using System;
using System.Globalization;

namespace Snippets {
/// <summary>
/// Server time is estimated as the last server timestamp plus the local time elapsed since it was
/// stored. All state is static and shared.
/// </summary>
public	class ServerTime	{
static DateTime serverStartTime; // Server startup time, recieved at serverTime message
static DateTime phoneRelativeStartTime; // Phone relative startup time, setted by setTime()
		
	private static bool initialized = false;
	
public	static bool isServerTimeSet()
	{
		return initialized;
	}
	
	/// @brief Sets local server time and save relative system time
public	static void setServerTime(string serverTime){	
		// An unparsable string leaves the earlier state unchanged.
		try 
		{
			serverStartTime = DateTime.ParseExact(serverTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
		catch 
		{
			return;
		}
						
		// Taken after parsing, so a failed parse does not move the reference point.
		phoneRelativeStartTime = DateTime.Now;
		

		initialized = true;
	}
	
	/// @brief Updates time if it needs soo in order to have better accuracy.
	/// @param serverTime Date time string read from server
public	static void updateTimeIfNeeded(string serverTime){	
		if(!initialized) {
			setServerTime(serverTime);
			return;
		}
		
		DateTime newTime;
		try 
		{
			newTime = DateTime.ParseExact(serverTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

		}
		catch
		{return;}
		
		DateTime currentServerTime = ServerTime.getServerTime();
		// Only a timestamp ahead of the current estimate is applied, so updates never move the
		// clock backward.
		if(newTime > currentServerTime) {
			serverStartTime = newTime;
			phoneRelativeStartTime = DateTime.Now;
		}
		
	}
	
	/// @brief Returns timestamp (DateTime) from server	
public	static DateTime getServerTime() {	
		if(!initialized)
			return DateTime.Now;
		
		// Based on the device clock, so changing that clock shifts the result.
		TimeSpan diff = DateTime.Now.Subtract(phoneRelativeStartTime);
		return serverStartTime.Add(diff);
	}
	
	/// @brief Returns server timestamp formatted as SQL string (yyyy/mm/dd hh:mm:ss)
public	static string getServerTimeAsSQLString() {	
		
		TimeSpan diff = DateTime.Now.Subtract(phoneRelativeStartTime);
		DateTime ret = serverStartTime.Add(diff);
	
		// Before any server time is set, local time is used.
		if(!initialized)
			ret = DateTime.Now;
				
		// Zero-padded, slash-separated and 24-hour, unlike the dash form parsed from the server.
		return String.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}",ret.Year,ret.Month,ret.Day,ret.Hour,ret.Minute,ret.Second);
	}
}
}
