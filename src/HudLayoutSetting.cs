using UnityEngine;

/// <summary>
/// HUD placement: whether it follows the highway, and its position.
/// </summary>
public class HudLayoutSetting
{
    public bool FollowHighway = true;

    public Vector3 Position = new Vector3(-6f, 2f, 0f);
}
