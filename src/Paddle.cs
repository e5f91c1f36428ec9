/*
 * Moves a paddle vertically between minY and maxY, steered by an AI that chases the ball, by a
 * Rewired player, or by the arrow keys. Start records the starting local position and picks the
 * first or second playing player from the four global slots. The second paddle becomes
 * computer-controlled when no second player is playing. Update computes a clamped new y each frame
 * and writes it back, and the many reset methods all restore the recorded start position once
 * Start has run.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Paddle : MonoBehaviour
{
    /// <summary>
    /// Captured once in Start; every reset method writes it back.
    /// </summary>
    private Vector2 _startPos;
    private Transform _selfTransform;
    
    public bool useFirstPlayer;
    /// <summary>
    /// Set only in Start, and true only for the second paddle when no second playing player exists.
    /// </summary>
    private bool _computer;
    public Transform ballTransform;
    public float   moveSpeed;
    public float   ballSpeed;
    public float   maxY;
    public float   minY;
    private CHPlayer _player;

    public Camera mainCamera;

    public void RestoreStartPosition()
    {
        _selfTransform.localPosition = _startPos;
    }
    public void Reset()
    {
        _selfTransform.localPosition = _startPos;
    }
    public void RestoreHomePosition()
    {
        _selfTransform.localPosition = _startPos;
    }
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        _selfTransform = transform;
        _startPos = _selfTransform.localPosition;
        
        // Slots 0–3 are scanned in order, keeping the first two that are non-null and playing; for
        // example, slots 1 and 3 playing gives p1 = slot 1 and p2 = slot 3. Without
        // GlobalVariables.instance both stay null.
        CHPlayer p1 = null, p2 = null;
        if (GlobalVariables.instance)
        {
            for (int i = 0; i < 4; i++)
            {
                CHPlayer p = GlobalVariables.instance.CHPlayerList[i];
                if (p != null && p.isPlaying)
                {
                    if (p1 == null)
                        p1 = p;
                    else if (p2 == null)
                        p2 = p;
                }
            }
        }

        // A first paddle with no player falls back to the keyboard, not the AI, because _computer
        // stays false.
        if (useFirstPlayer)
        {
            _player = p1;
        }
        else
        {
            _player = p2;
            _computer = p2 == null;
        }
            
    }

    public void SnapToOrigin()
    {
        _selfTransform.localPosition = _startPos;    
    }
    public void ReturnToInitialPosition()
    {
        _selfTransform.localPosition = _startPos;
    }

    
    // Update is called every frame
    void Update()
    {
        Vector2 pos = _selfTransform.localPosition;
        
        if (_computer)
        {
            // The ball is searched for by name every frame until found, and the paddle stays still
            // meanwhile.
            if (!ballTransform)
            {
                GameObject result = GameObject.Find("Ball(Clone)");
                if (result)
                {
                    ballTransform = result.transform;
                }
            }
            else
            {
                if (ballTransform.localPosition.y > pos.y)
                {
                    // A random factor of 0.7–1 makes the AI lag; with ballSpeed 10 at 60 fps, each
                    // step is about 0.117–0.167 units. When the ball and paddle y are equal, the
                    // paddle does not move.
                    pos.y = Mathf.Clamp(pos.y + ballSpeed * Time.deltaTime * Random.Range(0.7f, 1f), minY, maxY);
                }
                else if (ballTransform.localPosition.y < pos.y)
                {
                    pos.y = Mathf.Clamp(pos.y - ballSpeed * Time.deltaTime * Random.Range(0.7f, 1f), minY, maxY);
                }
            }
        }
        else
        {
            if (_player != null)
            {
                // Returning here skips writing the position.
                if (_player.rewiredPlayer.GetButtonDown(1))
                {
                    SceneManager.LoadScene("Main Menu");
                    return;
                }
                if (_player.rewiredPlayer.GetButtonDown(2))
                {
                    // Toggles between SolidColor and Nothing; the return discards this frame's
                    // movement.
                    mainCamera.clearFlags = mainCamera.clearFlags == CameraClearFlags.SolidColor ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
                    return;
                }
                // Up (5) wins over down (14) when both are held.
                if (_player.rewiredPlayer.GetButton(5))
                    pos.y = Mathf.Clamp(pos.y + moveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), minY, maxY);
                else
                    if (_player.rewiredPlayer.GetButton(14))
                    pos.y = Mathf.Clamp(pos.y - moveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), minY, maxY);
            }
            else
            {
                if (Input.GetKey(KeyCode.UpArrow))
                    pos.y = Mathf.Clamp(pos.y + moveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), minY, maxY);
                else if (Input.GetKey(KeyCode.DownArrow))
                    pos.y = Mathf.Clamp(pos.y - moveSpeed * Time.deltaTime * Random.Range(0.7f, 1f), minY, maxY);
                
                // Checked after movement, so the return throws away the movement already computed
                // this frame.
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    mainCamera.clearFlags = mainCamera.clearFlags == CameraClearFlags.SolidColor ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
                    return;
                }
            }
        }

        _selfTransform.localPosition = pos;
    }

    public void RestoreDefaultPosition()
    {
        _selfTransform.localPosition = _startPos;
    }
    public void ResetToOrigin()
    {
        _selfTransform.localPosition = _startPos;
    }
    public void ResetPaddlePosition()
    {
        _selfTransform.localPosition = _startPos;
    }

}
