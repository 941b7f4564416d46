using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zero.Plugins.Utils;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//每个测试有自己的包、服务器（file:// 地址）和持久化目录，场景按 example 的方式搭建
public class DriverTests : IDisposable
{
	private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	/// <summary>
	/// Collects everything written to the console, including Debug output and prompt text, for the
	/// log assertions.
	/// </summary>
	private readonly StringWriter _log = new StringWriter();

	public DriverTests()
	{
		string assets = AppContext.BaseDirectory + "StreamingAssets";
		foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
		{
			Put("package" + file.Substring(assets.Length), File.ReadAllBytes(file));
		}
		//包中的 updateUrl 无效：文件只能从 config.txt 给出的地址下载
		Put("package/UrlList.txt", "{\"gameReleaseVersion\":\"1.0.0\",\"configFileUrl\":\"file://" + _dir + "/server/config.txt\",\"updateUrl\":\"file:///none\"}");
		Put("server/config.txt", "{\"updateUrl\":\"file://" + _dir + "/server/res\"}");
		Put("server/res/mmo/GameVersion.txt", "1.0.0");
		Put("server/res/Zero.jar", "jar");
		Put("server/res/Assembly-CSharp.dll", File.ReadAllBytes(AppContext.BaseDirectory + "Assembly-CSharp.dll"));
		WriteServerList();
		Application.streamingAssetsPath = _dir + "/package";
		Application.persistentDataPath = _dir + "/persistent";
		Screen.width = 1280;
		Screen.height = 720;
		Console.SetOut(_log);
		// With empty input, every confirm prompt reads null and takes the cancel path, so a prompt
		// ends the run instead of blocking.
		Console.SetIn(new StringReader(""));
	}

	public void Dispose()
	{
		ClearScene();
		Directory.Delete(_dir, true);
	}

	[Fact]
	public void UpdateStartDownloadsServerFilesAndStartsGame()
	{
		// Every file in the server list must be on disk with the listed MD5, and the local list
		// must hold the same rows.
		Assert.True(Start());
		string[] serverList = File.ReadAllLines(_dir + "/server/res/mmo/DriverVersion.txt");
		foreach (string line in serverList)
		{
			string[] fields = line.Split(',');
			Assert.Equal(fields[1], Md5(_dir + "/persistent/Res/" + fields[0]));
		}
		// Both sides are sorted because the local list is written in dictionary order.
		Assert.Equal(serverList.OrderBy(line => line), File.ReadAllLines(_dir + "/persistent/Res/mmo/LocalDriverVersion.txt").OrderBy(line => line));
		// A successful start leaves none of the start-up objects in the scene.
		Assert.Null(GameObject.Find("Driver"));
		Assert.Null(GameObject.Find("UDriverRoot"));
	}

	[Fact]
	public void LaterStartDownloadsChangedAndBrokenCriticalFiles()
	{
		Assert.True(Start());
		// The new content changes GameVersion.txt's MD5 in the rewritten server list.
		Put("server/res/mmo/GameVersion.txt", "1.0.1");
		WriteServerList();
		//未变化的文件若被再次下载，会因服务器上没有而失败
		File.Delete(_dir + "/server/res/Assembly-CSharp.dll");
		// Zero.jar's listed version is unchanged, yet the assertion below expects this corrupted
		// copy to be replaced.
		Put("persistent/Res/Zero.jar", "broken");
		Assert.True(Start());
		Assert.Equal("1.0.1", File.ReadAllText(_dir + "/persistent/Res/mmo/GameVersion.txt"));
		Assert.Equal("jar", File.ReadAllText(_dir + "/persistent/Res/Zero.jar"));
	}

