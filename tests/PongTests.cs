/*
 * Drives the Pong mini-game frame by frame at 60 fps. The tests check serving, scoring, the number
 * of balls, the end screen and the return to the main menu, the fail sound and the host's pong
 * command. Open starts a test world, lists four players and builds the scene. Shoot places a ball
 * just in front of a goal so that the following frames score it. RunUntil steps frames until a
 * condition holds and fails the test if it never does.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class PongTests
{
    /// <summary>
    /// Looks up every live Ball again on each call, so the count reflects spawns and removals from
    /// the frames just run.
    /// </summary>
    private static Ball[] Balls()
    {
        return Object.FindObjectsOfType<Ball>();
    }

    // Runs frames until the condition holds, at most the given number.
    private static void RunUntil(System.Func<bool> done, int maxFrames)
    {
        // The condition is checked before each frame, so no frame runs if it already holds. The
        // final assert fails the test when maxFrames frames pass without it holding.
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Engine.Frame(1f / 60f);
        }
        Assert.True(done());
    }

    // Sends a ball into a goal from just in front of it.
    private static void Shoot(Ball ball, float side)
    {
        // side is -1 for the left goal and 1 for the right. With -1 the ball sits at x = -9 and
        // moves at -10 units a second, straight into the left goal.
        ball.transform.localPosition = new Vector3(side * 9f, 0f, 0f);
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(side * 10f, 0f);
    }

    private static PongersGame Open()
    {
        GlobalVariables globals = TestWorld.Start();
        // Players with indices 0 to 3 go into the shared player list before PongScene.Build runs.
        for (int i = 0; i < 4; i++)
        {
            globals.CHPlayerList.Add(new CHPlayer { playerIndex = i });
        }
        return PongScene.Build();
    }

    [Fact]
    public void AGameRunsToAWinnerAndReturnsToTheMainMenu()
    {
        PongersGame game = Open();
        TextMeshProUGUI score1 = game.Player1ScoreText, score2 = game.Player2ScoreText;
        Transform paddle1 = GameObject.Find("Paddle 1").transform, paddle2 = GameObject.Find("Paddle 2").transform;

        // No controller: the first paddle follows the keyboard arrows.
        Input.SetKey(KeyCode.UpArrow, true);
        // After four seconds of holding Up, the paddle must rest at y = 3.75, so its travel stops
        // at that height. No ball may be in play yet, and the serve marker must show.
        Engine.Frames(60 * 4, 1f / 60f);
        Input.SetKey(KeyCode.UpArrow, false);
        Assert.Equal(3.75f, paddle1.localPosition.y);
        Assert.Empty(Balls());
        Assert.True(game.ServeMarker.activeSelf);
        // The first ball must appear within 1.5 s of releasing the key, and the serve marker hides
        // once the ball is in play.
        RunUntil(() => Balls().Length == 1, 90);
        Assert.False(game.ServeMarker.activeSelf);

        // A goal on the left counts for player two, on the right for player one; each adds a ball up to three.
        Engine.Frame(1f / 60f);
        Shoot(Balls()[0], -1f);
        RunUntil(() => score2.text == "1", 10);
        Assert.Equal("0", score1.text);
        Assert.Equal(2, Balls().Length);
        Engine.Frame(1f / 60f);
        Shoot(Balls()[1], 1f);
        RunUntil(() => score1.text == "1", 10);
        Assert.Equal("1", score2.text);
        Assert.Equal(3, Balls().Length);
        Engine.Frame(1f / 60f);
        // The third goal leaves the count at three, because a fourth ball is never added.
        Shoot(Balls()[2], -1f);
        RunUntil(() => score2.text == "2", 10);
        Assert.Equal(3, Balls().Length);

        // The rest plays itself out against the computer's paddle.
        bool cpuMoved = false;
        // Plays up to 300 s and stops as soon as the end screen shows. cpuMoved records whether
        // the second paddle ever left y = 0, which shows that the computer moves it.
        for (int i = 0; i < 60 * 300 && !game.EndScreen.activeSelf; i++)
        {
            Engine.Frame(1f / 60f);
            cpuMoved |= paddle2.localPosition.y != 0f;
        }
        Assert.True(game.EndScreen.activeSelf);
        Assert.True(cpuMoved);
        int p1 = int.Parse(score1.text), p2 = int.Parse(score2.text);
        // The match is to 5, so exactly one side reaches 5. The result text is written from player
        // one's side: Winner when player one has 5.
        Assert.Equal(5, System.Math.Max(p1, p2));
        Assert.True(p1 < 5 || p2 < 5);
        Assert.Equal(p1 == 5 ? "You're\nWinner !" : "You're\nLoser !", game.ResultText.text);
        // Two seconds after the end, no scene has loaded yet and the balls are gone. The main menu
        // must then load within 65 more frames.
        Engine.Frames(60 * 2, 1f / 60f);
        Assert.Null(Engine.UnbuiltScene);
        Assert.Empty(Balls());
        RunUntil(() => Engine.UnbuiltScene == "Main Menu", 65);
    }

    // With the audio started, a goal plays the fail sound of the data folder.
    [Fact]
    public void AGoalPlaysTheFailSoundWhenTheAudioWorks()
    {
        // A new temp folder becomes the data folder through PROGRAM_DATA. The finally block clears
        // the variable and deletes the folder even when an assert fails.
        string data = System.IO.Directory.CreateTempSubdirectory().FullName;
        System.Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
        try
        {
            // The sound file is written before the game opens and before ReloadBass runs.
            System.IO.File.WriteAllBytes(System.IO.Directory.CreateDirectory(data + "/Sounds").FullName + "/gh3_sudden_death.wav", AudioTests.Wav(0.5));
            PongersGame game = Open();
            BassAudioManager audio = new GameObject("Audio").AddComponent<BassAudioManager>();
            audio.ReloadBass();
            RunUntil(() => Balls().Length == 1, 60 * 6);
            Engine.Frame(1f / 60f);
            Shoot(Balls()[0], -1f);
            RunUntil(() => game.Player2ScoreText.text == "1", 10);
            // Single requires the SongFail sample to have exactly one channel, and that channel
            // must be playing after the goal.
            int channel = Assert.Single(AudioEngine.SampleGetChannels(GameAudioManager.GetSoundEffect(SoundID.SongFail).sampleHandle));
            Assert.Equal(PlaybackState.Playing, AudioEngine.IsActive(channel));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
            System.IO.Directory.Delete(data, true);
        }
    }

    // At 4-4 two balls go into the goals on the same frame: the first goal ends the game, the second no longer counts.
    [Fact]
    public void AGoalAfterTheWinningOneDoesNotCount()
    {
        PongersGame game = Open();
        RunUntil(() => Balls().Length == 1, 60 * 6);
        // Odd goals go left and count for player two; even goals go right and count for player
        // one. After eight goals the score is 4-4. Each goal waits until the summed score equals
        // the goal number.
        for (int goals = 1; goals <= 8; goals++)
        {
            Engine.Frame(1f / 60f);
            Shoot(Balls()[0], goals % 2 == 0 ? 1f : -1f);
            RunUntil(() => int.Parse(game.Player1ScoreText.text) + int.Parse(game.Player2ScoreText.text) == goals, 10);
        }
        Assert.Equal("4", game.Player1ScoreText.text);
        // Three balls are on the field at 4-4, because the count stops growing at three.
        Assert.Equal(3, Balls().Length);

        Engine.Frame(1f / 60f);
        // Two balls are sent into opposite goals in the same frame, so both goals fall within the
        // next frames.
        Shoot(Balls()[0], -1f);
        Shoot(Balls()[1], 1f);
        RunUntil(() => game.EndScreen.activeSelf, 10);
        // Ten more frames give the second goal time to register. A total that stays at 9 shows the
        // second goal was not counted.
        Engine.Frames(10, 1f / 60f);

        Assert.Equal(9, int.Parse(game.Player1ScoreText.text) + int.Parse(game.Player2ScoreText.text));
        Assert.Equal(game.Player1ScoreText.text == "5" ? "You're\nWinner !" : "You're\nLoser !", game.ResultText.text);
    }

    [Fact]
    public void TheHostsPongCommandPrintsTheScoresAndTheResult()
    {
        int code = 0;
        string output = GameplayTests.Capture(() => code = Program.Main(new[] { "pong" }));

        Assert.Equal(0, code);
        // The output must end with the score as player one - player two and the result, followed
        // by Main Menu as the last line.
        Assert.Matches("\n(5 - [0-4]: You're Winner !|[0-4] - 5: You're Loser !)\nMain Menu\n$", output);
    }
}
