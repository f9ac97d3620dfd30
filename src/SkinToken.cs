/// <summary>
/// Bolt protocol token carrying a player's shark skin, boat skin and name; Read must consume the
/// three strings in the same order Write sends them.
/// </summary>
public class SkinToken : global::Bolt.IProtocolToken
{
	public string sharkSkin;
	public string boatSkin;
	public string pName;

	public void Read (UdpKit.UdpPacket packet)
	{
		sharkSkin = packet.ReadString ();
		boatSkin = packet.ReadString ();
		pName = packet.ReadString ();
	}

	public void Write (UdpKit.UdpPacket packet)
	{
		packet.WriteString (sharkSkin);
		packet.WriteString (boatSkin);
		packet.WriteString (pName);
	}
}