	[Fact]
	public void ReleaseVersionChangeAndClearPersistentData()
	{
		// An older gameReleaseVersion must make start-up empty persistent Res and copy the package
		// UrlList there.
		Put("persistent/Res/UrlList.txt", "{\"gameReleaseVersion\":\"0.9.0\"}");
		Put("persistent/Res/old.txt", "old");
		Assert.True(Start());
		Assert.False(File.Exists(_dir + "/persistent/Res/old.txt"));
		Assert.Equal(File.ReadAllText(_dir + "/package/UrlList.txt"), File.ReadAllText(_dir + "/persistent/Res/UrlList.txt"));
		// The release version now matches, so this file must survive the next start.
		Put("persistent/Res/old.txt", "old");
		Assert.True(Start());
		Assert.True(File.Exists(_dir + "/persistent/Res/old.txt"));
		// isClearPersistentData must leave no persistent folder at all.
		Assert.True(Start("isClearPersistentData=true", "isCheckUpdate=false"));
		Assert.False(Directory.Exists(_dir + "/persistent"));
	}

	[Fact]
	public void DownloadFailuresRetryThenPrompt()
	{
		// With config.txt gone, retries report 524, then the final failure reports 525 and
		// prompts. The empty console answers cancel, so the game never starts.
		File.Move(_dir + "/server/config.txt", _dir + "/config.txt");
		Assert.False(Start());
		string log = _log.ToString();
		Assert.Contains("config.txt下载失败", log);
		Assert.Contains("ApmSystem 524", log);
		Assert.Contains("ApmSystem 525", log);
		// Two spaces and [1] follow the code because showConfirm writes the content and then the
		// okText option.
		Assert.Contains("(525)  [1]", log);

		File.Move(_dir + "/config.txt", _dir + "/server/config.txt");
		File.Move(_dir + "/server/res/Zero.jar", _dir + "/Zero.jar");
		// Answer restores Zero.jar just before replying 1, so the prompted retry succeeds after
		// code 539 has been shown.
		Console.SetIn(new Answer(() => File.Move(_dir + "/Zero.jar", _dir + "/server/res/Zero.jar")));
		Assert.True(Start());
		log = _log.ToString();
		Assert.Contains("文件路径: Zero.jar", log);
		Assert.Contains("(539)  [1]", log);

		Console.SetIn(new StringReader(""));
		File.Delete(_dir + "/persistent/Res/mmo/DriverVersion.txt");
		// A directory in place of the version-list file makes its write fail, which gives code
		// 526.
		Directory.CreateDirectory(_dir + "/persistent/Res/mmo/DriverVersion.txt");
		Assert.False(Start());
		log = _log.ToString();
		Assert.Contains("ApmSystem 526", log);
		Assert.Contains("(526)  [1]", log);
	}

	[Fact]
	public void GameDllDecryptedOrPrompted()
	{
		byte[] dll = File.ReadAllBytes(AppContext.BaseDirectory + "Assembly-CSharp.dll");
		using (DES des = DES.Create())
		{
			// Uses the same key-as-IV DES setup that DESCrypto.Decrypt reverses, with two ASCII
			// bytes placed before the ciphertext.
			des.Key = des.IV = Encoding.ASCII.GetBytes(DESCrypto.GetResNumber());
			Put("server/res/Assembly-CSharp.dll", Encoding.ASCII.GetBytes("XX").Concat(des.CreateEncryptor().TransformFinalBlock(dll, 0, dll.Length)).ToArray());
		}
		WriteServerList();
		Assert.True(Start());

		File.Delete(_dir + "/package/Assembly-CSharp.dll");
		// With no package DLL and updates off, start-up must report and prompt code 530.
		Assert.False(Start("isCheckUpdate=false"));
		Assert.Contains("ApmSystem 530", _log.ToString());
		Assert.Contains("(530)  [1]", _log.ToString());
	}

	[Fact]
	public void OfflineStartLoadsPackageDll()
	{
		// An offline start must remove this stale copy, leaving persistent Res empty.
		Put("persistent/Res/Assembly-CSharp.dll", "stale");
		Assert.True(Start("isCheckUpdate=false"));
		Assert.Empty(Directory.GetFileSystemEntries(_dir + "/persistent/Res"));
		File.Delete(_dir + "/package/Assembly-CSharp.dll");
		// isLoadDll=false must start the game with no DLL file present.
		Assert.True(Start("isCheckUpdate=false", "isLoadDll=false"));
	}

