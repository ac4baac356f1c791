/*
 * A dictionary from UniqueId to values with a binary format: an Int32 entry count, then each key
 * followed by its value, in enumeration order. Values are written and read through public static
 * methods named Serialize and Unserialize on TValue. These are found by reflection and bound as
 * static delegates (null target), so TValue must declare methods whose signatures match
 * ValueSerializer and ValueUnserializer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixbera.Base.Data.Collections
{
	public class Catalog<TValue> : Dictionary<UniqueId, TValue>
    {

        public delegate void ValueSerializer(BinaryWriter writer, TValue instance);

        public delegate void ValueUnserializer(BinaryReader reader, out TValue instance);



        public static void Serialize(BinaryWriter writer, Catalog<TValue> instance)
        {
            ValueSerializer serializer = (ValueSerializer)typeof(TValue).GetMethod("Serialize").CreateDelegate(typeof(ValueSerializer), null);

            writer.Write(instance.Count);

            foreach (KeyValuePair<UniqueId, TValue> entry in instance)
            {
                UniqueId.Serialize(writer, entry.Key);
                serializer(writer, entry.Value);
            }
        }

        public static void Unserialize(BinaryReader reader, out Catalog<TValue> instance)
        {
            ValueUnserializer unserializer = (ValueUnserializer)typeof(TValue).GetMethod("Unserialize").CreateDelegate(typeof(ValueUnserializer), null);

            int count = reader.ReadInt32();

            // The stored count pre-sizes the dictionary. Add below throws if the stream repeats a
            // key.
            instance = new Catalog<TValue>(count);

            for (int index = 0; index < count; index++)
            {
                UniqueId eid;
                UniqueId.Deserialize(reader, out eid);

                TValue obj;
                unserializer(reader, out obj);

                instance.Add(eid, obj);
            }
        }

        public Catalog() : base()
        {
        }

        public Catalog(int capacity) : base(capacity)
        {
        }
    }
}
