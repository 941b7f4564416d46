/*
 * Server addresses and release version. LoadConfig overlays the fields named by the keys of a JSON
 * object.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace Zero.Plugins.UpdateSys
{
	public class UrlList
	{
		public string gameReleaseVersion;
		public string configFileUrl;
		public string updateUrl;

		//config.txt 中的键为 UrlList 的字段名
		public void LoadConfig(string config)
		{
			if (string.IsNullOrEmpty(config))
			{
				return;
			}
			foreach (KeyValuePair<string, string> pair in JsonReader.Deserialize<Dictionary<string, string>>(config))
			{
				// A key that matches no public field makes GetField return null, so SetValue
				// throws NullReferenceException.
				GetType().GetField(pair.Key).SetValue(this, pair.Value);
			}
		}
	}
}
