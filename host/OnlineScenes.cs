using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Parts;

// The online screens. The lobby outlives the scenes (online states change before their scene loads): the kept "Main
// Canvas" holds the online menu and a slot per player. The "Main Menu" scene holds the server list, the setlist, the
// song select and the player selection; the "EndOfSong" scene the results (EndOfSong and a box per player).
public static class OnlineScenes
{
    public static void Register()
    {
        GameObject canvas = new GameObject("Main Canvas");
        Object.DontDestroyOnLoad(canvas);
        OnlineMenu online = Child<OnlineMenu>(canvas, "OnlineMenu");
        online.latencyText = Child<TextMeshProUGUI>(online.gameObject, "Latency");
        for (int i = 0; i < 4; i++)
        {
            PlayerProfileMenu slot = Child(canvas, "Player " + i, typeof(RectTransform), typeof(PlayerProfileMenu)).GetComponent<PlayerProfileMenu>();
            slot.playerIndex = i;
            slot.nameText = Child<TextMeshProUGUI>(slot.gameObject, "Name");
            slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -50f * i);
        }
        Engine.RegisterScene("Main Menu", BuildMenu);
        Engine.RegisterScene("EndOfSong", BuildResults);
    }

    public static void BuildMenu()
    {
        GameObject menu = new GameObject("Menu");
        ServerList(menu, Object.FindObjectOfType<OnlineMenu>());
        Child<SetlistMenu>(menu, "Setlist");
        Child<SongSelect>(menu, "Song Select");
        GameObject selection = Child(menu, "Player Selection", typeof(PlayerSelectionCanvas));
        for (int i = 0; i < 4; i++)
        {
            Child<PlayerSelectionMenu>(selection, "Player " + i).PlayerIndex = i;
        }
    }

    // Closed until shown: a row per server with its six columns (name, joinable and password icons, players, spectators,
    // mode), the selection, the loading icon, a sort icon per column and the join panel.
    private static void ServerList(GameObject parent, OnlineMenu online)
    {
        GameObject list = Child(parent, "Server List");
        list.SetActive(false);
        ServerListMenu menu = list.AddComponent<ServerListMenu>();
        GameObject[] rows = new GameObject[8];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = Child(list, "Row " + i);
            Child(rows[i], "Name", typeof(ScrollingText));
            Child<Image>(rows[i], "Joinable");
            Child<Image>(rows[i], "Password");
            Child<TextMeshProUGUI>(rows[i], "Players");
            Child<TextMeshProUGUI>(rows[i], "Spectators");
            Child<TextMeshProUGUI>(rows[i], "Mode");
        }
        Set(menu, "itemObjects", rows);
        Set(menu, "thisSelection", Child(list, "Selection").transform);
        Set(menu, "loadIcon", Child(list, "Loading"));
        Set(menu, "sortOrderIcons", new[] { "Name", "Joinable", "Password", "Players", "Spectators", "Mode" }.Select(column => Child(list, "Sort " + column)).ToArray());
        Set(menu, "onlineMenu", online);
        GameObject details = Child(parent, "Server Details", typeof(ServerDetails));
        details.SetActive(false);
        Set(menu, "serverDetails", details.GetComponent<ServerDetails>());
        menu.statusText = Child<TextMeshProUGUI>(list, "Status");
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
