// Stand-in for the game DLL (Assembly-CSharp) that the driver loads: its start component only.
using UnityEngine;

namespace MMO
{
	public class UMain : MonoBehaviour
	{
		void Start()
		{
			Debug.Log("MMO.UMain started");
			Application.Quit();
		}
	}
}
