/*
 * Filters log calls through a bit mask of LogLevel flags, then formats the message and passes it
 * to the matching Unity Debug method.
 */
using System;
using UnityEngine;

namespace Zero.Plugins.Base
{
	public static class BaseLogger
	{
		/// <summary>
		/// 63 sets all six LogLevel bits (1+2+4+8+16+32), so every level is written until a caller
		/// clears bits.
		/// </summary>
		public static LogLevel currentLogLevels = (LogLevel)63;

		public static void Info(string format, params object[] args)
		{
			Write(LogLevel.INFO, Debug.Log, format, args);
		}

		public static void Warning(string format, params object[] args)
		{
			Write(LogLevel.WARNING, Debug.LogWarning, format, args);
		}

		public static void Error(string format, params object[] args)
		{
			Write(LogLevel.ERROR, Debug.LogError, format, args);
		}

		private static void Write(LogLevel level, Action<object> log, string format, object[] args)
		{
			if ((currentLogLevels & level) != 0)
			{
				log(string.Format(format, args));
			}
		}
	}
}
