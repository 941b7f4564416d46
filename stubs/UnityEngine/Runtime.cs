// Stand-in for the Unity engine, a host that can't be had here: paths, files, loading and the UI types, with no renderer.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public static class Mathf
	{
		public static int Max(int a, int b)
		{
			return Math.Max(a, b);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are writable fixed values, unlike Unity, where Screen.width and height are
		/// read-only and report the real screen.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Application
	{
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/');
		public static string persistentDataPath = dataPath + "/PersistentData";
		public static string streamingAssetsPath = dataPath + "/StreamingAssets";
		public static int targetFrameRate;
		internal static bool isQuitting;

		/// <summary>
		/// Only sets the flag that Player.Run checks, unlike a Unity player, which exits.
		/// </summary>
		public static void Quit()
		{
			isQuitting = true;
		}
	}

	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class Resources
	{
		// dataPath/Resources/path.prefab 中每行是一个组件类型名
		public static Object Load(string path)
		{
			string prefabPath = Application.dataPath + "/Resources/" + path + ".prefab";
			if (!File.Exists(prefabPath))
			{
				return null;
			}
			GameObject prefab = new GameObject(Path.GetFileName(path));
			GameObject.all.Remove(prefab);
			foreach (string typeName in File.ReadAllLines(prefabPath))
			{
				prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).First(type => type != null));
			}
			return prefab;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WWW : CustomYieldInstruction
	{
		private static readonly HttpClient _client = new HttpClient();
		public string url;
		public byte[] bytes;
		public string error;
		public volatile bool isDone;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					Uri uri = new Uri(url);
					bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : await _client.GetByteArrayAsync(uri);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				isDone = true;
			});
		}

		/// <summary>
		/// Only ever 0 or 1 here; Unity's WWW also reports values in between.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}
	}

	public class AsyncOperation
	{
		public bool isDone
		{
			get { return true; }
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public class Texture2D : Object
	{
		private byte[] _data;

		public Texture2D(int width, int height)
		{
		}

		/// <summary>
		/// Stores the bytes and returns true without decoding, unlike Unity, which decodes PNG or
		/// JPG and returns false on bad data.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			_data = data;
			return true;
		}
	}

	namespace SceneManagement
	{
		public static class SceneManager
		{
			public static AsyncOperation LoadSceneAsync(string sceneName)
			{
				return new AsyncOperation();
			}
		}
	}

	namespace UI
	{
		public class CanvasScaler : Component
		{
			public float matchWidthOrHeight;
		}

		public class Slider : Component
		{
			public float value;
		}

		public class RawImage : Component
		{
			public Texture2D texture;
		}
	}
}
