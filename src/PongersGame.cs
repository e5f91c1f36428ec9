/*
 * Runs a Pong-style match. At start, a marker spins and shrinks for two seconds after a
 * three-second wait, and then the first ball is spawned. Each PlayerScored call updates that
 * side's score text. It then either spawns another ball or, once a side reaches WinScore, shows
 * the result and end screen and loads the main menu three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class PongersGame : MonoBehaviour
{
    private List<GameObject> balls = new(100);
    public GameObject BallPrefab;
    public TextMeshProUGUI Player1ScoreText;

    void Start()
    {
        StartCoroutine(ShrinkRoutine());
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
    }

    public TextMeshProUGUI Player2ScoreText;
    public TextMeshProUGUI ResultText;

    void ClearBalls()
    {
        for (int i = 0; i < balls.Count; i++) Destroy(balls[i]);
        balls.Clear();
    }

    public int WinScore;
    int player1Score;
    int player2Score;

    public void PlayerScored(bool playerOne)
    {
        // After either score reaches WinScore, later calls are ignored, so the quit routine starts
        // only once.
        if (player1Score >= WinScore || player2Score >= WinScore) return;
        if (playerOne)
        {
            player1Score = Mathf.Clamp(player1Score + 1, 0, WinScore);
            Player1ScoreText.text = player1Score.ToString();
        }
        else
        {
            player2Score = Mathf.Clamp(player2Score + 1, 0, WinScore);
            Player2ScoreText.text = player2Score.ToString();
        }

        bool gameOver = false;
        if (player1Score >= WinScore)
        {
            gameOver = true;
            ResultText.text = "You're\nWinner !";
        }
        else if (player2Score >= WinScore)
        {
            gameOver = true;
            ResultText.text = "You're\nLoser !";
        }

        // This class never removes a ball after a point, so each point adds one more ball until
        // MaxBalls is reached.
        if (gameOver) StartCoroutine(QuitToMenuRoutine());else SpawnBall();
    }

    public GameObject ServeMarker;

    public int MaxBalls;
    int ballCount;

    private void SpawnBall()
    {
        if (ballCount >= MaxBalls) return;
        balls.Add(Instantiate(BallPrefab));
        // ballCount and balls.Count grow together, so before the increment the index ballCount
        // points at the ball just added.
        balls[ballCount++].GetComponent<Ball>().Game = this;
    }

    public GameObject EndScreen;

    IEnumerator ShrinkRoutine()
    {
        float elapsed = 0;
        ServeMarker.SetActive(true);

        yield return new WaitForSeconds(3);
        while (elapsed < 2)
        {
            // The angle added each frame grows with elapsed, so the spin speeds up. The scale
            // falls from 1 to 0.5 at one second and nears 0 at two seconds.
            ServeMarker.transform.Rotate(Vector3.forward, elapsed * 1.5f * 360);
            ServeMarker.transform.localScale = new Vector2(1 - elapsed / 2, 1 - elapsed / 2);
            elapsed += Time.deltaTime;
            yield return null;
        }

        ServeMarker.SetActive(false);
        SpawnBall();
    }

    IEnumerator QuitToMenuRoutine()
    {
        ClearBalls();
        EndScreen.SetActive(true);
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("Main Menu");
    }
}
