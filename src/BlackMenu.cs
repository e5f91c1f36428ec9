/*
 * Keeps a UI RawImage showing the menu background picked by
 * SettingsController.MenuBackground.CurrentValue. Start caches the RawImage and applies the
 * setting once with force set. FixedUpdate then checks again on each physics step and reapplies
 * only when the setting differs from lastBackground, the value recorded at the last apply. Values
 * 0 to 13 select one of fourteen assigned textures, and 0 also switches to alternateMaterial; 14
 * shows solid black with no texture. The static helpers only compare the current setting against
 * fixed values and never touch the image.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// RequireComponent makes Unity add a RawImage to this object if it has none, so GetComponent in
/// Start finds one.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class BlackMenu : MonoBehaviour {

	/// <summary>
	/// Assigned in Start. Each apply method then writes its material, color and texture.
	/// </summary>
	private RawImage rawImage;

	/// <summary>
	/// Holds the setting value from the last apply. It starts at 0, so an unforced call while the
	/// setting is 0 would be skipped even though nothing has been drawn yet.
	/// </summary>
	private int lastBackground;

	/// <summary>
	/// Every value except 0 uses this material. Value 0 uses alternateMaterial.
	/// </summary>
	public Material defaultMaterial;
	public Material alternateMaterial;
	/// <summary>
	/// background0 through background13 map one to one onto setting values 0 through 13 in the
	/// switch.
	/// </summary>
	public Texture2D background0;

	public Texture2D background1;

	public Texture2D background2;

	public Texture2D background3;

	public Texture2D background4;

	public Texture2D background5;

	public Texture2D background6;

	public Texture2D background7;

	public Texture2D background8;

	public Texture2D background9;

	public Texture2D background10;

	public Texture2D background11;

	public Texture2D background12;

	public Texture2D background13;

	/// <summary>
	/// Returns true only when the setting is exactly -53. No switch case matches -53, so the apply
	/// methods keep the current texture and only reset the material and color.
	/// </summary>
	public static bool IsBackgroundSettingMinus53()
	{
		return SettingsController.MenuBackground.CurrentValue == -53;
	}
	/// <summary>
	/// Runs the same steps as UpdateBackground.
	/// </summary>
	public void RefreshBackground(bool force)
	{
		// When force is false and the setting is unchanged, the call does nothing, so repeated
		// polling costs one comparison.
		if (force || lastBackground != SettingsController.MenuBackground.CurrentValue)
		{
			// The material and color are reset before the switch so that leaving value 0 or 14
			// drops alternateMaterial or the black tint. For example, going from 14 to 3 restores
			// white and sets background3.
			rawImage.material = defaultMaterial;
			rawImage.color = Color.white;
			// A value outside 0 to 14 matches no case: the previous texture stays, drawn with
			// defaultMaterial and a white color.
			switch (SettingsController.MenuBackground.CurrentValue)
			{
			case 0:
				rawImage.material = alternateMaterial;
				rawImage.texture = background0;
				break;
			case 1:
				rawImage.texture = background1;
				break;
			case 2:
				rawImage.texture = background2;
				break;
			case 3:
				rawImage.texture = background3;
				break;
			case 4:
				rawImage.texture = background4;
				break;
			case 5:
				rawImage.texture = background5;
				break;
			case 6:
				rawImage.texture = background6;
				break;
			case 7:
				rawImage.texture = background7;
				break;
			case 8:
				rawImage.texture = background8;
				break;
			case 9:
				rawImage.texture = background9;
				break;
			case 10:
				rawImage.texture = background10;
				break;
			case 11:
				rawImage.texture = background11;
				break;
			case 12:
				rawImage.texture = background12;
				break;
			case 13:
				rawImage.texture = background13;
				break;
			case 14:
				// The texture is cleared and the color set to black, so the image shows plain
				// black instead of a picture.
				rawImage.texture = null;
				rawImage.color = Color.black;
				break;
			}
			rawImage.GraphicUpdateComplete();
			// The setting is read again and stored, so the next unforced call skips until the
			// value changes.
			lastBackground = SettingsController.MenuBackground.CurrentValue;
		}
	}

	/// <summary>
	/// Returns true only at 89, which the switch also has no case for.
	/// </summary>
	public static bool IsBackgroundSetting89()
	{
		return SettingsController.MenuBackground.CurrentValue == 89;
	}

	/// <summary>
	/// Runs the same steps as UpdateBackground.
	/// </summary>
	public void ApplyBackground(bool force)
	{
		if (force || lastBackground != SettingsController.MenuBackground.CurrentValue)
		{
			rawImage.material = defaultMaterial;
			rawImage.color = Color.white;
			switch (SettingsController.MenuBackground.CurrentValue)
			{
			case 0:
				rawImage.material = alternateMaterial;
				rawImage.texture = background0;
				break;
			case 1:
				rawImage.texture = background1;
				break;
			case 2:
				rawImage.texture = background2;
				break;
			case 3:
				rawImage.texture = background3;
				break;
			case 4:
				rawImage.texture = background4;
				break;
			case 5:
				rawImage.texture = background5;
				break;
			case 6:
				rawImage.texture = background6;
				break;
			case 7:
				rawImage.texture = background7;
				break;
			case 8:
				rawImage.texture = background8;
				break;
			case 9:
				rawImage.texture = background9;
				break;
			case 10:
				rawImage.texture = background10;
				break;
			case 11:
				rawImage.texture = background11;
				break;
			case 12:
				rawImage.texture = background12;
				break;
			case 13:
				rawImage.texture = background13;
				break;
			case 14:
				rawImage.texture = null;
				rawImage.color = Color.black;
				break;
			}
			rawImage.GraphicUpdateComplete();
			lastBackground = SettingsController.MenuBackground.CurrentValue;
		}
	}

	private void Start()
	{
		rawImage = GetComponent<RawImage>();
		// force is true here because lastBackground starts at 0. An unforced call would skip a
		// setting of 0 and leave the RawImage unset.
		UpdateBackground(true);
	}
	/// <summary>
	/// Runs the same steps as UpdateBackground.
	/// </summary>
	public void SetBackground(bool force)
	{
		if (force || lastBackground != SettingsController.MenuBackground.CurrentValue)
		{
			rawImage.material = defaultMaterial;
			rawImage.color = Color.white;
			switch (SettingsController.MenuBackground.CurrentValue)
			{
			case 0:
				rawImage.material = alternateMaterial;
				rawImage.texture = background0;
				break;
			case 1:
				rawImage.texture = background1;
				break;
			case 2:
				rawImage.texture = background2;
				break;
			case 3:
				rawImage.texture = background3;
				break;
			case 4:
				rawImage.texture = background4;
				break;
			case 5:
				rawImage.texture = background5;
				break;
			case 6:
				rawImage.texture = background6;
				break;
			case 7:
				rawImage.texture = background7;
				break;
			case 8:
				rawImage.texture = background8;
				break;
			case 9:
				rawImage.texture = background9;
				break;
			case 10:
				rawImage.texture = background10;
				break;
			case 11:
				rawImage.texture = background11;
				break;
			case 12:
				rawImage.texture = background12;
				break;
			case 13:
				rawImage.texture = background13;
				break;
			case 14:
				rawImage.texture = null;
				rawImage.color = Color.black;
				break;
			}
			rawImage.GraphicUpdateComplete();
			lastBackground = SettingsController.MenuBackground.CurrentValue;
		}
	}

	private void FixedUpdate()
	{
		// Polls on every physics step. A change to the setting made elsewhere shows up on the next
		// step without any explicit call.
		UpdateBackground(false);
	}
	/// <summary>
	/// Runs the same steps as UpdateBackground.
	/// </summary>
	public void ShowBackground(bool force)
	{
		if (force || lastBackground != SettingsController.MenuBackground.CurrentValue)
		{
			rawImage.material = defaultMaterial;
			rawImage.color = Color.white;
			switch (SettingsController.MenuBackground.CurrentValue)
			{
			case 0:
				rawImage.material = alternateMaterial;
				rawImage.texture = background0;
				break;
			case 1:
				rawImage.texture = background1;
				break;
			case 2:
				rawImage.texture = background2;
				break;
			case 3:
				rawImage.texture = background3;
				break;
			case 4:
				rawImage.texture = background4;
				break;
			case 5:
				rawImage.texture = background5;
				break;
			case 6:
				rawImage.texture = background6;
				break;
			case 7:
				rawImage.texture = background7;
				break;
			case 8:
				rawImage.texture = background8;
				break;
			case 9:
				rawImage.texture = background9;
				break;
			case 10:
				rawImage.texture = background10;
				break;
			case 11:
				rawImage.texture = background11;
				break;
			case 12:
				rawImage.texture = background12;
				break;
			case 13:
				rawImage.texture = background13;
				break;
			case 14:
				rawImage.texture = null;
				rawImage.color = Color.black;
				break;
			}
			rawImage.GraphicUpdateComplete();
			lastBackground = SettingsController.MenuBackground.CurrentValue;
		}
	}
	/// <summary>
	/// Called by both Start and FixedUpdate. It applies the setting when force is true or when the
	/// value differs from lastBackground.
	/// </summary>
	public void UpdateBackground(bool force)
	{
		if (force || lastBackground != SettingsController.MenuBackground.CurrentValue)
		{
			rawImage.material = defaultMaterial;
			rawImage.color = Color.white;
			switch (SettingsController.MenuBackground.CurrentValue)
			{
			case 0:
				rawImage.material = alternateMaterial;
				rawImage.texture = background0;
				break;
			case 1:
				rawImage.texture = background1;
				break;
			case 2:
				rawImage.texture = background2;
				break;
			case 3:
				rawImage.texture = background3;
				break;
			case 4:
				rawImage.texture = background4;
				break;
			case 5:
				rawImage.texture = background5;
				break;
			case 6:
				rawImage.texture = background6;
				break;
			case 7:
				rawImage.texture = background7;
				break;
			case 8:
				rawImage.texture = background8;
				break;
			case 9:
				rawImage.texture = background9;
				break;
			case 10:
				rawImage.texture = background10;
				break;
			case 11:
				rawImage.texture = background11;
				break;
			case 12:
				rawImage.texture = background12;
				break;
			case 13:
				rawImage.texture = background13;
				break;
			case 14:
				rawImage.texture = null;
				rawImage.color = Color.black;
				break;
			}
			rawImage.GraphicUpdateComplete();
			lastBackground = SettingsController.MenuBackground.CurrentValue;
		}
	}

	/// <summary>
	/// Matches case 14, the branch that clears the texture and tints the image black.
	/// </summary>
	public static bool IsBlackBackground()
	{
		return SettingsController.MenuBackground.CurrentValue == 14;
	}
}
