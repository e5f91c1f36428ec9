/*
 * Build makes every object at the top level of the scene, using Block for the collider objects,
 * Child for parented objects and Text for labels. It returns the PongersGame with its ball prefab,
 * texts and end screen filled in. One loop over the two sides makes the walls, goals and paddles
 * mirrored about the centre.
 */
using TMPro;
using UnityEngine;

// The Pong scene as Unity's scene holds it: a camera, walls (untagged) above and below a 20 x 10 field, goals
// ("Respawn") behind the paddles ("Player"), the serve marker, score and result texts, and the game with its ball
// prefab "Ball". It needs only the game and the stand-ins, so the host's `pong` command can build it too.
public static class PongScene
{
    public static PongersGame Build()
    {
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.clearFlags = CameraClearFlags.SolidColor;
        // side is -1 and then 1. The value -1 gives the bottom wall, the left goal and Paddle 1
        // (the first player); the value 1 gives the top wall, the right goal and Paddle 2.
        for (int side = -1; side <= 1; side += 2)
        {
            Block(side < 0 ? "Bottom Wall" : "Top Wall", "Untagged", new Vector2(0f, side * 5.5f), new Vector2(22f, 1f));
            // Goals are 12 tall, so they span y -6 to 6, the outer edges of both walls, and they
            // sit at x ±10, behind the paddles at ±8.
            Block(side < 0 ? "Left Goal" : "Right Goal", "Respawn", new Vector2(side * 10f, 0f), new Vector2(1f, 12f));
            Paddle paddle = Block(side < 0 ? "Paddle 1" : "Paddle 2", "Player", new Vector2(side * 8f, 0f), new Vector2(0.5f, 2.5f)).AddComponent<Paddle>();
            paddle.useFirstPlayer = side < 0;
            paddle.moveSpeed = 8f;
            paddle.ballSpeed = 6f;
            // With a paddle 2.5 tall, y = 3.75 puts its edge at 3.75 + 1.25 = 5, the inner face of
            // the wall that is centred at 5.5 and is 1 high.
            paddle.minY = -3.75f;
            paddle.maxY = 3.75f;
            paddle.mainCamera = camera;
        }

        GameObject prefab = Engine.Prefab("Ball");
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<CircleCollider2D>().radius = 0.25f;
        Ball ball = prefab.AddComponent<Ball>();
        ball.HorizontalSpeed = 6f;
        ball.VerticalMultiplier = 8f;
        ball.MaxX = 14f;
        ball.MaxY = 8f;
        ball.Sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        ball.maxAttempts = 3;
        // The "Star" child, with its glow and outline renderers, is kept inactive on the prefab.
        ball.placeholder = Child(prefab.transform, "Star");
        ball.glowRenderer = Child(ball.placeholder.transform, "Glow").AddComponent<SpriteRenderer>();
        ball.outlineRenderer = Child(ball.placeholder.transform, "Outline").AddComponent<SpriteRenderer>();
        ball.placeholder.SetActive(false);

        Transform canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
        PongersGame game = new GameObject("Pongers").AddComponent<PongersGame>();
        game.BallPrefab = prefab;
        game.WinScore = 5;
        game.MaxBalls = 3;
        game.ServeMarker = new GameObject("Serve Marker", typeof(SpriteRenderer));
        game.Player1ScoreText = Text(canvas, "Player 1 Score", "0");
        game.Player2ScoreText = Text(canvas, "Player 2 Score", "0");
        game.EndScreen = Child(canvas, "End Screen");
        game.EndScreen.SetActive(false);
        game.ResultText = Text(game.EndScreen.transform, "Result", "");
        return game;
    }

    private static GameObject Block(string name, string tag, Vector2 position, Vector2 size)
    {
        GameObject block = new GameObject(name);
        block.tag = tag;
        // With no parent, the local position is the world position, and the Vector2 becomes a
        // position with z = 0.
        block.transform.localPosition = position;
        block.AddComponent<BoxCollider2D>().size = size;
        return block;
    }

    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the child's local values, so it starts at its parent's origin
        // instead of keeping a world position.
        child.transform.SetParent(parent, false);
        return child;
    }

    private static TextMeshProUGUI Text(Transform parent, string name, string text)
    {
        TextMeshProUGUI label = Child(parent, name).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }
}
