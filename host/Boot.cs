using System.Collections.Generic;
using Rewired;
using StrikeCore;
using UnityEngine;
using ControllerType = StrikeCore.ControllerType;

// What the game's first scene leaves for every other one: the global objects (kept across scene loads) and the four
// player slots, the first `profiles.Length` of them playing.
public static class Boot
{
    // The MIDI drum kit's custom controller (the Rewired Input Manager's data): the drum action each axis feeds, as
    // DrumsPlayer reads a velocity device (red 1, yellow 2, blue 3, green 0, cymbals 37 to 39, kick 4), start pauses (16)
    // and select is star power (7).
    private static readonly Dictionary<string, int> DrumKit = new Dictionary<string, int>
    {
        { "Snare", 1 }, { "Tom1", 2 }, { "Tom2", 3 }, { "Tom3", 0 }, { "Cymbal1", 37 }, { "Cymbal2", 38 }, { "Cymbal3", 39 },
        { "Kick", 4 }, { "StartPad", 16 }, { "SelectPad", 7 }
    };

    public static GlobalVariables Start(SongEntry song, params PlayerProfile[] profiles)
    {
        Engine.Reset();
        GlobalVariables globals = Kept<GlobalVariables>("Global Variables");
        Kept<BassAudioManager>("Audio");
        Kept<CHNetManager>("Network");
        Kept<Localization>("Localization");
        Kept<FadeBehaviour>("Fade");
        Kept<DiscordController>("Discord");
        Kept<MIDIInputManager>("MIDI");
        ReInput.controllers.customControllerMaps[1] = DrumKit;
        globals.trackMetaData = song;
        globals.CHPlayerList = new List<CHPlayer>();
        for (int i = 0; i < 4; i++)
        {
            bool playing = i < profiles.Length;
            globals.CHPlayerList.Add(new CHPlayer
            {
                playerIndex = i,
                playerProfile = playing ? profiles[i] : null,
                rewiredPlayer = playing ? ReInput.players.GetPlayer(i) : null
            });
        }
        globals.playerCount = profiles.Length;
        globals.menuPlayer = globals.CHPlayerList[0];
        GameplayScene.Register();
        return globals;
    }

    public static PlayerProfile Profile(Instrument instrument, Difficulty difficulty, bool bot)
    {
        PlayerProfile profile = new PlayerProfile { instrument = instrument, difficulty = difficulty, isBot = new BoolGameSetting(null, "bot", bot) };
        profile.controllerType.CurrentValue = (int)(instrument >= Instrument.GHLGuitar ? ControllerType.GHL
            : instrument == Instrument.Drums ? ControllerType.Drums : instrument == Instrument.ProDrums ? ControllerType.ProDrums : ControllerType.Guitar);
        return profile;
    }

    private static T Kept<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }
}
