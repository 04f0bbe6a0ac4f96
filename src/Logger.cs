/*
 * Offers static Log, LogWarning and LogError calls, and each one discards its message.
 */
using UnityEngine;

public class Logger
{
	private static bool enabledLog = true;
	private static bool enabledError = true;
	private static bool enabledWarning = true;

	public static void Log(object msg)
	{
		
	}

	public static void LogWarning(object msg)
	{
		
	}

	public static void LogError(object msg)
	{
	
	}
}
