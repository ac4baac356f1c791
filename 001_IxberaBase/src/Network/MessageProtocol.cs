/*
 * Registry that maps message types to Int32 keys and to the transmit and receive actions that
 * DataLink calls. RegisterMessage derives each key from the type's full name, binds the type's
 * Serialize and Deserialize methods by reflection, and wraps them in closures that go through
 * DataLink.Write and DataLink.Read. Keys depend only on type names and not on registration order,
 * so two peers agree as long as they register the same types. The limits set in the constructor
 * size DataLink's buffers and bound the frame lengths and the read budget that Receive accepts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ixbera.Base.Network
{
    public sealed class MessageProtocol
    {
        /// <summary>
        /// Bounds on the total frame length, header included, that DataLink.Receive accepts; the
        /// maximum also sizes both frame buffers of each link.
        /// </summary>
        public Int32 MessageLengthMin { get; }
        public Int32 MessageLengthMax { get; }
        /// <summary>
        /// Bytes taken per socket read; ReadLinkLimit caps the bytes read in one Receive call.
        /// </summary>
        public Int32 ReadCacheSize { get; }
        public Int32 ReadLinkLimit { get; }

        public TimeSpan TimeoutDelay { get; }
        
        #region Properties - Mappings

        private Dictionary<Int32, Type>                    MessageTypes        { get; }
        private Dictionary<Int32, ActionMessageTransmit>   ActionsTransmit     { get; }
        private Dictionary<Int32, ActionMessageReceive>    ActionsReceive      { get; }

        #endregion

        #region Public Methods - Lookup

        /// <summary>
        /// Linear search over the registered types. It throws for a type that was never registered,
        /// which Transmit turns into closing the link.
        /// </summary>
        public Int32 FindMessageKey(Type messageType)
        {
            foreach (var pair in this.MessageTypes)
            {
                if (pair.Value == messageType)
                    return pair.Key;
            }

            throw new Exception("The specified type is not registered.");
        }

        #endregion

        #region Public Methods - Parsing

        /// <summary>
        /// Each type may be registered once: registering the same type again, or a type whose name
        /// hashes to an existing key, throws. Transmit support needs a public method named
        /// Serialize that matches ActionMessageSerialize, taking a writer and the message. Receive
        /// support needs one named Deserialize that takes a reader and returns the message.
        /// CreateDelegate throws if the signature does not fit. The receive closure captures
        /// actionHandle and invokes it with each decoded message.
        /// </summary>
        public void RegisterMessage<MessageType>(Boolean transmitMessages, Boolean receiveMessages, ActionMessageHandle<MessageType> actionHandle = null)
        {
            Type   messageType = typeof(MessageType);
            Int32  messageKey  = this.CreateKey(messageType);
            
            // Make sure that the specified type has not already been registered.
            if (this.MessageTypes.ContainsKey(messageKey))
                throw new Exception("The specified type is already registered.");
            
            // Register the type for decoding.
            Console.WriteLine("Registering Type <" + messageType.Name + "> as " + messageKey + ".");
            this.MessageTypes.Add(messageKey, messageType);

            // Make sure the particular type supports message serialization.
            if (transmitMessages)
            {
                MethodInfo actionSerializeRaw = messageType.GetMethod("Serialize");
                Type actionSerializeType      = typeof(ActionMessageSerialize<MessageType>);
                Delegate actionSerializeDeleg = actionSerializeRaw.CreateDelegate(actionSerializeType);
                ActionMessageSerialize<MessageType> actionSerialize = actionSerializeDeleg as ActionMessageSerialize<MessageType>;
            
                if (actionSerialize != null)
                {
                    // Translate the serialization action into a common format.
                    this.ActionsTransmit.Add(messageKey, (DataLink link, Object message) =>
                    {
                        link.Write((MessageType)message, actionSerialize);
                    });
                }
                else
                    throw new Exception("The specified type has no serializer.");
            }

            // Make sure the particular type supports message deserialization.
            if (receiveMessages)
            {
                MethodInfo actionUnserializeRaw = messageType.GetMethod("Deserialize");
                Type actionUnserializeType      = typeof(ActionMessageDeserialize<MessageType>);
                Delegate actionUnserializeDeleg = actionUnserializeRaw.CreateDelegate(actionUnserializeType);
                ActionMessageDeserialize<MessageType> actionUnserialize = actionUnserializeDeleg as ActionMessageDeserialize<MessageType>;

                if (actionUnserialize != null)
                {
                    // Translate the deserialization action into a common format.
                    this.ActionsReceive.Add(messageKey, (DataLink link) => 
                    {
                        link.Read(actionUnserialize, actionHandle);
                    });
                }
                else
                    throw new Exception("The specified type has no deserializer.");
            }
        }
        
        /// <summary>
        /// Returns null when the key is unknown or the type was registered without transmit
        /// support.
        /// </summary>
        internal ActionMessageTransmit FindActionTransmit(Int32 messageTypeKey)
        {
            ActionMessageTransmit actionFound = null;
            this.ActionsTransmit.TryGetValue(messageTypeKey, out actionFound);
            return actionFound;
        }
        /// <summary>
        /// Returns null when the key is unknown or the type was registered without receive support.
        /// </summary>
        internal ActionMessageReceive FindActionReceive(Int32 messageTypeKey)
        {
            ActionMessageReceive actionFound = null;
            this.ActionsReceive.TryGetValue(messageTypeKey, out actionFound);
            return actionFound;
        }

        #endregion

        #region Private Methods - Management

        /// <summary>
        /// Multiply-by-397-and-XOR hash over each character of the full type name, starting from 1,
        /// with overflow wrapping in the default unchecked context. For the name "AB": 1*397 ^ 65 =
        /// 460, then 460*397 ^ 66 = 182558.
        /// </summary>
        private Int32 CreateKey(Type messageType)
        {
            Int32 hash = 1;
            String typeName = messageType.FullName;
            for (Int32 i = 0; i < typeName.Length; ++i)
            {
                Char key = typeName[i];
                hash = (hash * 397) ^ key;
            }
            return hash;
        }
    
        #endregion

        /// <summary>
        /// Defaults are frames of 4 bytes to 1 MiB, socket reads of 1 KiB, and at most 16384 bytes
        /// per Receive call before the overshoot of the last read.
        /// </summary>
        public MessageProtocol()
        {
            this.MessageLengthMin       = 4;
            this.MessageLengthMax       = (1 << 20);
            this.ReadCacheSize          = (1 << 10);
            this.ReadLinkLimit          = 16384;

            this.TimeoutDelay           = TimeSpan.FromSeconds(10);
            this.ActionsTransmit        = new Dictionary<Int32, ActionMessageTransmit>();
            this.ActionsReceive         = new Dictionary<Int32, ActionMessageReceive>();
            this.MessageTypes           = new Dictionary<Int32, Type>();
        }
    }
}
