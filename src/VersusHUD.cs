/*
 * Drives a needle that tilts toward the leading player in two-player team versus play, and
 * deactivates itself in Awake for any other mode or when practice is on. Start waits for
 * GameManager's player list and then copies the non-null players into two slots. FixedUpdate
 * rotates the needle from their score gap.
 */
using System.Collections;
using System.Collections.Generic;
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;

public class VersusHUD : MonoBehaviour
{
    private BasePlayer[] _players;

    public Image needleImage;
    public float tiltScale;
    public int maxDistance = 20000;
    Vector3 localVersusEulerRotation;

    private IEnumerator Start()
    {
        var gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
        // Yields one frame at a time until the players array is assigned and non-empty.
        while (gameManager.players == null || gameManager.players.Length == 0)
        {
            yield return null;
        }

        _players = new BasePlayer[2];

        int j = 0;
        for (int i = 0; i < gameManager.players.Length; i++)
        {
            if (gameManager.players[i] != null)
            {
                _players[j++] = gameManager.players[i];
            }
        }
    }

    void FixedUpdate()
    {
        // Nothing happens until Start has filled both slots.
        if (_players == null || _players[0] == null || _players[1] == null)
        {
            return;
        }

        // For example, scores 15000 and 5000 with maxDistance 20000 give 0.5. A gap of 20000 or
        // more clamps to 1, the full tiltScale.
        float versus = Mathf.Clamp(Mathf.Abs(_players[0].score - _players[1].score) / (float)maxDistance, 0, 1);
        localVersusEulerRotation.z = tiltScale * versus;
        // The tilt is negative when the second player leads, and zero on a tie.
        if (_players[1].score > _players[0].score)
        {
            localVersusEulerRotation.z *= -1;
        }

        needleImage.transform.rotation = Quaternion.Euler(0, 0, localVersusEulerRotation.z);
    }

    private void Awake()
    {
        if (GlobalVariables.instance.gameMode is not GameMode.TEAM_VERSUS || GlobalVariables.instance.isPracticeEnabled || GlobalVariables.instance.playMode is not 2)
        {
            gameObject.SetActive(false);
        }
    }
}
