/*
 * A component that only holds a list of Unity objects for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zero.Plugins.Components
{
	//GameStartData 带入启动场景的对象
	public class AssetList : MonoBehaviour
	{
		public List<Object> list = new List<Object>();
	}
}
