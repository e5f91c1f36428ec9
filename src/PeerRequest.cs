/*
 * Thin wrapper over a LiteNetLib connection request that exposes its payload plus accept and
 * reject. The reason overload sends the reason as a single byte of reject data.
 */
using LiteNetLib;
using LiteNetLib.Utils;

public class PeerRequest
{
    private readonly ConnectionRequest request;

    public PeerRequest(ConnectionRequest request)
    {
        this.request = request;
    }

    public NetDataReader Data => request.Data;

    public NetPeer Accept()
    {
        return request.Accept();
    }

    public void Reject()
    {
        request.Reject();
    }

    public void Reject(RejectReason reason)
    {
        request.Reject(new byte[] { (byte)reason });
    }
}
