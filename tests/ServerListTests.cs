/*
 * Starts a GameServer on loopback and points the server list at its port. It then builds a
 * ServerListMenu along with the child objects the menu reads, and steps frames while the server
 * answers until loading ends. The test checks that the single server fills exactly one row with
 * its name, icons, counts and mode. Dispose deactivates the list before stopping the server.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The server list on the stand-in engine, asking the server stand-in on loopback.
public class ServerListTests : IDisposable
{
    private readonly GameServer server = new GameServer { name = "Loopback", password = "secret" };

    private GameObject list;

    public ServerListTests()
    {
        // Start(0) must succeed, and the port actually used is read back later through
        // server.Port.
        Assert.True(server.Start(0));
    }

    public void Dispose()
    {
        list?.SetActive(false);
        server.Stop();
    }

    // A row: name, joinable and password icons, players, spectators and mode, as ServerListMenu reads them.
    private static GameObject Row(GameObject list, int index)
    {
        GameObject row = Parts.Child(list, "Row " + index);
        Parts.Child(row, "Name", typeof(ScrollingText));
        Parts.Child<Image>(row, "Joinable");
        Parts.Child<Image>(row, "Password");
        foreach (string column in new[] { "Players", "Spectators", "Mode" })
        {
            Parts.Child<TextMeshProUGUI>(row, column);
        }
        return row;
    }

    [Fact]
    public void TheServerListFindsTheServerOnLoopbackAndShowsItsEntryOnce()
    {
        Boot.Start(null).serverListAddress = "127.0.0.1:" + server.Port;
        list = new GameObject("Server List");
        // The list stays inactive while its references are filled in, and it is switched on only
        // once all of them are in place.
        list.SetActive(false);
        ServerListMenu menu = list.AddComponent<ServerListMenu>();
        GameObject[] rows = { Row(list, 0), Row(list, 1) };
        GameObject loading = Parts.Child(list, "Loading");
        // Parts.Set fills the menu's fields by their names as they stand. The six sort icons are
        // plain child objects.
        Parts.Set(menu, "itemObjects", rows);
        Parts.Set(menu, "thisSelection", Parts.Child(list, "Selection").transform);
        Parts.Set(menu, "loadIcon", loading);
        Parts.Set(menu, "sortOrderIcons", Enumerable.Range(0, 6).Select(i => Parts.Child(list, "Sort " + i)).ToArray());
        Parts.Set(menu, "onlineMenu", Parts.Child<OnlineMenu>(list, "Online Menu"));
        Parts.Set(menu, "serverDetails", Parts.Child<ServerDetails>(list, "Details"));
        menu.statusText = Parts.Child<TextMeshProUGUI>(list, "Status");
        list.SetActive(true);

        // The three queries go out 2 s apart; the list is done when the loading icon goes (at most 5 s of real time).
        Stopwatch watch = Stopwatch.StartNew();
        // Each pass lets the server answer, runs one frame and sleeps 1 ms. The frameCount check
        // keeps the loop going through the first frames even while the icon is still off.
        while ((loading.activeSelf || Time.frameCount < 2) && watch.ElapsedMilliseconds < 5000)
        {
            server.Poll();
            Engine.Frame(1f / 60f);
            Thread.Sleep(1);
        }

        Assert.False(loading.activeSelf);
        Assert.True(rows[0].activeSelf);
        // One server fills row 0 only, so row 1 stays hidden.
        Assert.False(rows[1].activeSelf);
        Transform row = rows[0].transform;
        Assert.Equal("Loopback", row.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        // Children 1 and 2 are the joinable and password icons, and both show for this server.
        Assert.True(row.GetChild(1).gameObject.activeSelf);
        Assert.True(row.GetChild(2).gameObject.activeSelf);
        // Children 3 to 5 hold players, spectators and mode: 0 of 4 for each count, in Quickplay.
        Assert.Equal(new[] { "0/4", "0/4", "Quickplay" }, Enumerable.Range(3, 3).Select(i => row.GetChild(i).GetComponent<TextMeshProUGUI>().text));
        Assert.Equal("", menu.statusText.text);
    }
}
