/*
 * Bit flags, one per severity, combined into BaseLogger's mask.
 */
using System;

namespace Zero.Plugins.Base
{
	[Flags]
	public enum LogLevel
	{
		DEBUG = 1,
		INFO = 2,
		WARNING = 4,
		ERROR = 8,
		CRITICAL = 16,
		EXCEPT = 32,
	}
}
