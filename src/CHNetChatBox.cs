/*
 * Keeps a rolling log of up to 50 color-tagged rich-text lines, dropping the oldest when a new
 * line overflows it, and echoes each message to the Unity log. Player messages are prefixed with
 * the player's name, or "?" when there is no profile, and shown in white.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CHNetChatBox
{
    public const int MaxLines = 50;

    public static readonly List<string> lines = new List<string>();

    public static void AddMessage(string message, string color, bool localize)
    {
        string text = localize && Localization.Instance != null ? Localization.Instance.TranslateText(message) : message;
        lines.Add("<color=#" + color + ">" + text + "</color>");
        if (lines.Count > MaxLines)
        {
            lines.RemoveAt(0);
        }
        Debug.Log(text);
    }

    public static void AddPlayerMessage(int playerIndex, string text)
    {
        CHPlayer player = GlobalVariables.instance.CHPlayerList[playerIndex];
        AddMessage((player.playerProfile != null ? player.playerProfile.playerName.CurrentValueNoTags : "?") + ": " + text, "FFFFFF", false);
    }

    public static void Clear()
    {
        lines.Clear();
    }
}
