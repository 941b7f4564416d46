/*
 * Singleton wrapper for the loading view's Slider. Progress is kept in percent even before Init,
 * so a value set early is shown once the view arrives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zero.Plugins.UI
{
	public class DriverLoadView
	{
		public static DriverLoadView Instance = new DriverLoadView();

		private GameObject _view;
		private Slider _slider;

		//界面加载完之前设置的进度，加载后显示
		private float _progress;

		public void Init(GameObject view)
		{
			_view = view;
			_slider = view.GetComponent<Slider>();
			SetProgress(_progress);
		}

		public void SetParent(RectTransform parent)
		{
			_view.transform.SetParent(parent, false);
		}

		public void SetProgress(float progress)
		{
			_progress = progress;
			if (_slider != null)
			{
				// The slider runs from 0 to 1, so 92 percent becomes 0.92.
				_slider.value = progress / 100;
			}
		}

		public void Destroy()
		{
			Object.Destroy(_view);
		}
	}
}
