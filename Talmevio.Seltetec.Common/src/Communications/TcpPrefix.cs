using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Communications
{
	#region TcpPrefix class
	/// <summary>
	/// This class is used to communicate over TCP.
	/// The prefix are the bytes that come before the real message.
	/// The prefix provides various information about the real message, such as size.
	/// </summary>
	[Serializable]
	public class TcpPrefix
	{
		#region Private data
		// size of the prefix.  Set the first time the prefix is serialized
		private static int headerSize = -1;
		private int					payloadSize;
		private int					checksum;
		private DateTime			sentTime;
		private TcpCommunicationReason	reason;
		private Guid				messageID;
		private Guid				relatedMessageID;

		// flag value
		private static char[]		tag = ("IPAL").ToCharArray();
		#endregion

		#region Construction
		/// <summary>
		/// Construct this class
		/// </summary>
		/// <param name="messageData">the byte in the real continuing message</param>
		/// <param name="messageID">
		/// Guid to identify the message.  If the message is a response to a previous message, 
		/// then this Guid should match the messageID of the original request
		/// </param>
		public TcpPrefix(byte[] messageData, Guid messageID)
			: this(messageData, messageID, Guid.Empty)
		{
		}

		/// <summary>
		/// Construct this class
		/// </summary>
		/// <param name="messageData">the byte in the real continuing message</param>
		/// <param name="messageID">
		/// Guid to identify the message.  If the message is a response to a previous message, 
		/// then this Guid should match the messageID of the original request
		/// </param>
		/// <param name="relatedMessageID">
		/// This Guid is used when the message ID for this payload is different than the
		/// message ID for the sub-payload in the message data.  The recipient will look for
		/// this ID when a message is received that has a sub-payload with a message ID that
		/// it doesn't recognize.
		/// </param>
		public TcpPrefix(byte[] messageData, Guid messageID, Guid relatedMessageID)
		{
			this.messageID = messageID;
			this.relatedMessageID = relatedMessageID;

			payloadSize = messageData.Length;
			checksum = CalculateChecksum(messageData);
			sentTime = DateTime.UtcNow;
			reason = TcpCommunicationReason.Request;
		}

		/// <summary>
		/// This class has a private construct so it cannot be initialized without a message.
		/// It is only used as a means to calculate the header size.
		/// </summary>
		private TcpPrefix()
		{
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Get the size of the prefix, which is constant
		/// </summary>
		static public int PrefixSize
		{
			// The size is found by serializing an empty prefix, so it follows the field order in
			// Serialize; every field written there has a fixed width, so the result does not
			// depend on the message.
			get
			{
				if (headerSize == -1)
				{
					TcpPrefix pfx = new TcpPrefix();
					headerSize = pfx.Serialize().Length;
				}
				return headerSize;
			}
		}

		/// <summary>
		/// Get the size of the real message
		/// </summary>
		public int	PayloadSize	{	get {return payloadSize;}}

		/// <summary>
		/// Get the checksum of the real message.  Use this as a basic data integrity check
		/// </summary>
		public int	Checksum	{	get {return checksum;}}

		/// <summary>
		/// Get a description of when the message was sent
		/// </summary>
		public DateTime SentTime { get { return sentTime; } set { sentTime = value; } }

		/// <summary>
		/// Get the reason code for the message
		/// </summary>
		public TcpCommunicationReason Reason { get { return reason; } set { reason = value; } }	

		/// <summary>
		/// Get the guid identifying this message.
		/// </summary>
		public Guid MessageID	{	get {return messageID;}}

		/// <summary>
		/// This is the ID of this message that is being replied to.  It can match the messageID
		/// </summary>
		public Guid RelatedMessageID { get { return relatedMessageID; } }
		#endregion

		#region Public methods
		/// <summary>
		/// Serialize the prefix into an array of bytes.
		/// </summary>
		/// <returns></returns>
		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					// The tag goes first so that Deserialize can reject a stream that does not
					// start with these characters before it reads any other field.
					writer.Write(tag);
					// The order of these writes is the wire format and must match the reads in
					// Deserialize exactly; adding, removing or reordering a field also changes
					// PrefixSize.
					writer.Write(payloadSize);
					writer.Write(checksum);
					// ToBinary keeps the DateTimeKind, so FromBinary on the receiving side gives
					// back a UTC time.
					writer.Write(sentTime.ToBinary());
					writer.Write((int)reason);
					writer.Write(messageID.ToByteArray());
					writer.Write(relatedMessageID.ToByteArray());
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Deserialize a stream into this prefix
		/// </summary>
		/// <param name="stream">The stream</param>
		/// <exception cref="SerializationException">Thrown if the data is invalid.</exception>
		private void Deserialize(Stream stream)
		{
			using (BinaryReader reader = new BinaryReader(stream))
			{
				// A tag mismatch is reported as a SerializationException with no inner exception,
				// apart from read failures on the fields that follow.
				for (int index = 0; index < tag.Length; index++)
				{
					if (reader.ReadChar() != tag[index])
					{
						throw new SerializationException("The stream does not represent a valid TcpPrefix.");
					}
				}

				// A stream that ends too early throws from the reader; it is wrapped so callers
				// only have to catch SerializationException.
				try
				{
					payloadSize = reader.ReadInt32();
					checksum	= reader.ReadInt32();
					sentTime	= DateTime.FromBinary(reader.ReadInt64());
					// The reason is cast without a range check, so an unknown integer gives an
					// enum value that is not defined.
					reason		= (TcpCommunicationReason)reader.ReadInt32();
					messageID	= new Guid(reader.ReadBytes(16));
					relatedMessageID = new Guid(reader.ReadBytes(16));
				}
				catch (Exception exc)
				{
					throw new SerializationException("The stream does not represent a valid TcpPrefix.",exc);
				}
			}
		}

		/// <summary>
		/// De-serialize a stream into a new TcpPrefix object.
		/// </summary>
		/// <param name="data">The array of bytes to de-serialize.</param>
		/// <returns>The new prefix object.</returns>
		static public TcpPrefix Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				TcpPrefix pfx = new TcpPrefix();
				pfx.Deserialize(stream);
				return pfx;
			}
		}

		/// <summary>
		/// A very basic checksum calculation.
		/// </summary>
		/// <param name="data">The data to calculate the checksum on</param>
		/// <returns></returns>
		static public int CalculateChecksum(byte[] data)
		{
			// The checksum is only the payload length, so it equals PayloadSize and cannot catch
			// corrupted bytes of the same length.
			return (data.Length); // very simple 'cs
		}
		#endregion
	}
	#endregion

	#region TcpPrefixReceiver class
	/// <summary>
	/// A delegate to call when TCP prefixs are received
	/// </summary>
	/// <param name="prefix">The newly received TCP prefix</param>
	/// <param name="state">The state parameter passed into TcpPrefixReceiver</param>
	public delegate void TcpPrefixReceivedCallback(TcpPrefix prefix, Exception exc, object state);

	/// <summary>
	/// A class to encapsulate the logic of receiving the TcpPrefix on a socket without
	/// risking incomplete or corrupt prefixes.
	/// </summary>
	public class TcpPrefixReceiver
	{
		/// <summary>
		/// Begin the process of receiving data on a socket
		/// </summary>
		/// <param name="socket">The socket to receive data on</param>
		/// <param name="callback">The callback method to invoke when a full prefix is received, or on error.</param>
		/// <param name="state">State object that is passed into the callback method.</param>
		static public void BeginReceive(Socket socket, TcpPrefixReceivedCallback callback, object state)
		{
			TcpPrefixReceiver receiver = new TcpPrefixReceiver(socket, callback, state);
			receiver.ProcessAsync();
		}

		/// <summary>
		/// Receive a prefix synchronously on the given socket.
		/// </summary>
		/// <param name="socket">The socket to receive on</param>
		/// <returns>The new TcpPrefix</returns>
		static public TcpPrefix Receive(Socket socket)
		{
			// Socket.Receive can return fewer bytes than asked for, so the loop keeps reading
			// until the whole fixed-size prefix is in.
			int receivedCount = 0;
			byte[] prefixData = new byte[TcpPrefix.PrefixSize];
			do
			{
				int received = socket.Receive(prefixData, receivedCount,
					prefixData.Length - receivedCount, SocketFlags.None);
				// Zero bytes means the remote side closed the connection; the partly filled buffer
				// is still handed to Deserialize, which then throws.
				if (received == 0)
				{
					break;
				}
				receivedCount += received;
			}
			while (receivedCount < TcpPrefix.PrefixSize);

			return TcpPrefix.Deserialize(prefixData);
		}

		#region Private constructor
		/// <summary>
		/// Create this class.  This is a private constructor since
		/// the actual receiving is based on static methods.
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		private TcpPrefixReceiver(Socket socket, TcpPrefixReceivedCallback callback, object state)
		{
			this.socket = socket;
			this.callback = callback;
			this.state = state;
			buffer = new byte[TcpPrefix.PrefixSize];
		}
		#endregion

		#region Private data
		// the socket we are receiving data on
		private Socket socket;
		// the user callback that we will return to when the prefix is received
		private TcpPrefixReceivedCallback callback;
		// the data that will be returned with the callback
		private object state;
		// the buffer to read TCP data into
		private byte[] buffer;
		// how much of an incomplete prefix has been received
		private int receivedCount;
		#endregion

		#region Private methods
		/// <summary>
		/// Complete an asynchronous receive and continue the processing
		/// </summary>
		private void OnAsyncSocketReceive(IAsyncResult result)
		{
			try
			{
				// EndReceive returning zero means the remote side closed the connection before
				// the full prefix arrived; that is reported to the callback as an error.
				int received = socket.EndReceive(result);
				if (received == 0)
				{
					throw new SocketException((int)SocketError.ConnectionReset);
				}
				receivedCount += received;
				ProcessAsync();
			}
			catch (Exception ex)
			{	
				// Errors go to the callback rather than being thrown, because this runs on an I/O
				// completion thread with no caller to catch them.
				callback(null, ex, state);
			}
		}

		/// <summary>
		/// Process data asynchronously.  If a complete TCP prefix has
		/// been received, then it is returned to the user callback
		/// </summary>
		private void ProcessAsync()
		{
			try
			{
				// keep receiving until the full header has been gathered
				if (receivedCount < TcpPrefix.PrefixSize)
				{
					// Each receive fills from the current offset, so partial reads add up in the
					// one buffer until PrefixSize bytes are there.
					socket.BeginReceive(buffer, receivedCount,
						buffer.Length - receivedCount, SocketFlags.None,
						new AsyncCallback(OnAsyncSocketReceive), null);
				}
				else
				{  // we have a full prefix
					TcpPrefix prefix = TcpPrefix.Deserialize(buffer);
					callback(prefix,null, state);
				}
			}
			catch (Exception ex)
			{
				callback(null, ex, state);
			}
		}
		#endregion
	}
	#endregion
}
