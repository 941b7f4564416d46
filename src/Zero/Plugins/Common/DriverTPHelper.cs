/*
 * Builds paths inside the current theme-park folder and holds its translated strings.
 * InitI18NContent is a coroutine that replaces the table from I18N_<map>.txt. Until it has run,
 * I18NGetContent returns each key unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Common
{
	public static class DriverTPHelper
	{
		public static string themeParkName;
		public static string themeParkMapContent;

		private static Dictionary<string, string> _i18nContent = new Dictionary<string, string>();

		public static string GetTPPath(string path)
		{
			return themeParkName + "/" + path;
		}

		public static IEnumerator InitI18NContent()
		{
			return SimpleLoader.Load(GetTPPath("I18N_" + themeParkMapContent + ".txt"), obj =>
			{
				byte[] content = SimpleLoader.GetBytes(obj);
				// GetBytes gives null when the loader returned a Resources asset or the read
				// failed, and the previous table is then kept.
				if (content != null)
				{
					_i18nContent = JsonReader.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(content));
				}
			}, null, true);
		}

		public static string I18NGetContent(string key)
		{
			string content;
			return _i18nContent.TryGetValue(key, out content) ? content : key;
		}

		public static void ClearI18NContent()
		{
			_i18nContent.Clear();
		}
	}
}
