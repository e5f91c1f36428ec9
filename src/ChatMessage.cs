/*
 * Chat line sent over the network: the sender's player index as an int, then the text as a string,
 * read back in the same order.
 */
using LiteNetLib.Utils;

public class ChatMessage : INetMessage
{
    public int playerIndex;

    public string text = "";

    public EventCode Code => EventCode.Chat;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(playerIndex);
        writer.Put(text);
    }

    public void Deserialize(NetDataReader reader)
    {
        playerIndex = reader.GetInt();
        text = reader.GetString();
    }
}
