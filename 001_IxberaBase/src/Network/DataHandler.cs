using System.IO;
using System.Net.Sockets;

namespace Ixbera.Base.Network
{
    /// <summary>
    /// Deserialization function for <see cref="Message"/>.
    /// </summary>
    public delegate MessageType ActionMessageDeserialize<MessageType>(BinaryReader reader);

    /// <summary>
    /// Handler function for <see cref="Message"/> arrival.
    /// </summary>
    public delegate void ActionMessageHandle<MessageType>(DataLink link, MessageType message);

    /// <summary>
    /// Handler function for DataLink.RemoteDataArrival status.
    /// </summary>
    public delegate void ActionMessageReceive(DataLink link);

    /// <summary>
    /// Serialization function for <see cref="Message"/>.
    /// </summary>
    public delegate void ActionMessageSerialize<MessageType>(BinaryWriter writer, MessageType message);

    /// <summary>
    /// Handler function for transit of network data.
    /// </summary>
    public delegate void ActionMessageTransmit(DataLink link, object data);
}
