/// <summary>
/// Sent with a hosted room's server info; carries the room's status text.
/// </summary>
public class RoomProtocolToken : global::Bolt.IProtocolToken
{
    public string status;

    public void Read(UdpKit.UdpPacket packet)
    {
        status = packet.ReadString();
    }

    public void Write(UdpKit.UdpPacket packet)
    {
        packet.WriteString(status);
    }
}