	[Fact]
	public void LoadViewShowsUnderRootWithBG()
	{
		Driver driver = Program.BuildScene(new[] { "isCheckUpdate=false" });
		// One frame is enough for the load view to sit under the root with BG as its first child.
		RunFrames(1);
		Transform view = driver.uDriverRoot.transform.Find("DriverLoadView(Clone)");
		Assert.Equal("BG", view.GetChild(0).gameObject.name);
		Assert.NotNull(view.GetChild(0).GetComponent<RawImage>().texture);
		Slider slider = view.GetComponent<Slider>();
		Run();
		// By the end of the offline run, the last progress set is 92 percent.
		Assert.Equal(0.92f, slider.value);
	}

	[Fact]
	public void CanvasScaleFollowsScreenSize()
	{
		Driver driver = Program.BuildScene(new[] { "isCheckUpdate=false" });
		CanvasScaler scaler = driver.uDriverRoot.GetComponent<CanvasScaler>();
		RectTransform preBG = (RectTransform)driver.uDriverRoot.transform.Find("PreBG");
		RunFrames(1);
		// At the 1280x720 design size, the scaler matches height (1). At 600x800 the screen is
		// narrower, so it matches width (0).
		Assert.Equal(1f, scaler.matchWidthOrHeight);
		Assert.Equal(new Vector2(1282, 1282), preBG.sizeDelta);
		Screen.width = 600;
		Screen.height = 800;
		RunFrames(1);
		Assert.Equal(0f, scaler.matchWidthOrHeight);
		Assert.Equal(new Vector2(1708, 1708), preBG.sizeDelta);
	}

	//启动一次，返回游戏是否已启动（主相机上有 MMO.UMain）
	private bool Start(params string[] args)
	{
		// Clearing first removes the camera and objects left by an earlier Start, so Camera.main
		// finds the new camera.
		ClearScene();
		Program.BuildScene(args);
		Run();
		// GetComponent returns the first behaviour on the camera, or null if it has none.
		MonoBehaviour game = Camera.main.GetComponent<MonoBehaviour>();
		return game != null && game.GetType().FullName == "MMO.UMain";
	}

	private static void Run(Func<bool> until = null)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// The 30-second limit stops a start that hangs. Otherwise the run ends on Application.Quit
		// or when until() is true.
		Player.Run(() => watch.Elapsed.TotalSeconds > 30 || (until != null && until()));
	}

	private static void RunFrames(int count)
	{
		int frames = 0;
		// The check runs before each frame, so count=1 runs exactly one frame: 0==1 is false, one
		// frame runs, then 1==1 is true.
		Run(() => frames++ == count);
	}

	private static void ClearScene()
	{
		foreach (string name in new[] { "Main Camera", "UDriverRoot", "Driver" })
		{
			// Find is repeated because several objects may share a name.
			for (GameObject go = GameObject.Find(name); go != null; go = GameObject.Find(name))
			{
				UnityEngine.Object.Destroy(go);
			}
		}
	}

	private void WriteServerList()
	{
		string res = _dir + "/server/res/";
		// Each row is relative path, MD5 and byte size, the format DriverVersionMgr reads. The
		// list leaves itself out.
		Put("server/res/mmo/DriverVersion.txt", string.Join("\n", Directory.GetFiles(res, "*", SearchOption.AllDirectories)
			.Select(file => file.Substring(res.Length))
			.Where(file => file != "mmo/DriverVersion.txt")
			.Select(file => file + "," + Md5(res + file) + "," + new FileInfo(res + file).Length)));
	}

	private static string Md5(string path)
	{
		// Lowercase hex matches DriverVersionEntry.GenVersion.
		return Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(path)));
	}

	private void Put(string path, object content)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(_dir + "/" + path));
		// A byte array is written as it is. Anything else must be a string and is written as
		// UTF-8.
		File.WriteAllBytes(_dir + "/" + path, content as byte[] ?? Encoding.UTF8.GetBytes((string)content));
	}

	//提示框的回答：先执行 beforeAnswer，再回答 "1"（重试）
	private class Answer : TextReader
	{
		private readonly Action _beforeAnswer;

		public Answer(Action beforeAnswer)
		{
			_beforeAnswer = beforeAnswer;
		}

		public override string ReadLine()
		{
			_beforeAnswer();
			return "1";
		}
	}
}
