/*
 * Finds servers by sending a query as an unconnected message to each stored address and collecting
 * the replies. SendBroadcast starts the client if needed and sends the event code byte followed by
 * the query body. Replies arrive only while ReceiveResponses polls, which calls OnServerEntry for
 * each one. Each ServerInfo reply is parsed and merged into the list by relay key, so a repeat
 * answer replaces the earlier entry.
 */
using System.Collections.Generic;
using System.Net;
using LiteNetLib;
using LiteNetLib.Utils;

public class ServerBrowser
{
    public const int DefaultPort = 9050;

    private readonly List<IPEndPoint> addresses = new List<IPEndPoint>();

    private readonly List<ServerEntry> servers = new List<ServerEntry>();

    private readonly ServerQuery query = new ServerQuery();

    private readonly NetDataWriter writer = new NetDataWriter();

    private readonly EventBasedNetListener listener = new EventBasedNetListener();

    private readonly NetClient client;

    public ServerBrowser()
    {
        listener.NetworkReceiveUnconnectedEvent += OnServerEntry;
        client = new NetClient(listener);
    }

    public void AddAddresses(params string[] list)
    {
        foreach (string address in list)
        {
            if (IPEndPoint.TryParse(address, out IPEndPoint endPoint))
            {
                endPoint.Port = endPoint.Port == 0 ? DefaultPort : endPoint.Port;
                if (!addresses.Contains(endPoint))
                {
                    addresses.Add(endPoint);
                }
            }
        }
    }

    public void SetClientId(string clientId)
    {
        query.clientId = clientId;
    }

    public List<ServerEntry> GetServers()
    {
        // Returns the live list rather than a copy, so it changes as ReceiveResponses handles
        // replies.
        return servers;
    }

    public void SendBroadcast()
    {
        if (!client.Initialize())
        {
            // If the client cannot start, nothing is sent.
            return;
        }
        writer.Reset();
        // The code byte goes first so receivers can dispatch on it; replies are expected to use
        // the same format.
        writer.Put((byte)query.Code);
        query.Serialize(writer);
        foreach (IPEndPoint address in addresses)
        {
            client.SendUnconnected(writer, address);
        }
    }

    public void ReceiveResponses()
    {
        client.Poll();
    }

    public void Close()
    {
        client.Stop();
    }

    private void OnServerEntry(IPEndPoint endPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
        // Ignores empty replies and replies with another code; GetByte consumes the code, so
        // Deserialize starts at the body.
        if (reader.AvailableBytes == 0 || reader.GetByte() != (byte)EventCode.ServerInfo)
        {
            return;
        }
        ServerEntry entry = new ServerEntry();
        entry.Deserialize(reader);
        // The relay key identifies a server, so entries with equal keys merge into one.
        int known = servers.FindIndex(server => server.relayKey == entry.relayKey);
        if (known < 0)
        {
            servers.Add(entry);
        }
        else
        {
            servers[known] = entry;
        }
    }
}
