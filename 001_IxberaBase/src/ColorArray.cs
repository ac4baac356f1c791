/*
 * Stores a Color array as an Int32 count followed by four bytes per element, using Color's own
 * Serialize and Deserialize. Null and empty arrays both write a count of 0, and any count of 0 or
 * below reads back as null, so an empty array returns as null.
 */
using System.IO;

namespace Ixbera.Base {
    public static class ColorArray {
        public static void Deserialize(BinaryReader reader, out Color[] instance) {
            var n = reader.ReadInt32();
            if (n > 0) {
                instance = new Color[n];
                for (var i = 0; i < n; i += 1) {
                    Color.Deserialize(reader, out Color c);
                    instance[i] = c;
                }
            }
            else {
                instance = null;
            }
        }

        public static void Serialize(BinaryWriter writer, Color[] instance) {
            if (instance == null) {
                writer.Write(0);
                return;
            }
            writer.Write(instance.Length);
            for (var i = 0; i < instance.Length; i += 1) {
                Color.Serialize(writer, instance[i]);
            }
        }
    }
}
