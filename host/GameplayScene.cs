/*
 * Register runs once and prepares what every gameplay scene needs. It hands Build over as the
 * scene's builder, makes the beat line prefab, has Highway make the note prefabs, then makes
 * twelve player prefabs under their resource paths. Build lays out one scene tree, and its helpers
 * StarMeter, Practice and PauseMenu each return a part that Build wires into GameManager.
 * Parts.Set is given field names as strings, so each name must match a field on its target.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Parts;

// The "Gameplay" scene: the "Game Manager" object with its components and references, the HUD, the pause menu and
// the practice panel; and the prefabs it loads: a player per player count, and the beat line.
public static class GameplayScene
{
    public static void Register()
    {
        Engine.RegisterScene("Gameplay", Build);
        GameObject beatline = Engine.Prefab("Beatline");
        // The beat line prefab gets only a SpriteRenderer and is stored under the same Notes path
        // as the sustain prefabs that Highway.Register stores.
        beatline.AddComponent<SpriteRenderer>();
        Engine.RegisterResource("Prefabs/Gameplay/Notes/Beatline", beatline);
        // This must stay ahead of the loop. Each PlayerPrefab calls Highway.Add, which copies the
        // note and lane prefabs that this call stores in Highway's static fields, and before this
        // call they are still null.
        Highway.Register();
        // Each count from 1 to 4 registers three prefabs, such as "Prefabs/Gameplay/Players/Drums
        // Player 3", twelve in all, each built from scratch as a separate object.
        for (int count = 1; count <= 4; count++)
        {
            Engine.RegisterResource("Prefabs/Gameplay/Players/Guitar Player " + count, PlayerPrefab<GuitarPlayer>("Guitar Player " + count));
            Engine.RegisterResource("Prefabs/Gameplay/Players/GHL Player " + count, PlayerPrefab<GHLPlayer>("GHL Player " + count));
            Engine.RegisterResource("Prefabs/Gameplay/Players/Drums Player " + count, PlayerPrefab<DrumsPlayer>("Drums Player " + count));
        }
    }

    public static void Build()
    {
        GameObject scene = new GameObject("Gameplay");
        // The root stays inactive while its tree is filled and is switched on only at the end. By
        // Unity's rules for inactive hierarchies, the components below do not wake up until every
        // reference set here is in place.
        scene.SetActive(false);
        GameObject root = Child(scene, "Game Manager", typeof(GameManager), typeof(ScoreManager));
        GameManager game = root.GetComponent<GameManager>();
        GameObject hud = Child(scene, "HUD", typeof(SongProgress));
        StarProgress stars = StarMeter(hud);
        SongProgress progress = hud.GetComponent<SongProgress>();
        progress.fillTransform = Child(hud, "Progress Fill", typeof(SpriteRenderer)).transform;
        progress.knobTransform = Child(hud, "Progress Knob").transform;
        Child(hud, "Spectator Count", typeof(TextMeshProUGUI), typeof(SpectatorCount));
        VersusHUD versus = Child<VersusHUD>(hud, "Versus");
        versus.needleImage = Child<Image>(hud, "Needle");
        versus.tiltScale = 30f;
        // ScoreManager and GameManager are given the same StarProgress instance, the one StarMeter
        // built under the HUD.
        Set(root.GetComponent<ScoreManager>(), "starProgress", stars);
        Set(game, "starProgress", stars);
        Set(game, "backgroundImage", Child<Image>(scene, "Background"));
        Set(game, "musicVideo", Child(scene, "Music Video", typeof(Image), typeof(VideoPlayer), typeof(MusicVideo)).GetComponent<MusicVideo>());
        Set(game, "FPSText", Child(scene, "FPS Text"));
        game.practiceOverlay = Child(scene, "Practice Overlay");
        // The overlay starts hidden, but its PracticeSectionMenu is still added and tied to the
        // game while it is inactive.
        game.practiceOverlay.SetActive(false);
        game.practiceOverlay.AddComponent<PracticeSectionMenu>().Game = game;
        game.lyricDisplay = Child<LyricDisplay>(scene, "Lyrics");
        Set(game.lyricDisplay, "lyricText", Child<TextMeshProUGUI>(game.lyricDisplay.gameObject, "Text"));
        // Practice has to be built first, because PauseMenu takes the PracticeUI it returns and
        // hands it to the pause menu as well.
        PracticeUI practice = Practice(scene, game);
        Set(game, "practiceUI", practice);
        Set(game, "pauseMenu", PauseMenu(scene, game, practice));
        scene.SetActive(true);
    }

    private static StarProgress StarMeter(GameObject hud)
    {
        StarProgress stars = Child<StarProgress>(hud, "Star Progress");
        GameObject meter = stars.gameObject;
        stars.BarTransform = Child(meter, "Bar", typeof(SpriteRenderer)).transform;
        stars.starparticleTransform = Child(meter, "Particles").transform;
        Set(stars, "starParticles", stars.starparticleTransform.gameObject.AddComponent<ParticleSystem>());
        stars.HeadRenderer = Child<SpriteRenderer>(meter, "Head");
        stars.TailRenderer = Child<SpriteRenderer>(meter, "Tail");
        // StarMeter makes one blank frame per entry of StarProgress.StepMultipliers, so the frame
        // array and the multiplier array have the same length.
        stars.Frames = new Sprite[StarProgress.StepMultipliers.Length];
        for (int i = 0; i < stars.Frames.Length; i++)
        {
            stars.Frames[i] = new Sprite();
        }
        return stars;
    }

    private static PracticeUI Practice(GameObject scene, GameManager game)
    {
        PracticeUI practice = Child<PracticeUI>(scene, "Practice");
        PracticeSectionDisplay sections = Child<PracticeSectionDisplay>(practice.gameObject, "Section");
        Set(sections, "sectionDisplay", Child<TextMeshProUGUI>(sections.gameObject, "Text"));
        Set(sections, "gameManager", game);
        // The row is a prefab, not a scene child. PracticeUI gets it as elementRowPrefab, with an
        // Image and two texts named Label and Value.
        GameObject row = Engine.Prefab("Practice Row");
        row.AddComponent<Image>();
        Child<TextMeshProUGUI>(row, "Label");
        Child<TextMeshProUGUI>(row, "Value");
        Set(practice, "gameManager", game);
        Set(practice, "elementRowPrefab", row);
        Set(practice, "sectionDisplay", sections);
        return practice;
    }

    private static GameObject PauseMenu(GameObject scene, GameManager game, PracticeUI practice)
    {
        GameObject menu = Child(scene, "Pause Menu");
        menu.SetActive(false);
        PauseMenu pause = menu.AddComponent<PauseMenu>();
        pause.Game = game;
        // The two settings menus hang off the scene rather than the pause menu object, so hiding
        // the menu does not hide them, and each starts inactive on its own.
        pause.InGameSettings = Child<InGameSettingsMenu>(scene, "Options");
        pause.SongSettings = Child<SongSettingsMenu>(scene, "Song Settings");
        pause.InGameSettings.gameObject.SetActive(false);
        pause.SongSettings.gameObject.SetActive(false);
        // Each menu mode gets its own list of labels: seven for the normal pause, ten in practice,
        // five for setlists and for multiplayer quickplay, six for the host and three for a
        // client.
        pause.menuStrings = new[] { "Resume", "Restart", "Practice", "New Song", "Song Settings", "Options", "Quit" };
        Set(pause, "practiceMenuStrings", new[] { "Resume", "Restart Section", "New Section", "Set A Position", "Set B Position", "Clear A/B", "Quickplay", "Song Settings", "Options", "Quit" });
        Set(pause, "setlistStrings", new[] { "Resume", "Restart", "Skip Song", "Options", "Quit" });
        Set(pause, "quickplayMultiplayer", new[] { "Resume", "Restart", "New Song", "Options", "Quit" });
        Set(pause, "hostStrings", new[] { "Resume", "Restart", "Skip Song", "End Setlist", "Options", "Quit" });
        Set(pause, "clientStrings", new[] { "Resume", "Options", "Quit" });
        // Each string names both the child text object and the pause menu field it is set into, so
        // renaming one means renaming the other to match.
        foreach (string text in new[] { "APosText", "BPosText", "pausedText", "scoreWarning", "currentSectionName", "currentSectionTitle" })
        {
            Set(pause, text, Child<TextMeshProUGUI>(menu, text));
        }
        ConfirmationMenu confirm = Child<ConfirmationMenu>(menu, "Confirm");
        Set(confirm, "messageText", Child<TextMeshProUGUI>(confirm.gameObject, "Message"));
        Set(pause, "confirmMenu", confirm);
        Set(pause, "songDetails", Child<SongDetails>(menu, "Song Details"));
        Set(pause, "fader", Child<CanvasFader>(menu, "Fader"));
        Set(pause, "persistantElementsFader", Child<CanvasFader>(scene, "Persistent Elements"));
        Set(pause, "practiceUI", practice);
        // This is an empty array rather than null, so the field holds zero icons.
        Set(pause, "seekNavIconObjs", new GameObject[0]);
        return menu;
    }

    private static GameObject PlayerPrefab<T>(string name) where T : BasePlayer
    {
        GameObject prefab = Engine.Prefab(name);
        prefab.tag = "Player";
        BasePlayer player = prefab.AddComponent<T>();
        // The highway is added right after the player component, since Highway.Add hands that
        // player to the renderer, fader and neck it creates.
        Highway.Add(prefab, player);
        Camera camera = Child<Camera>(prefab, "Camera");
        // Only drums players get a CameraShake, added to the prefab's own camera and set as
        // trackShaker; guitar and GHL prefabs leave that camera without one.
        if (player is DrumsPlayer)
        {
            Set(player, "trackShaker", camera.gameObject.AddComponent<CameraShake>());
        }
        SoloCounter solo = Child<SoloCounter>(prefab, "Solo Counter");
        solo.Player = player;
        Set(solo, "textObject", Child<Text>(solo.gameObject, "Text"));
        Set(solo, "Solo_HUD", Child<Image>(solo.gameObject, "Solo HUD"));
        Countdown countdown = Child<Countdown>(prefab, "Countdown");
        Set(countdown, "player", player);
        Set(countdown, "fill", Child<Image>(countdown.gameObject, "Fill"));
        Set(countdown, "timerImage", Child<Image>(countdown.gameObject, "Timer"));
        Set(countdown, "timerText", Child<TextMeshProUGUI>(countdown.gameObject, "Text"));
        return prefab;
    }
}
