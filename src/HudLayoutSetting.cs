using UnityEngine;

// Where the HUD goes with one player: beside the highway, or at a position of its own.
public class HudLayoutSetting
{
    public bool FollowHighway = true;

    public Vector3 Position = new Vector3(-6f, 2f, 0f);
}
