// Stand-in for the APM reporting service: a report is written to the log.
using UnityEngine;

namespace Zero.Plugins.Common
{
	public static class ApmSystem
	{
		public static void Send(int code, string msg)
		{
			Debug.Log(string.Format("ApmSystem {0}: {1}", code, msg));
		}
	}
}
