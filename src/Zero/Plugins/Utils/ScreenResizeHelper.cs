/*
 * Caches the screen size and whether the screen is narrower than the design aspect ratio. Update,
 * called each frame, re-runs Init and fires every registered callback, but only when the size has
 * changed.
 */
using System;
using UnityEngine;
using Zero.Plugins.Common;

namespace Zero.Plugins.Utils
{
	public static class ScreenResizeHelper
	{
		public static int width;
		public static int height;

		//屏幕比游戏分辨率窄时适配宽度
		public static bool isFitWidth;

		private static Action _callbacks;

		public static void Init()
		{
			width = Screen.width;
			height = Screen.height;
			// Cross-multiplying in long compares the ratios without division. For 600x800 this
			// gives 600*720=432000 < 800*1280=1024000, so width is fitted.
			isFitWidth = (long)width * DriverConfig.GameResolutionHeight < (long)height * DriverConfig.GameResolutionWidth;
		}

		public static void Update()
		{
			if (width != Screen.width || height != Screen.height)
			{
				Init();
				if (_callbacks != null)
				{
					_callbacks();
				}
			}
		}

		public static void AddCallback(Action callback)
		{
			_callbacks += callback;
		}

		public static void RemoveCallback(Action callback)
		{
			_callbacks -= callback;
		}
	}
}
