/*
 * Tracks button-sequence cheats and calls a callback when a local player enters one. Registration
 * puts a CheatEntry in the first free slot of cheats and returns that index as the handle for
 * enabling and removal. Update starts WatchCheatInput when a cheat's first key is pressed. The
 * watcher follows the rest of the sequence frame by frame and, when it ends, clears the entry's
 * IsRunning flag and coroutine slot through ClearCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheatManager : MonoBehaviour
{
    public delegate void CheatActivatedHandler(int playerIndex);

    public static CheatManager Instance;

    [SerializeField]
    private List<CheatEntry> cheats;

    /// <summary>
    /// Disabling only stops new watchers from starting; a sequence already in progress can still
    /// complete.
    /// </summary>
    public void SetCheatEnabled(int index, bool value) { cheats[index].IsEnabled = value; }
    public void SetCheatEnabledState(int index, bool value) { cheats[index].IsEnabled = value; }
    /// <summary>
    /// Reuses the first null slot left by removal so other indices stay valid: with slots [A, null,
    /// C] the new cheat gets index 1, with [A, B] it is appended at index 2. A null player lets any
    /// local player trigger it, and keys needs at least one entry because Update reads Keys[0].
    /// </summary>
    public int RegisterCheat(string name, int[] keys, CheatActivatedHandler onActivated, CHPlayer player = null, bool isEnabled = true)
    {
        var index = cheats.IndexOf(null);
        CheatEntry entry = new CheatEntry
        {
            Name = name,
            OnActivated = onActivated,
            Keys = keys,
            IsEnabled = isEnabled,
            Player = player,
        };
        if (index == -1) { index = cheats.Count; entry.Index = index; cheats.Add(entry); }
        else { entry.Index = index; cheats[index] = entry; }
        return index;
    }
    public void SetCheatEnabledValue(int index, bool value) { cheats[index].IsEnabled = value; }
    private void Awake()
    {
        // A second instance removes only this component and leaves the first one as Instance.
        if (Instance != null) { Destroy(this); return; }
        cheats = new List<CheatEntry>();
        Instance = this;
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        foreach (CHPlayer player in GlobalVariables.instance.CHPlayerList)
        {
            // A null playerProfile counts as local; only profiles marked remote are skipped.
            if (player.isPlaying && (player.playerProfile == null || !player.playerProfile.isRemotePlayer))
            {
                foreach (CheatEntry cheat in cheats)
                {
                    if (cheat == null) { continue; }
                    if (cheat.Player != null && player.playerIndex != cheat.Player.playerIndex) { continue; }
                    if (!cheat.IsEnabled) { continue; }
                    // IsRunning belongs to the cheat, not the player, so while one player's
                    // watcher runs no other player can start the same cheat.
                    if (cheat.IsRunning) { continue; }

                    if (player.rewiredPlayer.GetButtonDown(cheat.Keys[0]))
                    {
                        cheat.IsRunning = true;
                        // The watcher receives Coroutines.Count before the Add, which is the
                        // position its handle will occupy, so it can null its own slot later.
                        cheat.Coroutines.Add(StartCoroutine(WatchCheatInput(player, cheat, cheat.Coroutines.Count)));
                    }
                }
            }
        }
    }
    public void RemoveCheat(int index)
    {
        // Indexes past the end and already removed slots are ignored.
        if (cheats == null || index > cheats.Count - 1 || cheats[index] == null) { return; }

        foreach (var coroutine in cheats[index].Coroutines)
            if (coroutine != null) { StopCoroutine(coroutine); }
        // Nulling instead of removing keeps later indices stable and frees the slot for the next
        // registration.
        cheats[index] = null;
    }
    public int RegisterCheatSlot(string name, int[] keys, CheatActivatedHandler onActivated, CHPlayer player = null, bool isEnabled = true)
    {
        var index = cheats.IndexOf(null);
        CheatEntry entry = new CheatEntry
        {
            Name = name,
            OnActivated = onActivated,
            Keys = keys,
            IsEnabled = isEnabled,
            Player = player,
        };
        if (index == -1) { index = cheats.Count; entry.Index = index; cheats.Add(entry); }
        else { entry.Index = index; cheats[index] = entry; }
        return index;
    }
    /// <summary>
    /// StartCoroutine runs this up to its first yield in the same frame, so the press Update saw
    /// also moves keyIndex to 1, and a one-key cheat fires at once. With keys {3, 5, 7}, pressing 5
    /// and then 7 on later frames makes keyIndex 3, equal to the length, and calls OnActivated.
    /// There is no time limit between presses.
    /// </summary>
    private IEnumerator WatchCheatInput(CHPlayer player, CheatEntry cheat, int coIndex)
    {
        int keyIndex = 0;

        while (true)
        {
            if (player.rewiredPlayer.GetButtonDown(cheat.Keys[keyIndex]))
            {
                if (++keyIndex == cheat.Keys.Length)
                {
                    cheat.OnActivated(player.playerIndex);
                    cheat.ClearCoroutine(coIndex);
                    yield break;
                }
            }
            else if (player.rewiredPlayer.GetAnyButtonDown())
            {
                cheat.ClearCoroutine(coIndex);
                yield break;
            }
            yield return null;
        }
    }
    public int RegisterCheatEntry(string name, int[] keys, CheatActivatedHandler onActivated, CHPlayer player = null, bool isEnabled = true)
    {
        var index = cheats.IndexOf(null);
        CheatEntry entry = new CheatEntry
        {
            Name = name,
            OnActivated = onActivated,
            Keys = keys,
            IsEnabled = isEnabled,
            Player = player,
        };
        if (index == -1) { index = cheats.Count; entry.Index = index; cheats.Add(entry); }
        else { entry.Index = index; cheats[index] = entry; }
        return index;
    }

    public void RemoveCheatEntry(int index)
    {
        if (cheats == null || index > cheats.Count - 1 || cheats[index] == null) { return; }

        foreach (var coroutine in cheats[index].Coroutines)
            if (coroutine != null) { StopCoroutine(coroutine); }
        cheats[index] = null;
    }
    public int AddCheatEntry(string name, int[] keys, CheatActivatedHandler onActivated, CHPlayer player = null, bool isEnabled = true)
    {
        var index = cheats.IndexOf(null);
        CheatEntry entry = new CheatEntry
        {
            Name = name,
            OnActivated = onActivated,
            Keys = keys,
            IsEnabled = isEnabled,
            Player = player,
        };
        if (index == -1) { index = cheats.Count; entry.Index = index; cheats.Add(entry); }
        else { entry.Index = index; cheats[index] = entry; }
        return index;
    }

    private class CheatEntry
    {
        public string Name;
        public CheatActivatedHandler OnActivated;
        public int[] Keys;
        public bool IsEnabled;
        public CHPlayer Player;
        public bool IsRunning;
        public int Index;
        public List<Coroutine> Coroutines = new List<Coroutine>();

        public void ClearCoroutine(int index)
        {
            // Nulling keeps the coIndex values of other watchers pointing at their own handles,
            // and clearing IsRunning lets Update start the cheat again.
            if (index < Coroutines.Count) Coroutines[index] = null;
            IsRunning = false;
        }
    }
}
