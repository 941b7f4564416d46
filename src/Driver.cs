/*
 * Boots the game before its main code runs: shows a loading view, reads the packaged URL list and,
 * with update checking on, fetches a remote config and version list, resets persistent data when
 * the release version changes, downloads changed resources and re-verifies three key files. Each
 * download uses a self-referencing delegate that retries itself on failure while the caller polls
 * a flag every frame. After a native checkAppReady call, callback_checkAppReady loads the game
 * assembly, switches scene, attaches the start component to the main camera and destroys this
 * driver.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using System;

using Zero.Plugins.Base;
using Zero.Plugins.Utils;
using Zero.Plugins.UpdateSys;
using Zero.Plugins.Common;
using Zero.Plugins.UI;
using Zero.Plugins.Components;

public partial class Driver : MonoBehaviour
{
	#region inspector 变量
	/// <summary>
	/// When false, HandleDrive_Step2 resolves the already loaded Assembly-CSharp by name instead of
	/// reading a DLL file.
	/// </summary>
	public bool isLoadDll = true;
	/// <summary>
	/// Wipes FileUtils.root and the Unity cache in Awake, before any loading starts.
	/// </summary>
	public bool isClearPersistentData = false;
	public GameObject uDriverRoot;
	public string themeParkName = "mmo";
	public string themeParkMapContent = "cn";
	#endregion

	#region 模块变量

	//需要启动的游戏组件名称
    private string STARTGAME_NAME = "MMO.UMain";

	//是否从webservice端更新
	public  bool isCheckUpdate = true;

	//加载准备环境的相关ui
	private RectTransform _uDriverRootTrans = null;
	/// <summary>
	/// Its matchWidthOrHeight is switched between 0 and 1 by UpdateCanvasScale on every resize
	/// callback.
	/// </summary>
	private CanvasScaler _uDriverRootCanvasScaler = null;
	private RectTransform _preBGTrans = null;

	/// <summary>
	/// These three values index _downloadTypeDataAry: 0 for the remote config, 1 for the version
	/// file, 2 for individual resources.
	/// </summary>
	private int DOWNLOADTYPE_CONFIG = 0;
	private int DOWNLOADTYPE_DRIVERVERSION = 1;
	private int DOWNLOADTYPE_DRIVERRES = 2;
	private System.Reflection.Assembly _assemblyCSharp;

	private static LogRespondData.SimLogRespond _simLogRespond;

	/// <summary>
	/// Passed to DriverDownloadStatusUtil.SetDownloadConfigData before each download so that
	/// failure prompts use matching texts; each format string takes the URL or path and, for the
	/// first two, an error message.
	/// </summary>
	private readonly DriverDownloadStatusUtil.DownLoadTypeData[] _downloadTypeDataAry =
	{
		//config.txt、DriverVersion.txt文件下载失败后的提示信息
		new DriverDownloadStatusUtil.DownLoadTypeData(1, 524, 525, "DownloadFailedInfo", "config.txt下载失败，真实请求url：{0}，错误信息：{1}"),
		new DriverDownloadStatusUtil.DownLoadTypeData(1, 536, 537, "BasicConfigDownloadFailedInfo", "下载DriverVersion失败，真实请求url：{0}，错误信息：{1}"),
		new DriverDownloadStatusUtil.DownLoadTypeData(1, 538, 539, "UpdateFailedInfo1", "下载DriverVersion中定义的资源失败，文件路径: {0}"),
	};
	#endregion

	void Awake()
	{
		// Copied before any path is built, because DriverTPHelper.GetTPPath and the i18n loading
		// in HandleDrive depend on these values.
		DriverTPHelper.themeParkName = themeParkName;
		DriverTPHelper.themeParkMapContent = themeParkMapContent;

		if(isClearPersistentData)
		{
			FileUtils.DeleteDir(FileUtils.root, true);
			Caching.CleanCache();
		}
		
		// A flag combination; these four levels are the ones set for the rest of the run unless
		// other code changes them.
		BaseLogger.currentLogLevels = LogLevel.CRITICAL | LogLevel.WARNING | LogLevel.ERROR | LogLevel.EXCEPT;
		DriverConfig.isCheckUpdate = isCheckUpdate;
		// With a DLL to load but no update pass, any DLL left in the persistent path by an earlier
		// update is deleted so it is not read in LoadDll.
		if(isLoadDll && !isCheckUpdate)
		{
			//清空持久化路径中有的最新版的dll
			FileUtils.DeleteFile(FileUtils.resRoot + "/" + DriverCommPaths.DllFilePath);
		}

        Application.targetFrameRate = DriverConfig.defaultFrame;

		ScreenResizeHelper.Init();
		
        if (uDriverRoot != null)
        {
            _uDriverRootTrans = uDriverRoot.GetComponent<RectTransform>();
            _uDriverRootCanvasScaler = uDriverRoot.GetComponent<CanvasScaler>();
            if (_uDriverRootTrans != null && _uDriverRootCanvasScaler != null)
            {
                Transform preBGTrans = _uDriverRootTrans.Find("PreBG");
                if (preBGTrans != null)
                {
                    _preBGTrans = preBGTrans as RectTransform;
                }
                // Applied once now for the current screen, then again from each resize callback;
                // the callback is removed in GameStart before uDriverRoot is destroyed, since
                // UpdateCanvasScale uses its scaler.
                UpdateCanvasScale();
                ScreenResizeHelper.AddCallback(UpdateCanvasScale);
		    }
            else
            {
                BaseLogger.Error("uDriverRoot not have canvas component!!!");
            }
        }
		else
		{
			BaseLogger.Error("uDriverRoot not set!!!");
		}

		// Keeps this object alive through the UGameStart scene load in GameStart, where the driver
		// destroys itself once the game component is attached.
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start()
	{
		StartCoroutine(OnStart());
	}

	void Update()
	{
		// Polled every frame; the resize helper holds the callback registered in Awake.
		ScreenResizeHelper.Update();
	}

	IEnumerator OnStart()
	{
		//显示DriverLoad UI
		StartCoroutine(ShowDriverLoadUI());

		BaseNativeProxy.Init(gameObject);
		
		//处理准备游戏需要的资源
		yield return StartCoroutine(HandleDrive());
		// Passes the persistent data path and the name of callback_checkAppReady; the second half
		// of startup begins only when that method is invoked.
		BaseNativeProxy.Instance.CsCallNative(
				"checkAppReady",
				new object[]
				{
					Application.persistentDataPath,
					"callback_checkAppReady",
				}
			);
		yield return true;
	}

	public void callback_checkAppReady(string data)
	{
		// Step 2 loads the assembly and starts the game; it relies on HandleDrive having finished,
		// since it is reached only after that coroutine returns.
		StartCoroutine(HandleDrive_Step2());
	}

	#region 显示DriverLoad UI
	IEnumerator ShowDriverLoadUI()
	{
		BaseLogger.Info("显示DriverLoad UI");

		//加载、初始背景文件
		string loadingBGFilePath = "custom_loadingbg.jpg";
		CommonBG.Instance.Init(loadingBGFilePath);

		//加载Load界面、并显示
		string loadViewFilePath = DriverCommPaths.DriverLoadViewFilePath;

		SimpleLoader.OnLoadFinished onLoadViewLoadFinished = (obj) =>
		{
			if (obj != null)
			{
				UnityEngine.Object tempLoadViewPrefab = obj as UnityEngine.Object;
				if (tempLoadViewPrefab != null)
				{
					// The instance is parented under the driver canvas and given the background
					// initialised just above with CommonBG.Instance.Init.
					GameObject loadViewGO = Instantiate(tempLoadViewPrefab) as GameObject;
					DriverLoadView.Instance.Init(loadViewGO);
					DriverLoadView.Instance.SetParent(_uDriverRootTrans);
					
					//添加背景
					CommonBG.Instance.AddBG(loadViewGO.transform);
				}
				else
				{
					BaseLogger.Error("LoadView文件数据获取错误 ({0})", obj.GetType());
				}
			}
		};

		yield return StartCoroutine(SimpleLoader.Load(loadViewFilePath, onLoadViewLoadFinished, null, true));

		yield return true;
	}
	#endregion

	void UpdateCanvasScale()
	{
		float widthScreenScale = 1.0f;
		// Matches the canvas to height or width and takes the ratio of game resolution to screen
		// size on that axis; the float cast avoids integer division. Example: height 720 on a
		// 1080×2400 screen gives about 0.667.
		if (!ScreenResizeHelper.isFitWidth)
		{
			_uDriverRootCanvasScaler.matchWidthOrHeight = 1.0f;
			widthScreenScale = (float)DriverConfig.GameResolutionHeight / ScreenResizeHelper.height;
		}
		else
		{
			_uDriverRootCanvasScaler.matchWidthOrHeight = 0.0f;
			widthScreenScale = (float)DriverConfig.GameResolutionWidth / ScreenResizeHelper.width;
		}

		if (_preBGTrans != null)
		{
			// Scales the longer screen side by the same ratio and makes a square background from
			// it plus 2; with the example above, 2400 × 0.667 + 2 gives 1602.
			int maxSceenWidthOrHeight = Mathf.Max(ScreenResizeHelper.width, ScreenResizeHelper.height);
			int preBgSize = (int)(maxSceenWidthOrHeight * widthScreenScale) + 2;
			_preBGTrans.sizeDelta = new Vector2(preBgSize, preBgSize);
		}
	}

	#region Start 处理

	/// <summary>
	/// Order matters: the URL list must be loaded before the persistent-path check and the
	/// downloads, and the version file must be written before DriverVersionMgr is initialised.
	/// Progress runs 2, 5, 20, 25, 36, 40, then 40–72 during resource updates, 72 and 86.
	/// </summary>
	IEnumerator HandleDrive()
	{
		BaseLogger.Info("InitI18NContent");
		yield return StartCoroutine(DriverTPHelper.InitI18NContent());
		DriverLoadView.Instance.SetProgress(2f);

		BaseLogger.Info("LoadUrlList");
		yield return StartCoroutine(LoadUrlList());
		DriverLoadView.Instance.SetProgress(5f);

		if (isCheckUpdate)
		{
			BaseLogger.Info("CheckAndHandleClearPersistentDataPath");

			//判断是否需要清空Android持久化目录
			yield return StartCoroutine(CheckAndHandleClearPersistentDataPath());
			DriverLoadView.Instance.SetProgress(20f);

			//下载基础资源
			BaseLogger.Info("HandleExtractDriverVerFileAndClearPersistentDataPath");

			yield return StartCoroutine(HandleExtractDriverVerFileAndClearPersistentDataPath());
			DriverLoadView.Instance.SetProgress(25f);
			BaseLogger.Info("DownloadDriverVersionFile");

			yield return StartCoroutine(DownloadDriverVersionFile());
			DriverLoadView.Instance.SetProgress(36f);

			//初始化DriverVersionMgr
			BaseLogger.Info("DriverVersionMgr.Init");

			DriverVersionMgr.Instance.Init();
			DriverLoadView.Instance.SetProgress(40f);

			// APM reporting is attached to DriverUpdater only for the update and verify steps and
			// detached at the end.
			DriverUpdater.simLogRespond = ApmSystem.Send;

			//注册更新资源文件
			BaseLogger.Info("UpdateDriverReses");

			yield return StartCoroutine(UpdateDriverReses(40, 32));
			DriverLoadView.Instance.SetProgress(72f);

			//验证关键文件
			BaseLogger.Info("VerifyCritFiles");

			yield return StartCoroutine(VerifyCritFiles());
			DriverLoadView.Instance.SetProgress(86f);

			DriverUpdater.simLogRespond = null;
		}
		else
		{
			// Without update checking every download step is skipped and progress jumps straight
			// to 86.
			DriverLoadView.Instance.SetProgress(86f);
		}
	}

	IEnumerator CheckAndHandleClearPersistentDataPath()
	{
		BaseLogger.Info("检查游戏发布标识，若持久化路径中有版本标识、且与发布包中的版本标识不同，则清空持久化路径");
		string urlListFilePath = DriverCommPaths.UrlListFilePath;
		string realUrlListFilePath = FileUtils.resRoot + "/" + urlListFilePath;

		// Cases: no packaged list means clear without extracting; a missing persisted list means
		// extract without clearing; a persisted list whose gameReleaseVersion differs from the
		// packaged one means clear and extract; the same version, or a failed load, means neither.
		bool isNeedToClearPersistentDataPath = false;
		bool isNeedToExtract = false;

		if(DriverConfig.urlListContent != null)
		{
			if(FileUtils.IsFileExists(realUrlListFilePath))
			{
				//获取持久化目录下UrlList文件
				SimpleLoader.OnLoadFinished onLoadFinished =
					obj =>
					{
						if (obj != null)
						{
							byte[] urlListContent = SimpleLoader.GetBytes(obj);
							if (urlListContent != null)
							{
								string urlListJson = Encoding.ASCII.GetString(urlListContent);
								UrlList urlList = JsonReader.Deserialize<UrlList>(urlListJson);
								// Compared against DriverConfig.urlList, which LoadUrlList filled
								// from the packaged file before this runs.
								isNeedToExtract = isNeedToClearPersistentDataPath = urlList.gameReleaseVersion != DriverConfig.urlList.gameReleaseVersion;
							}
							else
							{
								BaseLogger.Error("持久化目录下的UrlList文件数据获取错误 ({0})", obj.GetType());
							}
						}
					};
				yield return StartCoroutine(SimpleLoader.Load(urlListFilePath, onLoadFinished, null, true));
			}
			else
			{
				isNeedToExtract = true;
			}
		}
		else
		{
			//包中的UrlList内容为空，不进行版本比较，直接对持久化路径进行清空
			isNeedToClearPersistentDataPath = true;
			isNeedToExtract = false;
		}

		if (isNeedToClearPersistentDataPath)
		{
			BaseLogger.Info("游戏发布版本更新，清空持久化目录中的资源");

			if (!FileUtils.ClearDir(FileUtils.resRoot))
			{
				BaseLogger.Error("清空持久化目录中的资源失败");
			}
			else
			{
				BaseLogger.Info("清空持久化目录中的资源完毕");
			}
			
			// Android 清空更新缓存
			bool isCleanSucess = Caching.CleanCache();
			BaseLogger.Warning("Caching Clean State: {0}", isCleanSucess);
		}
		else if (!isNeedToExtract)
		{
			BaseLogger.Info("游戏发布版本不变，不清空持久化目录中的资源");
		}
		else
		{
			BaseLogger.Info("持久化目录中无UrlList文件，不进行游戏发布版本对比，不清空持久化目录中的资源");
		}

		if (isNeedToExtract)
		{
			// The packaged bytes are written only after any clearing, so the new copy is not
			// wiped.
			FileUtils.CreateBinFile(realUrlListFilePath, DriverConfig.urlListContent);
			BaseLogger.Info("将包中的UrlList提取到持久化路径");
		}

		// Drops the packaged bytes once they are no longer needed; DriverConfig.urlList stays set.
		DriverConfig.urlListContent = null;

		yield return true;
	}

	/// <summary>
	/// Seeds the persistent path with the packaged copy of the server version file only when no
	/// local version file exists yet; an existing one is kept.
	/// </summary>
	IEnumerator HandleExtractDriverVerFileAndClearPersistentDataPath()
	{
		string tpLocalDriverVerFilePath = DriverTPHelper.GetTPPath(DriverCommPaths.LocalDriverVerFilePath);
		string localDriverVerFilePath = FileUtils.resRoot + "/" + tpLocalDriverVerFilePath;
		if(FileUtils.IsFileExists(localDriverVerFilePath))
		{
			//持久化路径中已经有了就不再提取
			yield break;
		}

		//从StreamingAssets目录中提取准备好的DriverVersiom文件到持久化路径
		string driverVerFilePath = DriverTPHelper.GetTPPath(DriverCommPaths.ServerDriverVerFilePath);

		SimpleLoader.OnLoadFinished onLoadFinished =
			obj =>
			{
				if (obj != null)
				{
					byte[] driverVerContent = SimpleLoader.GetBytes(obj);
					if (driverVerContent != null)
					{
						FileUtils.CreateBinFile(localDriverVerFilePath, driverVerContent);

					}
					else
					{
						BaseLogger.Error("Driver文件数据获取错误 ({0})", obj.GetType());
					}
				}
			};

		BaseLogger.Info("提取StreamingAssets目录中的DriverVersion.txt到持久化路径");
		yield return StartCoroutine(SimpleLoader.Load(driverVerFilePath, onLoadFinished, null, false));
	}

	//下载基础资源
	IEnumerator DownloadDriverVersionFile()
	{
		BaseLogger.Info("下载DriverVersion文件");
		string filePath = DriverTPHelper.GetTPPath(DriverCommPaths.ServerDriverVerFilePath);
		string localFilePath = string.Format("{0}/{1}", FileUtils.resRoot, filePath);

		bool isUpdated = false;

		DriverDownloadStatusUtil.SetDownloadConfigData(_downloadTypeDataAry[DOWNLOADTYPE_DRIVERVERSION]);
		BaseNativeProxy.showConfirmCallback onUpdateDriverVersionFile = null;
		// The delegate is declared as null first so the lambda can pass itself as the retry action
		// to the failure handler and to the confirm dialog.
		onUpdateDriverVersionFile = () =>
		{
			//下载DriverVersion文件
			StartCoroutine(SimpleDownloader.DownloadURFile(string.Format("{0}/{1}", DriverConfig.urlList.updateUrl, filePath),
				null, (downOK, www) =>
				{
					if (downOK)
					{
						DriverDownloadStatusUtil.OnDownLoadSuccess();
						// isUpdated turns true only when the bytes are written to disk; a failed
						// write offers Retry, which reruns the whole download, or Exit.
						if(FileUtils.CreateBinFile(localFilePath, www.bytes))
						{
							isUpdated = true;		//更新成功
							BaseLogger.Info("下载DriverVersion并写入到本地成功");
						}
						else
						{
							ApmSystem.Send(LogRespondData.RES_WRITE_FAILED, string.Format("url={0} localFilePath={1}", www.url, localFilePath));
							BaseLogger.Error("下载DriverVersion成功、但写入本地失败，写入地址：{0}", localFilePath);
							BaseNativeProxy.Instance.showConfirm(
								DriverTPHelper.I18NGetContent("Prompt"),
								string.Format("{0}({1})", DriverTPHelper.I18NGetContent("WriteFileFailedInfo"), LogRespondData.RES_WRITE_FAILED),
								DriverTPHelper.I18NGetContent("Retry"),
								DriverTPHelper.I18NGetContent("Exit"),
								onUpdateDriverVersionFile,
								BaseNativeProxy.Instance.exit);
						}
					}
					else
					{
						DriverDownloadStatusUtil.OnDownLoadFailed(onUpdateDriverVersionFile, www);
					}
				}));
		};

		onUpdateDriverVersionFile();

		// No timeout: the coroutine waits every frame until a retry succeeds or the user exits.
		while (!isUpdated)
		{
			yield return null;
		}

		yield return true;
	}
	

	//更新Driver中的资源
	IEnumerator UpdateDriverReses(float baseProg, float updateProg)
	{
		BaseLogger.Info("更新driver下的所有资源");

		//先创建需要更新的文件路径
		string loadingBGFilePath = "custom_loadingbg.jpg";
		bool isNeedToChangeBG = false;

		//收集需要下载的文件
		List<DriverVersionEntry> updateList;
		int updateByteSizeTotal;
		// Returns the entries to download and their summed declared byte sizes, which form the
		// denominator for progress.
		DriverVersionMgr.Instance.CollectNeedToUpdateFiles(out updateList, out updateByteSizeTotal);

		// A float so the ratio below is not integer division.
		float updatedByteSize = 0;

		for (int i = 0; i < updateList.Count; ++i)
		{
			// Declared inside the loop, so each retry delegate captures this iteration's entry,
			// size and flag rather than shared variables.
			DriverVersionEntry verEntry = updateList[i];
			int fileByteSize = verEntry.byteSize;
			bool isTheFileUpdated = false;

			DriverDownloadStatusUtil.SetDownloadConfigData(_downloadTypeDataAry[DOWNLOADTYPE_DRIVERRES]);
			BaseNativeProxy.showConfirmCallback onUpdateOneRes = null;
			onUpdateOneRes = () =>
			{
				StartCoroutine(DriverUpdater.UpdateFile(verEntry.filePath,
					content =>
					{
						DriverDownloadStatusUtil.OnDownLoadSuccess();
						isTheFileUpdated = true;

						//由于ServerDriverVersion中的编辑byte信息为UnityEngine.WWW.bytes.Length，但下发后可能是压缩过的，所以不能直接使用这个值但进行修改
						float filesize = content.Length;
						if (fileByteSize != filesize)
						{
							BaseLogger.Warning("DownloadFile Size Not Consistent ({0}({1}/{2})", verEntry.filePath, filesize, fileByteSize);
						}

						// Adds the declared size rather than the received length, so the sum
						// reaches updateByteSizeTotal after the last file. Example: base 40, range
						// 32, total 1000, after a 400-byte file: 40 + 32 × 0.4 = 52.8.
						updatedByteSize += fileByteSize;
						float curProg = baseProg + updateProg * (updatedByteSize / updateByteSizeTotal);
						DriverLoadView.Instance.SetProgress(curProg);
					},
					() =>
					{
						DriverDownloadStatusUtil.OnDownLoadFailed(onUpdateOneRes, null, verEntry.filePath);
					},
					progress =>
					{
						// Interpolates inside the current file: halfway through a 600-byte file
						// after 400 bytes done gives 40 + 32 × 0.7 = 62.4.
						float tempUpdatedByteSize = updatedByteSize + fileByteSize * progress;
						float curProg = baseProg + updateProg * (tempUpdatedByteSize / updateByteSizeTotal);
						DriverLoadView.Instance.SetProgress(curProg);
					}));
			};

			onUpdateOneRes();

			// Files are fetched one at a time; the next starts only after this one succeeds.
			while (!isTheFileUpdated)
			{
				yield return null;
			}
		}

		if (isNeedToChangeBG)
		{
			CommonBG.Instance.Reload(loadingBGFilePath);
		}
	}

	//验证关键文件的准确性
	IEnumerator VerifyCritFiles()
	{
		BaseLogger.Info("检查关键资源的版本是否为服务器版本");
		// Only the game version path is passed through GetTPPath; the DLL and jar paths are used
		// as they are.
		yield return StartCoroutine(VerifyFileVersion(DriverTPHelper.GetTPPath(DriverCommPaths.GameVersionFilePath)));
		yield return StartCoroutine(VerifyFileVersion(DriverCommPaths.DllFilePath));
		yield return StartCoroutine(VerifyFileVersion(DriverCommPaths.ZeroJarFilePath));
	}

	//验证文件版本
	IEnumerator VerifyFileVersion(string filePath)
	{
		// Stays false when the file cannot be loaded, so a missing or unreadable file is also
		// downloaded again.
		bool isFileVersionValid = false;

		yield return StartCoroutine(SimpleLoader.LoadBytes(filePath,
			(obj) =>
			{
				if (obj != null)
				{
					byte[] fileContent = obj as byte[];
					if (fileContent != null)
					{
						// Hashes the local bytes with DriverVersionEntry.GenVersion and compares
						// the result with the server entry for the same path.
						string md5 = DriverVersionEntry.GenVersion(fileContent);
						isFileVersionValid = DriverVersionMgr.Instance.IsTheSameVersionWithServer(filePath, md5);
						if (isFileVersionValid)
						{
							BaseLogger.Info("检查了一次版本，确认了本地文件跟服务器上的版本是一致的，filePath：{0}", filePath);
						}
						else
						{
							BaseLogger.Warning("检查了一次版本，本地文件跟服务器上的版本不一致（本地版本：{0}，服务器版本：{1}），filePath：{2}",
								md5, DriverVersionMgr.Instance.GetServerVersion(filePath), filePath);	
						}
						
					}
					else
					{
						BaseLogger.Error("{0} 数据文件数据获取错误 ({1})", filePath, obj.GetType());
					}
				}
			}, null, true));

		if (!isFileVersionValid)
		{
			BaseLogger.Warning("本地文件跟服务器上的版本不一致，强制下载更新，url：{0}", filePath);

			bool isUpdated = false;

			DriverDownloadStatusUtil.SetDownloadConfigData(_downloadTypeDataAry[DOWNLOADTYPE_DRIVERRES]);
			BaseNativeProxy.showConfirmCallback onUpdateFile = null;
			// Same retry pattern as the resource downloads; the coroutine blocks until the
			// re-download reports success.
			onUpdateFile = () =>
			{
				StartCoroutine(DriverUpdater.UpdateFile(filePath,
					content =>
					{
						DriverDownloadStatusUtil.OnDownLoadSuccess();
						isUpdated = true;
					},
					() =>
					{
						DriverDownloadStatusUtil.OnDownLoadFailed(onUpdateFile, null, filePath);
					}));
			};

			onUpdateFile();

			while (!isUpdated)
			{
				yield return null;
			}
		}

		yield return true;
	}

	//下载配置信息
	IEnumerator LoadUrlList()
	{
		string urlListFilePath = DriverCommPaths.UrlListFilePath;
		BaseLogger.Info("从Resource or StreamingAssets目录中读取UrlList文件");
		yield return StartCoroutine(
			SimpleLoader.Load(
				urlListFilePath,
				(obj) =>
				{
					if (obj != null)
					{
						byte[] urlListContent = SimpleLoader.GetBytes(obj);
						// Stored even when null; CheckAndHandleClearPersistentDataPath treats a
						// null value as a missing packaged list.
						DriverConfig.urlListContent = urlListContent;
						if (urlListContent != null)
						{
							string urlListJson = Encoding.ASCII.GetString(urlListContent);
							DriverConfig.urlList = JsonReader.Deserialize<UrlList>(urlListJson);
							BaseLogger.Info("UrlList文件成功，Paths.urlList初始化完毕");
						}
						else
						{
							// Falls back to an empty UrlList so later code reading
							// DriverConfig.urlList does not meet a null.
							DriverConfig.urlList = new UrlList();
							BaseLogger.Error("UrlList文件数据获取错误 ({0})， UrlList中的值将使用初始化的空值", obj.GetType());
						}
					}
					else
					{
						DriverConfig.urlList = new UrlList();
						BaseLogger.Error("UrlList文件加载失败，UrlList中的值将使用初始化的空值");
					}
				}, null, false));

		if (isCheckUpdate)
		{
			BaseLogger.Info("下载UrlList的config文件");

			bool isConfigDownloaded = false;
			string configContent = null;
            DriverDownloadStatusUtil.SetDownloadConfigData(_downloadTypeDataAry[DOWNLOADTYPE_CONFIG]);
			BaseNativeProxy.showConfirmCallback onDownloadConfigFile = null;
			onDownloadConfigFile = () =>
			{
				// configFileUrl comes from the packaged URL list loaded just above, so this
				// download must follow that load.
				StartCoroutine(SimpleDownloader.DownloadURFile(DriverConfig.urlList.configFileUrl, null,
					(downOK, www) =>
					{
						if (downOK)
						{
							configContent = www.text;
							isConfigDownloaded = true;
							DriverDownloadStatusUtil.OnDownLoadSuccess();
						}
						else
						{
                            DriverDownloadStatusUtil.OnDownLoadFailed(onDownloadConfigFile, www);
						}
					}));
			};

			onDownloadConfigFile();

			while (!isConfigDownloaded)
			{
				yield return null;
			}

			// Applies the downloaded config text to the URL list; without update checking an empty
			// string is passed instead.
			DriverConfig.urlList.LoadConfig(configContent);
		}
		else
		{
			DriverConfig.urlList.LoadConfig(string.Empty);
		}

		yield return true;
	}


	IEnumerator HandleDrive_Step2()
	{
		//加载DLL
		if (isLoadDll)
		{
			yield return StartCoroutine(LoadDll());
			DriverLoadView.Instance.SetProgress(92);
		}
		else
		{
			// Resolves the assembly already built into the app by name, so GameStart can look up
			// the start type the same way in both modes.
			_assemblyCSharp = System.Reflection.Assembly.Load("Assembly-CSharp");
			DriverLoadView.Instance.SetProgress(92);
		}

		yield return StartCoroutine(GameStart());
	}

	//加载DLL
	IEnumerator LoadDll()
	{
		BaseLogger.Info("加载dll");

		string dllFilePath = DriverCommPaths.DllFilePath;

		bool isDllLoaded = false;
		BaseNativeProxy.showConfirmCallback onLoadDll = null;
		onLoadDll = () =>
		{
			StartCoroutine(SimpleLoader.Load(dllFilePath, obj =>
			{
				bool isDllValid = false;
				if (obj != null)
				{
					byte[] dllContent = SimpleLoader.GetBytes(obj);
					if (dllContent != null)
					{
						// Files starting with two bytes of value 88 have that marker stripped and
						// the rest decrypted with DESCrypto before loading; other files are loaded
						// as raw assembly bytes.
						if (dllContent[0] == 88 && dllContent[1] == 88)
						{
							List<byte> newContent = new List<byte>(dllContent);
							newContent.RemoveRange(0, 2);
							byte[] data = DESCrypto.Decrypt(newContent.ToArray(), DESCrypto.GetResNumber());
							_assemblyCSharp = System.Reflection.Assembly.Load(data);
							newContent.Clear();
						}
						else
						{
							_assemblyCSharp = System.Reflection.Assembly.Load(dllContent);
						}

						isDllValid = true;
						isDllLoaded = true;
					}
					else
					{
						ApmSystem.Send(LogRespondData.DLL_LOAD_FAILED, string.Format("DLL文件数据获取错误 dllFilePath={0} type={1}", dllFilePath, obj.GetType()));
						BaseLogger.Error("DLL文件数据获取错误 ({0})", obj.GetType());
					}
				}

				// Covers both a null load result and data that cannot be read as bytes; the user
				// gets Retry, which reruns the load, or Exit.
				if (!isDllValid)
				{
					ApmSystem.Send(LogRespondData.DLL_LOAD_FAILED, string.Format("DLL文件加载失败 dllFilePath={0}", dllFilePath));
					BaseLogger.Error("DLL文件加载失败，filePath：{0}", dllFilePath);
					BaseNativeProxy.Instance.showConfirm(
						DriverTPHelper.I18NGetContent("Prompt"),
						string.Format("{0}({1})", DriverTPHelper.I18NGetContent("DLLLoadedFailedInfo"), LogRespondData.DLL_LOAD_FAILED),
						DriverTPHelper.I18NGetContent("Retry"),
						DriverTPHelper.I18NGetContent("Exit"),
						onLoadDll,
						BaseNativeProxy.Instance.exit);
				}
			}, null, true));
		};

		onLoadDll();

		while (!isDllLoaded)
		{
			yield return null;
		}

		yield return true;
	}

	//开始启动游戏
	IEnumerator GameStart()
	{
		BaseLogger.Info("开始启动游戏");

		// A single-mode scene load replaces the loaded scenes; this driver survives because of
		// DontDestroyOnLoad in Awake.
		AsyncOperation ao = SceneManager.LoadSceneAsync("UGameStart");

		yield return ao;

		string gameStartDataFilePath = DriverCommPaths.GameStartDataFilePath;

		yield return StartCoroutine(SimpleLoader.Load(
			gameStartDataFilePath,
			obj =>
			{
				if (obj != null)
				{
					GameObject tempGameStartDataPrefab = obj as GameObject;
					if (tempGameStartDataPrefab != null)
					{
						AssetList assetList = tempGameStartDataPrefab.GetComponent<AssetList>();
						if (assetList != null)
						{
							foreach (UnityEngine.Object asset in assetList.list)
							{
								if (asset != null)
								{
									// Any active object with the asset's name is destroyed first,
									// so the start data does not leave duplicates of objects that
									// already exist.
									GameObject existingGO = GameObject.Find(asset.name);
									if (existingGO != null)
									{
										DestroyImmediate(existingGO);
									}
									UnityEngine.Object assetInstance = Instantiate(asset);
									// Instantiate adds a "(Clone)" suffix to the name; resetting
									// it keeps the name the same as the asset's, which later
									// GameObject.Find lookups by name depend on.
									assetInstance.name = asset.name;
								}
							}
						}
						else
						{
							BaseLogger.Error("GameStartData Load Error, AssetList missing");	
						}
					}
					else
					{
						BaseLogger.Error("GameStartData Load Type Error, ({0})", obj.GetType());
					}
				}
			}, null, true));

		//启动UGame
		GameObject mainCamGO = Camera.main.gameObject;
		// Camera.main is the camera tagged MainCamera, which the UGameStart scene needs to
		// contain; adding the component hands control to the loaded game code.
		mainCamGO.AddComponent(_assemblyCSharp.GetType(STARTGAME_NAME));
		_assemblyCSharp = null;

		// Waits one frame before tearing down the driver UI so the new component runs first.
		yield return new WaitForEndOfFrame();

		//销毁UDriver
		DriverLoadView.Instance.Destroy();

		// Removed before uDriverRoot is destroyed, since the callback uses that root's canvas
		// scaler.
		ScreenResizeHelper.RemoveCallback(UpdateCanvasScale);
		Destroy(uDriverRoot);

		Destroy(gameObject);
		DriverTPHelper.ClearI18NContent();
	}
	#endregion
}
