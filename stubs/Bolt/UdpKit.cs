// Stand-in for UdpKit and its Photon platform as Bolt uses them: end points, sessions (rooms), packets for tokens,
// the session map and the platform objects. Nothing goes on a wire.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Bolt;

namespace UdpKit
{
	// Nothing is reached and the code reads no address back, so an end point holds none.
	public struct UdpIPv4Address { public static readonly UdpIPv4Address Localhost; }

	public struct UdpEndPoint { public UdpEndPoint(UdpIPv4Address address, ushort port) { } }

	public enum UdpSessionSource { Photon }

	public abstract class UdpSession
	{
		public UdpSessionSource Source { get; protected set; }
		public string HostName { get; protected set; }
		public int ConnectionsCurrent { get; protected set; }
	}

	public class UdpPacket
	{
		readonly MemoryStream stream = new MemoryStream();
		internal int Position { get => (int)stream.Position; set => stream.Position = value; }
		public void WriteString(string value) => new BinaryWriter(stream, Encoding.UTF8, true).Write(value ?? string.Empty);
		public string ReadString() => new BinaryReader(stream, Encoding.UTF8, true).ReadString();
	}

	public abstract class UdpPlatform { }

	public class Map<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
		public int Count => items.Count;
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

namespace UdpKit.Platform.Photon
{
	public class PhotonPlatformConfig
	{
		public string AppId { get; set; }
	}
}

namespace udpkit.platform.photon
{
	public class PhotonPlatform : UdpKit.UdpPlatform
	{
		public PhotonPlatform(UdpKit.Platform.Photon.PhotonPlatformConfig config) { }
	}
}

namespace udpkit.platform.photon.photon
{
	// A room: the one this peer hosts (BoltMatchmaking.CreateSession) or one listed by Photon.
	public class PhotonSession : UdpKit.UdpSession
	{
		readonly IProtocolToken token;
		internal PhotonSession(string hostName, IProtocolToken token)
		{
			Source = UdpKit.UdpSessionSource.Photon;
			HostName = hostName;
			ConnectionsCurrent = 1;
			this.token = token;
		}
		public bool IsOpen => true;
		public IProtocolToken GetProtocolToken() => token;
	}
}
