/*
 * Desktop end of the native bridge: a singleton that turns native calls into SendMessage on one
 * GameObject and runs confirm dialogs on the console. Init must run first, because Instance stays
 * null until then.
 */
using System;
using UnityEngine;

namespace Zero.Plugins.Base
{
	public class BaseNativeProxy
	{
		public delegate void showConfirmCallback();

		public static BaseNativeProxy Instance;

		private GameObject _go;

		public static void Init(GameObject go)
		{
			Instance = new BaseNativeProxy();
			Instance._go = go;
		}

		//桌面版没有原生端，直接回调最后一个参数所指的方法
		public void CsCallNative(string methodName, object[] args)
		{
			// methodName goes unused, and an empty string is the message argument; an empty args
			// array throws IndexOutOfRangeException.
			_go.SendMessage((string)args[args.Length - 1], "");
		}

		//桌面版的确认框：控制台输出提示并读入一行，"1" 为确定
		public void showConfirm(string title, string content, string okText, string cancelText, showConfirmCallback onOk, showConfirmCallback onCancel)
		{
			Console.WriteLine("{0}: {1}  [1] {2}  [2] {3}", title, content, okText, cancelText);
			// Any other answer takes the cancel path, including the null that ReadLine returns at
			// end of input.
			if (Console.ReadLine() == "1")
			{
				onOk();
			}
			else
			{
				onCancel();
			}
		}

		public void exit()
		{
			Application.Quit();
		}
	}
}
