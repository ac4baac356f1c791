/*
 * Frames typed messages over a TLS stream for one TCP connection. Outgoing messages are serialized
 * into BufferOutput behind an 8-byte header that holds the total length and the type key, then
 * sent in one write. Incoming bytes are pulled in cache-sized chunks and fed through a two-state
 * parser: it first gathers the header and then the body in BufferInput, and then runs the receive
 * action registered in MessageProtocol. Those actions call back into Write and Read, so Transmit
 * depends on Write having set LengthOutput, and Read depends on the body sitting right after the
 * header. Any failure logs and closes the link, and Open then stays false.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace Ixbera.Base.Network
{
    public sealed class DataLink
    {
        #region Properties - State

        public String   Endpoint    { get; }
        public IPAddress Address   { get; }
        /// <summary>
        /// Set only by the constructor and cleared by Close; owners poll it to find links that have
        /// failed.
        /// </summary>
        public Boolean  Open        { get; private set; }

        #endregion

        #region Properties - System

        private TcpClient           WrappedClient   { get; }
        private SslStream           SecureStream    { get; }
        private NetworkStream       InnerStream     { get; }
        private MessageProtocol     Protocol        { get; }
        
        #endregion

        #region Properties - Cache

        /// <summary>
        /// Holds one raw read of up to ReadCacheSize bytes; OffsetCache marks how much of the
        /// current read the parser has already consumed.
        /// </summary>
        private Byte[]          BufferCache         { get; }
        /// <summary>
        /// Assembles one incoming frame, with the header at bytes 0..7 and the body after it. It is
        /// sized to MessageLengthMax, so any frame that passes the length check fits.
        /// </summary>
        private Byte[]          BufferInput         { get; }
        /// <summary>
        /// Holds the frame built by Write until Transmit sends its first LengthOutput bytes.
        /// </summary>
        private Byte[]          BufferOutput        { get; }
        /// <summary>
        /// Prefix while the header bytes are being gathered, Message while the body is. It persists
        /// across Receive calls, so a frame split over several reads resumes where it stopped.
        /// </summary>
        private InputStateType  InputState          { get; set; }
        private Int32           OffsetCache         { get; set; }
        private Int32           OffsetInput         { get; set; }
        /// <summary>
        /// Header size in bytes: an Int32 total length followed by an Int32 type key.
        /// </summary>
        private Int32           LengthPrefix        { get; set; }
        /// <summary>
        /// Total length of the incoming frame including the header, as read from its first four
        /// bytes.
        /// </summary>
        private Int32           LengthInput         { get; set; }
        /// <summary>
        /// Total length of the last frame built by Write, header included.
        /// </summary>
        private Int32           LengthOutput        { get; set; }
        private Int32           TypeKeyInput        { get; set; }
        private Int32           TypeKeyOutput       { get; set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Serializes the body after the header space, so the end position of the stream is the
        /// total frame length including the header; it then rewinds and fills in the length and the
        /// type key. For example, a 20-byte body leaves the stream at position 28, and the header
        /// records 28. The MemoryStream wraps the fixed BufferOutput and cannot grow, so a body
        /// that runs past MessageLengthMax throws and the link is closed.
        /// </summary>
        internal void Write<MessageType>(MessageType messageInstance, ActionMessageSerialize<MessageType> actionSerialize)
        {
            MemoryStream  streamMemory = new MemoryStream(this.BufferOutput);
            BinaryWriter  writerPlain  = new BinaryWriter(streamMemory);

            try
            {
                // Leave room for the header, whose length field is only known once the body has
                // been written.
                streamMemory.Seek(this.LengthPrefix, SeekOrigin.Begin);
                
                // Attempt to serialize the message.
                actionSerialize.Invoke(writerPlain, messageInstance);

                // Calculate the aggregate size of the message.
                this.LengthOutput = (Int32)streamMemory.Position;

                // Obtain the type key for the message.
                this.TypeKeyOutput = this.Protocol.FindMessageKey(typeof(MessageType));

                // Write the size and type of the message.
                streamMemory.Seek(0, SeekOrigin.Begin);
                writerPlain.Write(this.LengthOutput);
                writerPlain.Write(this.TypeKeyOutput);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                Log.Failure("Failed to write data to endpoint " + this.Endpoint + ".");
                this.Close();
            }
            finally
            {
                // Closing the writer also closes the MemoryStream, but BufferOutput keeps the
                // frame bytes for Transmit to send.
                writerPlain.Close();
            }
        }
        /// <summary>
        /// Deserializes the body of the frame just assembled in BufferInput and passes the result,
        /// together with this link, to the handler. It is reached only through the receive action
        /// that Receive looks up by type key once the whole frame is in. Any exception from the
        /// deserializer or the handler closes the link.
        /// </summary>
        internal void Read<MessageType>(ActionMessageDeserialize<MessageType> actionUnserialize, ActionMessageHandle<MessageType> actionHandle)
        {
            MemoryStream  streamMemory = new MemoryStream(this.BufferInput);
            BinaryReader  readerPlain  = new BinaryReader(streamMemory);

            try
            {
                // Skip the 8 header bytes; the body starts right after them.
                streamMemory.Seek(this.LengthPrefix, SeekOrigin.Begin);
                
                // Attempt to deserialize the message.
                MessageType message = actionUnserialize.Invoke(readerPlain);

                // Handle the decoded message.
                actionHandle.Invoke(this, message);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                Log.Failure("Failed to read data from endpoint " + this.Endpoint + ".");
                this.Close();
            }
            finally
            {
                readerPlain.Close();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Looks up the transmit action for the message type. That action calls Write to fill
        /// BufferOutput and LengthOutput, and the frame is then sent in one write. A type that was
        /// never registered makes FindMessageKey throw; a type registered without transmit support
        /// gets a null action. Either case closes the link.
        /// </summary>
        public void Transmit<MessageType>(MessageType message)
        {
            try
            {
                // Obtain the message type key.
                this.TypeKeyOutput = this.Protocol.FindMessageKey(typeof(MessageType));

                // Obtain the related transmit action.
                ActionMessageTransmit action = this.Protocol.FindActionTransmit(this.TypeKeyOutput);
                if (action != null)
                {
                    // Invoke the transmit action.
                    action.Invoke(this, message);
                }
                else
                {
                    Log.Failure("Protocol violation error.");
                    throw new ProtocolViolationException();
                }

                // Write the encoded message to the stream
                this.SecureStream.Write(this.BufferOutput, 0, this.LengthOutput);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                Log.Failure("Unable to transmit message to endpoint " + this.Endpoint + ".");
                this.Close();
            }
        }
        /// <summary>
        /// Drains whatever the socket has waiting, without blocking for more data, and runs the
        /// receive action of each complete frame in arrival order. A partial frame stays in
        /// BufferInput across calls through InputState and OffsetInput. A length outside
        /// MessageLengthMin..MessageLengthMax, an unknown type key or a failing handler closes the
        /// link.
        /// </summary>
        public void Receive()
        {
            try
            {
                // Counts the bytes read in this call. The check runs before each read, so one call
                // can read up to ReadLinkLimit + ReadCacheSize - 1 bytes, which is 17407 with the
                // default settings.
                Int32 readingLimitCounter = 0;

                // Stops when the link is closed, when no bytes are waiting on the socket, or when
                // the byte budget for this call is spent, so the call returns even while a peer
                // keeps sending.
                while (this.Open && this.InnerStream.DataAvailable && readingLimitCounter < this.Protocol.ReadLinkLimit)
                {
                    // Read bytes from the underlying network stream into the reading cache.
                    int length = this.SecureStream.Read(this.BufferCache, 0, this.BufferCache.Length);
                    readingLimitCounter += length;
                    // A zero-byte read means the stream has ended.
                    if (length == 0)
                        break;
                    // Each new read is parsed from its start.
                    this.OffsetCache = 0;

                    // Parse and interpret the bytes read from the stream...
                    while (this.OffsetCache != length)
                    {
                        // Bytes of this read that have not been consumed yet.
                        int lengthCache = length - this.OffsetCache;

                        // Read prefix/message header bytes.
                        if (this.InputState == InputStateType.Prefix)
                        {
                            // Take only what is still missing from the header, so that body bytes
                            // arriving in the same read are left for the next pass.
                            int count = System.Math.Min(this.LengthPrefix - this.OffsetInput, lengthCache);
                            this.CopyBytesFromCache(count);

                            if (this.OffsetInput == this.LengthPrefix)
                            {
                                // Both header fields are read as Int32 values in machine byte
                                // order, from offsets 0 and 4.
                                this.LengthInput  = BitConverter.ToInt32(this.BufferInput, 0);
                                this.TypeKeyInput = BitConverter.ToInt32(this.BufferInput, 4);

                                // Verify that the size of the messge is valid.
                                if (this.LengthInput < this.Protocol.MessageLengthMin)
                                {
                                    throw new ProtocolViolationException("Requested data buffer size is too small.");
                                }
                                else if (this.LengthInput > this.Protocol.MessageLengthMax)
                                {
                                    throw new ProtocolViolationException("Requested data buffer size is too large.");
                                }
                                
                                // OffsetInput is left at 8, so body bytes are appended right after
                                // the header.
                                this.InputState = InputStateType.Message;
                            }
                        }
                        // Read the body of the message.
                        else if (this.InputState == InputStateType.Message)
                        {
                            // Copy only up to the end of the frame; bytes past it belong to the
                            // next frame and stay in the cache. Example: with LengthInput 28 and
                            // OffsetInput 8, at most 20 bytes are taken.
                            int count = System.Math.Min(this.LengthInput - this.OffsetInput, lengthCache);
                            this.CopyBytesFromCache(count);
                            
                            if (this.OffsetInput == this.LengthInput)
                            {
                                // Obtain the message handling action from the message key.
                                ActionMessageReceive action = Protocol.FindActionReceive(this.TypeKeyInput);
                                // The action deserializes from BufferInput, so it must finish
                                // before the bytes of the next frame overwrite the buffer.
                                if (action != null)
                                {
                                    // Invoke the message handling action.
                                    action.Invoke(this);
                                }
                                else
                                {
                                    Log.Failure("Protocol violation error.");
                                    throw new ProtocolViolationException();
                                }

                                // Reset so the next bytes are parsed as a new header.
                                this.OffsetInput = 0;
                                this.InputState  = InputStateType.Prefix;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                Log.Failure("Unable to receive message from endpoint " + this.Endpoint + ".");
                this.Close();
            }
        }
        /// <summary>
        /// Called from every failure path of this class as well as by owners dropping the link; it
        /// clears Open before releasing the streams.
        /// </summary>
        public void Close()
        {
            this.Open = false;
            this.SecureStream.Close();
            this.WrappedClient.Close();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Moves byteCount bytes from the current read into the frame buffer and advances both
        /// offsets; a zero or negative count is ignored.
        /// </summary>
        private void CopyBytesFromCache(Int32 byteCount)
        {
            if (byteCount > 0)
            {
                Array.Copy(this.BufferCache, this.OffsetCache, this.BufferInput, this.OffsetInput, byteCount);
                this.OffsetCache += byteCount;
                this.OffsetInput += byteCount;
            }
        }

        #endregion

        /// <summary>
        /// Takes a TcpClient already wrapped by an authenticated SslStream. InnerStream is kept
        /// only to ask whether bytes are waiting, while all reads and writes go through
        /// SecureStream.
        /// </summary>
        public DataLink(TcpClient wrappedClient, SslStream secureStream, MessageProtocol protocol)
        {
            this.WrappedClient  = wrappedClient;
            this.SecureStream   = secureStream;
            this.InnerStream    = wrappedClient.GetStream();
            this.Protocol       = protocol;

            // The input and output buffers are allocated once per link, each MessageLengthMax
            // bytes long (1 MiB with the defaults).
            this.BufferCache    = new Byte[protocol.ReadCacheSize];
            this.BufferInput    = new Byte[protocol.MessageLengthMax];
            this.BufferOutput   = new Byte[protocol.MessageLengthMax];

            this.InputState     = InputStateType.Prefix;
            this.OffsetCache    = 0;
            this.OffsetInput    = 0;
            this.LengthPrefix   = 8;
            this.LengthInput    = 0;
            this.LengthOutput   = 0;
            this.TypeKeyInput   = 0;
            this.TypeKeyOutput  = 0;

            this.Endpoint       = WrappedClient.Client.RemoteEndPoint.ToString();
			IPEndPoint endPoint = this.WrappedClient.Client.RemoteEndPoint as IPEndPoint;
			// Address is null when the remote endpoint is not an IPEndPoint.
			this.Address        = endPoint?.Address;
            this.Open           = true;
        }

        private enum InputStateType
        {
            Error = 0,
            Prefix = 1,
            Message = 2,
        }
    }
}
