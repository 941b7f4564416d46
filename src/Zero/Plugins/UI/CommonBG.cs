/*
 * Singleton background. Init reads image bytes into a texture, AddBG places a RawImage showing
 * that texture before the parent's other children, and Reload re-reads the file into the same
 * RawImage.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Zero.Plugins.Utils;

namespace Zero.Plugins.UI
{
	public class CommonBG
	{
		public static CommonBG Instance = new CommonBG();

		private Texture2D _texture;
		private RawImage _rawImage;

		public void Init(string filePath)
		{
			// 2x2 is only a starting size, because LoadImage resizes the texture to the image.
			_texture = new Texture2D(2, 2);
			_texture.LoadImage(File.ReadAllBytes(SimpleLoader.GetFilePath(filePath, true)));
		}

		public void AddBG(Transform parent)
		{
			GameObject bg = new GameObject("BG");
			bg.transform.SetParent(parent, false);
			bg.transform.SetAsFirstSibling();
			_rawImage = bg.AddComponent<RawImage>();
			_rawImage.texture = _texture;
		}

		public void Reload(string filePath)
		{
			// AddBG must have run first, or _rawImage is null here.
			Init(filePath);
			_rawImage.texture = _texture;
		}
	}
}
