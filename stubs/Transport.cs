// Stand-in for the outside OSC-over-UDP transport library the mixer link uses (no registry serves
// it). Own code written from its callers (src/ControlSender.cs, src/Installer.xaml.cs,
// src/VirtualControllerBase.cs): a real UDP socket that encodes and decodes OSC messages (address,
// type tags, int32, float32, string, blob; big-endian, padded to 4 bytes). No OSC bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Holders
{
	/// <summary>The shared socket every ControlMessage.Send goes out on.</summary>
	public static class TransportRegistry
	{
		public static Socket Socket { get; set; }
	}

	/// <summary>The arguments of a message (int, float, string or byte[] blob), in order.</summary>
	public class MessageArguments : List<Object>
	{
	}

	public class SocketEventArgs : EventArgs
	{
		public SocketEventArgs( Boolean connected ) { Connected = connected; }

		public Boolean Connected { get; private set; }
	}

	/// <summary>One received (or locally echoed) message.</summary>
	public class EntryEventArgs : EventArgs
	{
		public EntryEventArgs( ControlMessage message ) { Message = message; }

		public ControlMessage Message { get; private set; }
	}

	/// <summary>One OSC message: an address and its arguments.</summary>
	public class ControlMessage
	{
		private readonly MessageArguments data = new MessageArguments();

		/// <summary>An argument that is a MessageArguments adds each of its items; null adds none.</summary>
		public ControlMessage( IPEndPoint endPoint, String address, Object argument )
		{
			if ( address == null )
				throw new ArgumentNullException( nameof( address ) );
			Address = address;
			var list = argument as MessageArguments;
			if ( list != null )
				foreach ( var item in list ) Append( item );
			else if ( argument != null )
				Append( argument );
		}

		public String Address { get; private set; }

		public IList<Object> Data { get { return data; } }

		/// <summary>Adds an int, float, string or byte[] argument and returns its index.</summary>
		public Int32 Append( Object value )
		{
			if ( !( value is Int32 || value is Single || value is String || value is Byte[] ) )
				throw new ArgumentException( "OSC arguments are int, float, string or byte[]." );
			data.Add( value );
			return data.Count - 1;
		}

		/// <summary>The length in bytes of the encoded packet.</summary>
		public Int32 GetLength()
		{
			return ToBytes().Length;
		}

		/// <summary>Sends the encoded packet on the shared socket (TransportRegistry.Socket).</summary>
		public void Send( IPEndPoint endPoint )
		{
			var socket = TransportRegistry.Socket;
			if ( socket == null )
				throw new InvalidOperationException( "No transport is open to send on." );
			var bytes = ToBytes();
			socket.SendTo( bytes, bytes.Length, SocketFlags.None, endPoint );
		}

		public Byte[] ToBytes()
		{
			var stream = new MemoryStream();
			WriteString( stream, Address );
			var tags = new StringBuilder( "," );
			foreach ( var item in data )
				tags.Append( item is Int32 ? 'i' : item is Single ? 'f' : item is String ? 's' : 'b' );
			WriteString( stream, tags.ToString() );
			foreach ( var item in data )
			{
				if ( item is Int32 )
					WriteBigEndian( stream, BitConverter.GetBytes( (Int32)item ) );
				else if ( item is Single )
					WriteBigEndian( stream, BitConverter.GetBytes( (Single)item ) );
				else if ( item is String )
					WriteString( stream, (String)item );
				else
				{
					var blob = (Byte[])item;
					WriteBigEndian( stream, BitConverter.GetBytes( blob.Length ) );
					stream.Write( blob, 0, blob.Length );
					Pad( stream );
				}
			}
			return stream.ToArray();
		}

		/// <summary>Decodes one OSC message; throws FormatException when the packet is not one.</summary>
		public static ControlMessage FromBytes( Byte[] packet, Int32 length )
		{
			Int32 position = 0;
			var address = ReadString( packet, length, ref position );
			if ( !address.StartsWith( "/" ) )
				throw new FormatException( "Not an OSC message." );
			var message = new ControlMessage( null, address, null );
			// A message with no type tag string carries no arguments.
			var tags = position < length ? ReadString( packet, length, ref position ) : ",";
			if ( !tags.StartsWith( "," ) )
				throw new FormatException( "Bad OSC type tags." );
			for ( Int32 i = 1; i < tags.Length; i++ )
			{
				switch ( tags[i] )
				{
					case 'i':
						message.data.Add( BitConverter.ToInt32( ReadBigEndian( packet, length, ref position ), 0 ) );
						break;
					case 'f':
						message.data.Add( BitConverter.ToSingle( ReadBigEndian( packet, length, ref position ), 0 ) );
						break;
					case 's':
						message.data.Add( ReadString( packet, length, ref position ) );
						break;
					case 'b':
						Int32 size = BitConverter.ToInt32( ReadBigEndian( packet, length, ref position ), 0 );
						if ( size < 0 || position + size > length )
							throw new FormatException( "OSC blob runs past the packet." );
						var blob = new Byte[size];
						Array.Copy( packet, position, blob, 0, size );
						message.data.Add( blob );
						position += ( size + 3 ) & ~3;
						break;
					default:
						throw new FormatException( "Unsupported OSC type tag '" + tags[i] + "'." );
				}
			}
			return message;
		}

		private static void WriteString( Stream stream, String text )
		{
			var bytes = Encoding.UTF8.GetBytes( text );
			stream.Write( bytes, 0, bytes.Length );
			stream.WriteByte( 0 );
			Pad( stream );
		}

		private static void Pad( Stream stream )
		{
			while ( stream.Length % 4 != 0 ) stream.WriteByte( 0 );
		}

		private static void WriteBigEndian( Stream stream, Byte[] bytes )
		{
			if ( BitConverter.IsLittleEndian ) Array.Reverse( bytes );
			stream.Write( bytes, 0, 4 );
		}

		private static String ReadString( Byte[] packet, Int32 length, ref Int32 position )
		{
			Int32 end = Array.IndexOf( packet, (Byte)0, position, length - position );
			if ( end < 0 )
				throw new FormatException( "Unterminated OSC string." );
			var text = Encoding.UTF8.GetString( packet, position, end - position );
			position = ( end + 4 ) & ~3;
			return text;
		}

		private static Byte[] ReadBigEndian( Byte[] packet, Int32 length, ref Int32 position )
		{
			if ( position + 4 > length )
				throw new FormatException( "OSC argument runs past the packet." );
			var bytes = new Byte[4];
			Array.Copy( packet, position, bytes, 0, 4 );
			position += 4;
			if ( BitConverter.IsLittleEndian ) Array.Reverse( bytes );
			return bytes;
		}
	}

	/// <summary>
	/// A UDP socket bound to (address, port) that raises each OSC message it receives. With
	/// IsGroupIPAddressSpecified, address is a multicast group to join and the socket binds to any
	/// local address.
	/// </summary>
	public class UdpTransport
	{
		private readonly IPAddress address;
		private readonly Int32 port;
		private Thread receiver;

		public UdpTransport( TransportType type, IPAddress address, Int32 port, Boolean isGroupAddress )
		{
			// The type is System.Net.TransportType, which the callers' using System.Net names.
			if ( type == TransportType.Tcp )
				throw new NotSupportedException( "Only UDP is supported." );
			this.address = address;
			this.port = port;
			IsGroupIPAddressSpecified = isGroupAddress;
		}

		public Boolean IsGroupIPAddressSpecified { get; set; }

		/// <summary>
		/// When set, undecodable packets, handler exceptions and receive errors are dropped and
		/// receiving goes on; otherwise the first one closes the transport.
		/// </summary>
		public Boolean ConsumeErrors { get; set; }

		/// <summary>The bound socket while open, otherwise null.</summary>
		public Socket Socket { get; private set; }

		public event EventHandler<SocketEventArgs> ConnectionChanged;

		/// <summary>Raised on the receive thread for each message.</summary>
		public event EventHandler<EntryEventArgs> EntryReceived;

		public void Open()
		{
			if ( Socket != null )
				return;
			var socket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
			socket.EnableBroadcast = true;
			socket.Bind( new IPEndPoint( IsGroupIPAddressSpecified ? IPAddress.Any : address, port ) );
			if ( IsGroupIPAddressSpecified )
				socket.SetSocketOption( SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption( address ) );
			Socket = socket;
			receiver = new Thread( () => ReceiveLoop( socket ) ) { IsBackground = true };
			receiver.Start();
			ConnectionChanged?.Invoke( this, new SocketEventArgs( true ) );
		}

		public void Close()
		{
			var socket = Socket;
			if ( socket == null )
				return;
			Socket = null;
			socket.Close();
			ConnectionChanged?.Invoke( this, new SocketEventArgs( false ) );
		}

		private void ReceiveLoop( Socket socket )
		{
			var buffer = new Byte[65536];
			while ( Socket == socket )
			{
				try
				{
					EndPoint from = new IPEndPoint( IPAddress.Any, 0 );
					Int32 length = socket.ReceiveFrom( buffer, ref from );
					var message = ControlMessage.FromBytes( buffer, length );
					EntryReceived?.Invoke( this, new EntryEventArgs( message ) );
				}
				catch ( SocketException e ) when ( e.SocketErrorCode == SocketError.ConnectionReset )
				{
					// Windows reports an earlier send to a closed port here; receiving goes on.
				}
				catch ( Exception )
				{
					// Closing the socket ends a pending receive; that is the normal way out.
					if ( Socket != socket )
						return;
					if ( !ConsumeErrors )
					{
						Close();
						return;
					}
				}
			}
		}
	}
}
