// Plays the engine's part: builds the start scene, sets the Driver's inspector fields from field=value arguments and runs the frames.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		BuildScene(args);
		Player.Run();
	}

	public static Driver BuildScene(string[] args)
	{
		new GameObject("Main Camera").AddComponent<Camera>();
		GameObject uDriverRoot = new GameObject("UDriverRoot");
		uDriverRoot.AddComponent<CanvasScaler>();
		new GameObject("PreBG").transform.SetParent(uDriverRoot.transform, false);
		Driver driver = new GameObject("Driver").AddComponent<Driver>();
		driver.uDriverRoot = uDriverRoot;
		foreach (string arg in args)
		{
			string[] pair = arg.Split('=');
			FieldInfo field = typeof(Driver).GetField(pair[0]);
			field.SetValue(driver, Convert.ChangeType(pair[1], field.FieldType));
		}
		return driver;
	}
}
