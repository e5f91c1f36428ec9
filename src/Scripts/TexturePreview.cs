using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
public class TexturePreview : MonoBehaviour
{
    public RawImage PreviousImage;

    public RawImage CurrentImage;

    public RawImage NextImage;

    private static bool imagesVisible;

    public void SetImagesVisible(bool visible)
	{
		imagesVisible = visible;
		((Component)((Component)PreviousImage).transform.parent).gameObject.SetActive(visible);
		((Component)((Component)CurrentImage).transform.parent).gameObject.SetActive(visible);
		((Component)((Component)NextImage).transform.parent).gameObject.SetActive(visible);
	}

	public void HideImage(RawImage image)
	{
		((Component)((Component)image).transform.parent).gameObject.SetActive(imagesVisible);
		((Behaviour)image).enabled = false;
	}

	public void LoadTextureEnabled(RawImage image, string path)
	{
		Texture2D val = new Texture2D(1, 1, GraphicsFormat.R8G8B8A8_SRGB, TextureCreationFlags.None);
		if (File.Exists(path) && ImageConversion.LoadImage(val, File.ReadAllBytes(path)))
		{
			val.Apply();
			((Behaviour)image).enabled = true;
			((Component)((Component)image).transform.parent).gameObject.SetActive(imagesVisible);
			float num = (float)((Texture)val).width / (float)((Texture)val).height;
			float num2 = ((num > 1f) ? 1f : num);
			float num3 = ((num > 1f) ? (1f / num) : 1f);
			if (image.texture != null)
			{
				Destroy(image.texture);
			}
			image.texture = val;
			((Component)image).transform.localScale = new Vector3(num2, num3, 1f);
		}
		else
		{
			Destroy(val);
			HideImage(image);
		}
	}

	public void ShowPageWithPreload(int index, bool useAlternate = false)
	{
		if (!useAlternate && GlobalVariables.instance.backgroundPaths == null || (useAlternate && GlobalVariables.instance.videos == null))
		{
			SetImagesVisibleFifth(visible: false);
			return;
		}
		string[] array = (useAlternate ? GlobalVariables.instance.videos : GlobalVariables.instance.backgroundPaths);
		int num = array.Length;
		List<string> list = new List<string>();
		string[] array2 = array;
		foreach (string fileName in array2)
		{
			list.Add(ThumbnailCache.ʹˁʼʴʳˁʷʿʸʼʼ(fileName));
		}
		int num2 = ((index >= -1 && index < num) ? index : (-1));
		if (num2 - 1 >= 0)
		{
			LoadTextureEnabled(PreviousImage, list[num2 - 1]);
		}
		else if (num2 - 1 == -1)
		{
			HideImage(PreviousImage);
		}
		else
		{
			((Component)((Component)PreviousImage).transform.parent).gameObject.SetActive(false);
		}
		if (num2 == -1)
		{
			HideImage(CurrentImage);
		}
		else
		{
			LoadTextureEnabled(CurrentImage, list[num2]);
		}
		if (num2 + 1 <= num - 1)
		{
			LoadTextureEnabled(NextImage, list[num2 + 1]);
		}
		else
		{
			((Component)((Component)NextImage).transform.parent).gameObject.SetActive(false);
		}
	}

	public void SetImagesVisibleFifth(bool visible)
	{
		imagesVisible = visible;
		((Component)((Component)PreviousImage).transform.parent).gameObject.SetActive(visible);
		((Component)((Component)CurrentImage).transform.parent).gameObject.SetActive(visible);
		((Component)((Component)NextImage).transform.parent).gameObject.SetActive(visible);
	}
}
