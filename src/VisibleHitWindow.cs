/*
 * Stretches and positions a sprite on the parent player's lane to show the judgement hit window,
 * scaled by the profile's note speed and shifted by the game manager's sync and input offsets.
 */
using UnityEngine;
using UnityEngine.UI;
public class VisibleHitWindow : MonoBehaviour
{
    Transform mypos; 
    public float DepthOffset = 0.0f;
    BasePlayer localplayer;
    GameManager GM;
    int noteSpeed;
    SpriteRenderer[] windows;
    // Use this for initialization
    void Start()
    {
        mypos = transform;
        localplayer = mypos.parent.GetComponent<BasePlayer>();

        noteSpeed = localplayer.playerStuff.playerProfile.noteSpeed.CurrentValue;

        GM = localplayer._GameManager;

        if (!SettingsController.VisibleJudgementWindow)
        {
            Destroy(gameObject);
            return;
        }

        GetComponent<SpriteRenderer>().enabled = true;
        // Runs Update once here so the sprite is sized and placed before the first frame.
        Update();

    }
    // Update is called once per frame
    void Update()
    {
        // Height is twice the window size, capped at 0.07, times note speed: a window of 0.05 at
        // speed 3 gives 0.3.
        mypos.localScale = new Vector3(mypos.localScale.x, Mathf.Min(cUtilityClass.judgementHitWindowSize,0.07f) * 2 * ((noteSpeed)));

        float totalOffset = (-GM.syncOffset - GM.inputOffset);

        mypos.localPosition = new Vector3(0, 0, totalOffset * (noteSpeed) + DepthOffset);

    }
}
