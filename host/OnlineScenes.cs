using TMPro;
using UnityEngine;
using static Parts;

// The online screens: the "Main Menu" scene holds the lobby (the online menu, a slot per player, the setlist, the song
// select and the player selection), the "EndOfSong" scene the results (EndOfSong and a box per player).
public static class OnlineScenes
{
    public static void Register()
    {
        Engine.RegisterScene("Main Menu", BuildMenu);
        Engine.RegisterScene("EndOfSong", BuildResults);
    }

    public static void BuildMenu()
    {
        GameObject canvas = new GameObject("Main Canvas");
        OnlineMenu online = Child<OnlineMenu>(canvas, "OnlineMenu");
        online.latencyText = Child<TextMeshProUGUI>(online.gameObject, "Latency");
        Child<SetlistMenu>(canvas, "Setlist");
        Child<SongSelect>(canvas, "Song Select");
        GameObject selection = Child(canvas, "Player Selection", typeof(PlayerSelectionCanvas));
        for (int i = 0; i < 4; i++)
        {
            PlayerProfileMenu slot = Child(canvas, "Player " + i, typeof(RectTransform), typeof(PlayerProfileMenu)).GetComponent<PlayerProfileMenu>();
            slot.playerIndex = i;
            slot.nameText = Child<TextMeshProUGUI>(slot.gameObject, "Name");
            slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -50f * i);
            Child<PlayerSelectionMenu>(selection, "Player " + i).PlayerIndex = i;
        }
    }

    public static void BuildResults()
    {
        GameObject results = new GameObject("Results");
        results.AddComponent<EndOfSong>();
        for (int i = 0; i < 4; i++)
        {
            PlayerStatsBox box = Child<PlayerStatsBox>(results, "Player " + i);
            box.PlayerIndex = i;
            Set(box, "statusText", Child<TextMeshProUGUI>(box.gameObject, "Status"));
        }
    }
}
