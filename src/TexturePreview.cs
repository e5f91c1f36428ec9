/*
 * Shows thumbnails for the items before, at and after an index in one of two global path lists,
 * loading each from disk into one of three RawImage slots. ShowPageWithPreload picks the list,
 * maps it to thumbnail paths, clamps the index and fills or hides each slot, while
 * LoadTextureEnabled swaps in a texture scaled to its aspect. A static visibility flag decides
 * whether a slot's parent stays active.
 */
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

    /// <summary>
    /// Static, so one flag is shared by every instance; the two setters write it, and loading or
    /// hiding reads it.
    /// </summary>
    private static bool imagesVisible;

    public void SetImagesVisible(bool visible)
	{
		imagesVisible = visible;
		PreviousImage.transform.parent.gameObject.SetActive(visible);
		CurrentImage.transform.parent.gameObject.SetActive(visible);
		NextImage.transform.parent.gameObject.SetActive(visible);
	}

	public void HideImage(RawImage image)
	{
		image.transform.parent.gameObject.SetActive(imagesVisible);
		image.enabled = false;
	}

	public void LoadTextureEnabled(RawImage image, string path)
	{
		// The 1x1 texture is a placeholder that LoadImage resizes to the file's dimensions.
		Texture2D texture = new Texture2D(1, 1, GraphicsFormat.R8G8B8A8_SRGB, TextureCreationFlags.None);
		if (File.Exists(path) && ImageConversion.LoadImage(texture, File.ReadAllBytes(path)))
		{
			texture.Apply();
			image.enabled = true;
			image.transform.parent.gameObject.SetActive(imagesVisible);
			// Fits the image in a unit square, so 200x100 gives aspect 2 and scale (1, 0.5).
			float aspect = (float)texture.width / (float)texture.height;
			float scaleX = ((aspect > 1f) ? 1f : aspect);
			float scaleY = ((aspect > 1f) ? (1f / aspect) : 1f);
			// The replaced texture is destroyed because Unity does not free textures through
			// garbage collection.
			if (image.texture != null)
			{
				Destroy(image.texture);
			}
			image.texture = texture;
			image.transform.localScale = new Vector3(scaleX, scaleY, 1f);
		}
		else
		{
			Destroy(texture);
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
		string[] fileNames = (useAlternate ? GlobalVariables.instance.videos : GlobalVariables.instance.backgroundPaths);
		int count = fileNames.Length;
		List<string> thumbnailPaths = new List<string>();
		foreach (string fileName in fileNames)
		{
			thumbnailPaths.Add(ThumbnailCache.GetThumbnailPath(fileName));
		}
		// An index outside -1 to count-1 becomes -1. With count 3 and index 5, Previous's parent
		// is deactivated, Current is hidden and Next loads item 0.
		int current = ((index >= -1 && index < count) ? index : (-1));
		if (current - 1 >= 0)
		{
			LoadTextureEnabled(PreviousImage, thumbnailPaths[current - 1]);
		}
		else if (current - 1 == -1)
		{
			HideImage(PreviousImage);
		}
		else
		{
			PreviousImage.transform.parent.gameObject.SetActive(false);
		}
		if (current == -1)
		{
			HideImage(CurrentImage);
		}
		else
		{
			LoadTextureEnabled(CurrentImage, thumbnailPaths[current]);
		}
		// At the last item, the Next slot's parent is deactivated.
		if (current + 1 <= count - 1)
		{
			LoadTextureEnabled(NextImage, thumbnailPaths[current + 1]);
		}
		else
		{
			NextImage.transform.parent.gameObject.SetActive(false);
		}
	}

	public void SetImagesVisibleFifth(bool visible)
	{
		imagesVisible = visible;
		PreviousImage.transform.parent.gameObject.SetActive(visible);
		CurrentImage.transform.parent.gameObject.SetActive(visible);
		NextImage.transform.parent.gameObject.SetActive(visible);
	}
}
