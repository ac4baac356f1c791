/*
 * Writes an entity's properties as JSON through a JsonWriter for an ArchiveWriter, with one
 * Serialize overload per property kind. Most overloads open a JSON object named by the property's
 * Caption, write a "PropertyType" string that tells a reader how to decode the value, write that
 * value, and close the object. The string, entity, color and aligned-box overloads use other
 * shapes. Where a property refers to other entities, only their canonical ids are written here,
 * and the entities themselves are passed to Archive.EnqueueContent so the archive writes them
 * separately. Every call writes straight to the shared writer, so the output order follows the
 * call order.
 */
using System;
using System.Linq;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Text counterpart of the serialization context interface: Binary reports false, and nothing
    /// in this class writes to Buffer.
    /// </summary>
    internal class EntitySerializationContextJson : IEntitySerializationContext, IDisposable
    {
        /// <summary>
        /// Holds the array reference the archive exposed as SerializationBuffer at construction. It
        /// is read once, so a buffer the archive swaps in later is not seen here.
        /// </summary>
        public byte[] Buffer { get; }

        public bool Binary => false;

        /// <summary>
        /// Every entity reached through a list or an entity property is handed to this archive
        /// through EnqueueContent; this class never writes those entities' own properties.
        /// </summary>
        private ArchiveWriter Archive { get; }

        /// <summary>
        /// All output goes through this writer. Each overload pairs every WriteStart call with a
        /// WriteEnd call, so it leaves the writer at the nesting depth it found.
        /// </summary>
        private JsonWriter Writer { get; set; }

        /// <summary>
        /// A null archive throws ArgumentNullException before anything is stored, and the buffer is
        /// read from the archive only after that check.
        /// </summary>
        public EntitySerializationContextJson(ArchiveWriter archive, JsonWriter writer)
        {
            Archive = archive ?? throw new ArgumentNullException(nameof(archive));
            Buffer = archive.SerializationBuffer;
            Writer = writer;
        }

        /// <summary>
        /// Writes the list as an object named by instance.Name, not by a Caption. The object holds
        /// a type name, the item count and an Items array of canonical ids in index order. An empty
        /// list gives ItemCount 0 and an empty array, and nothing is enqueued.
        /// </summary>
        public void Serialize(IEntityList instance)
        {
            Writer.WriteStartObject(instance.Name);
            // The type name written here is EntityList's, whatever concrete type implements the
            // interface that was passed in.
            Writer.WriteString("PropertyType", typeof(EntityList).FullName);
            Writer.WriteNumber("ItemCount", instance.Count);
            Writer.WriteStartArray("Items");
            // For Count 3 this visits indices 0, 1 and 2, writing each id and then enqueuing that
            // item, so ItemCount always equals the length of the Items array.
            for (ulong index = 0; index < instance.Count; ++index)
            {
                Writer.WriteString(instance[index].Id.ToCanonicalFormat());
                // Queuing each item lets the archive serialize the item's own properties
                // elsewhere; this array only links to the items by id.
                Archive.EnqueueContent(instance[index]);
            }
            Writer.WriteEndArray();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Unlike the other value overloads, the box has no PropertyValue key. Its corners go in
        /// sibling Min and Max objects, each with X, Y and Z keys.
        /// </summary>
        public void Serialize(IPropertyAlignedBox instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.AlignedBox).FullName);
            Writer.WriteStartObject("Min");
            Writer.WriteNumber("X", instance.Value.Min.X);
            Writer.WriteNumber("Y", instance.Value.Min.Y);
            Writer.WriteNumber("Z", instance.Value.Min.Z);
            Writer.WriteEndObject();
            Writer.WriteStartObject("Max");
            Writer.WriteNumber("X", instance.Value.Max.X);
            Writer.WriteNumber("Y", instance.Value.Max.Y);
            Writer.WriteNumber("Z", instance.Value.Max.Z);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The channels are written flat, in R, G, B, A order, next to PropertyType rather than
        /// inside a PropertyValue object.
        /// </summary>
        public void Serialize(IPropertyColor instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Color).FullName);
            Writer.WriteNumber("R", instance.Value.R);
            Writer.WriteNumber("G", instance.Value.G);
            Writer.WriteNumber("B", instance.Value.B);
            Writer.WriteNumber("A", instance.Value.A);
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Writes a reference, not the entity itself: the object holds EntityType and EntityId keys
        /// instead of PropertyType and PropertyValue.
        /// </summary>
        public void Serialize(IPropertyEntity instance)
        {
            Writer.WriteStartObject(instance.Caption);
            if (instance.Value != null)
            {
                // EntityType is the full name of the runtime type, so a subclass is recorded under
                // its own name. The referenced entity is then queued so the archive serializes it
                // too.
                Writer.WriteString("EntityType", instance.Value.GetType().FullName);
                Writer.WriteString("EntityId", instance.Value?.Id.ToCanonicalFormat());
                Archive.EnqueueContent(instance.Value);
            }
            else
            {
                // A null reference is written as the literal type name None with the nil id, so
                // both keys stay present, and nothing is enqueued.
                Writer.WriteString("EntityType", "None");
                Writer.WriteString("EntityId", UniqueId.Nil.ToCanonicalFormat());
            }
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Stores the member name instead of the number, with the enum's full type name as
        /// PropertyType. A value that matches no named constant makes Enum.GetName return null.
        /// </summary>
        public void Serialize(IPropertyEnumeration instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", instance.Type.FullName);
            Writer.WriteString("PropertyValue", Enum.GetName(instance.Type, instance.Value));
            Writer.WriteEndObject();
        }

        /// <summary>
        /// PropertyType is typeof(long).FullName, which is System.Int64, and the value is written
        /// as a JSON number.
        /// </summary>
        public void Serialize(IPropertyInteger instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(long).FullName);
            Writer.WriteNumber("PropertyValue", instance.Value);
            Writer.WriteEndObject();
        }

        /// <summary>
        /// From here on, the vector overloads share one shape: PropertyType plus a PropertyValue
        /// object whose keys are the component names, here X and Y.
        /// </summary>
        public void Serialize(IPropertyInteger2 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Integer2).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Same shape as the two-component form, with a third key, Z.
        /// </summary>
        public void Serialize(IPropertyInteger3 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Integer3).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Four components are written in X, Y, Z, W order.
        /// </summary>
        public void Serialize(IPropertyInteger4 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Integer4).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteNumber("W", instance.Value.W);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Matrix elements are written row by row (N11, N12, then N21, N22), so the key order
        /// follows a row-major reading.
        /// </summary>
        public void Serialize(IPropertyInteger2x2 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Integer2x2).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("N11", instance.Value.N11);
            Writer.WriteNumber("N12", instance.Value.N12);
            Writer.WriteNumber("N21", instance.Value.N21);
            Writer.WriteNumber("N22", instance.Value.N22);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Nine elements, written row-major from N11 to N33.
        /// </summary>
        public void Serialize(IPropertyInteger3x3 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Integer3x3).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("N11", instance.Value.N11);
            Writer.WriteNumber("N12", instance.Value.N12);
            Writer.WriteNumber("N13", instance.Value.N13);
            Writer.WriteNumber("N21", instance.Value.N21);
            Writer.WriteNumber("N22", instance.Value.N22);
            Writer.WriteNumber("N23", instance.Value.N23);
            Writer.WriteNumber("N31", instance.Value.N31);
            Writer.WriteNumber("N32", instance.Value.N32);
            Writer.WriteNumber("N33", instance.Value.N33);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Sixteen elements, written row-major from N11 to N44.
        /// </summary>
        public void Serialize(IPropertyInteger4x4 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Integer4x4).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("N11", instance.Value.N11);
            Writer.WriteNumber("N12", instance.Value.N12);
            Writer.WriteNumber("N13", instance.Value.N13);
            Writer.WriteNumber("N14", instance.Value.N14);
            Writer.WriteNumber("N21", instance.Value.N21);
            Writer.WriteNumber("N22", instance.Value.N22);
            Writer.WriteNumber("N23", instance.Value.N23);
            Writer.WriteNumber("N24", instance.Value.N24);
            Writer.WriteNumber("N31", instance.Value.N31);
            Writer.WriteNumber("N32", instance.Value.N32);
            Writer.WriteNumber("N33", instance.Value.N33);
            Writer.WriteNumber("N34", instance.Value.N34);
            Writer.WriteNumber("N41", instance.Value.N41);
            Writer.WriteNumber("N42", instance.Value.N42);
            Writer.WriteNumber("N43", instance.Value.N43);
            Writer.WriteNumber("N44", instance.Value.N44);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Writes the Boolean member as JSON true or false instead of Value, while PropertyType
        /// still names the Logical type.
        /// </summary>
        public void Serialize(IPropertyLogical instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Logical).FullName);
            Writer.WriteBoolean("PropertyValue", instance.Boolean);
            Writer.WriteEndObject();
        }

        /// <summary>
        /// PropertyType is System.UInt64, and the value is written unchanged as a JSON number.
        /// </summary>
        public void Serialize(IPropertyNatural instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(UInt64).FullName);
            Writer.WriteNumber("PropertyValue", instance.Value);
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The natural vectors and matrices below mirror the integer ones key for key and differ
        /// only in the PropertyType name.
        /// </summary>
        public void Serialize(IPropertyNatural2 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Natural2).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyNatural3 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Natural3).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyNatural4 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Natural4).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteNumber("W", instance.Value.W);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyNatural2x2 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Natural2x2).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("N11", instance.Value.N11);
            Writer.WriteNumber("N12", instance.Value.N12);
            Writer.WriteNumber("N21", instance.Value.N21);
            Writer.WriteNumber("N22", instance.Value.N22);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyNatural3x3 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Natural3x3).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("N11", instance.Value.N11);
            Writer.WriteNumber("N12", instance.Value.N12);
            Writer.WriteNumber("N13", instance.Value.N13);
            Writer.WriteNumber("N21", instance.Value.N21);
            Writer.WriteNumber("N22", instance.Value.N22);
            Writer.WriteNumber("N23", instance.Value.N23);
            Writer.WriteNumber("N31", instance.Value.N31);
            Writer.WriteNumber("N32", instance.Value.N32);
            Writer.WriteNumber("N33", instance.Value.N33);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyNatural4x4 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Natural4x4).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("N11", instance.Value.N11);
            Writer.WriteNumber("N12", instance.Value.N12);
            Writer.WriteNumber("N13", instance.Value.N13);
            Writer.WriteNumber("N14", instance.Value.N14);
            Writer.WriteNumber("N21", instance.Value.N21);
            Writer.WriteNumber("N22", instance.Value.N22);
            Writer.WriteNumber("N23", instance.Value.N23);
            Writer.WriteNumber("N24", instance.Value.N24);
            Writer.WriteNumber("N31", instance.Value.N31);
            Writer.WriteNumber("N32", instance.Value.N32);
            Writer.WriteNumber("N33", instance.Value.N33);
            Writer.WriteNumber("N34", instance.Value.N34);
            Writer.WriteNumber("N41", instance.Value.N41);
            Writer.WriteNumber("N42", instance.Value.N42);
            Writer.WriteNumber("N43", instance.Value.N43);
            Writer.WriteNumber("N44", instance.Value.N44);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The real value is never written. Every password property produces the same fixed
        /// placeholder, and PropertyType is the literal Password rather than a .NET type name, so
        /// reading the JSON back cannot restore the original.
        /// </summary>
        public void Serialize(IPropertyPassword instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", "Password");
            Writer.WriteString("PropertyValue", "(redacted)");
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The quaternion's components are written in X, Y, Z, W order, the same keys as the
        /// four-component vectors, so only PropertyType tells them apart.
        /// </summary>
        public void Serialize(IPropertyQuaternion instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Quaternion).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteNumber("W", instance.Value.W);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// PropertyType is System.Double, and the value is written as a JSON number.
        /// </summary>
        public void Serialize(IPropertyReal instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Double).FullName);
            Writer.WriteNumber("PropertyValue", instance.Value);
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyReal2 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Real2).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyReal3 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Real3).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyReal4 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Real4).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X", instance.Value.X);
            Writer.WriteNumber("Y", instance.Value.Y);
            Writer.WriteNumber("Z", instance.Value.Z);
            Writer.WriteNumber("W", instance.Value.W);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Real matrices use X-prefixed keys (X11 to X22) where the integer and natural matrices
        /// use N, so a reader has to pick key names by PropertyType.
        /// </summary>
        public void Serialize(IPropertyReal2x2 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Real2x2).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X11", instance.Value.X11);
            Writer.WriteNumber("X12", instance.Value.X12);
            Writer.WriteNumber("X21", instance.Value.X21);
            Writer.WriteNumber("X22", instance.Value.X22);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void Serialize(IPropertyReal3x3 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Real3x3).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X11", instance.Value.X11);
            Writer.WriteNumber("X12", instance.Value.X12);
            Writer.WriteNumber("X13", instance.Value.X13);
            Writer.WriteNumber("X21", instance.Value.X21);
            Writer.WriteNumber("X22", instance.Value.X22);
            Writer.WriteNumber("X23", instance.Value.X23);
            Writer.WriteNumber("X31", instance.Value.X31);
            Writer.WriteNumber("X32", instance.Value.X32);
            Writer.WriteNumber("X33", instance.Value.X33);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// Sixteen elements, written row-major from X11 to X44.
        /// </summary>
        public void Serialize(IPropertyReal4x4 instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(Math.Real4x4).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber("X11", instance.Value.X11);
            Writer.WriteNumber("X12", instance.Value.X12);
            Writer.WriteNumber("X13", instance.Value.X13);
            Writer.WriteNumber("X14", instance.Value.X14);
            Writer.WriteNumber("X21", instance.Value.X21);
            Writer.WriteNumber("X22", instance.Value.X22);
            Writer.WriteNumber("X23", instance.Value.X23);
            Writer.WriteNumber("X24", instance.Value.X24);
            Writer.WriteNumber("X31", instance.Value.X31);
            Writer.WriteNumber("X32", instance.Value.X32);
            Writer.WriteNumber("X33", instance.Value.X33);
            Writer.WriteNumber("X34", instance.Value.X34);
            Writer.WriteNumber("X41", instance.Value.X41);
            Writer.WriteNumber("X42", instance.Value.X42);
            Writer.WriteNumber("X43", instance.Value.X43);
            Writer.WriteNumber("X44", instance.Value.X44);
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The value is written through ToString rather than a canonical formatter, so the text is
        /// whatever ShortId's ToString returns.
        /// </summary>
        public void Serialize(IPropertyShortId instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(ShortId).FullName);
            Writer.WriteString("PropertyValue", instance.Value.ToString());
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The only overload with no wrapping object and no PropertyType: the caption becomes the
        /// key and the text becomes its value, for example "Title": "Hello".
        /// </summary>
        public void Serialize(IPropertyString instance)
        {
            Writer.WriteString(instance.Caption, instance.Value);
        }

        /// <summary>
        /// Uses the same canonical text form that list items and entity references use for their
        /// ids.
        /// </summary>
        public void Serialize(IPropertyUniqueId instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(UniqueId).FullName);
            Writer.WriteString("PropertyValue", instance.Value.ToCanonicalFormat());
            Writer.WriteEndObject();
        }

        /// <summary>
        /// The keys come from nameof, so renaming Major, Minor, Build, Edition, Stage or Platform
        /// on the version type changes the JSON keys. The three enum members are written by name,
        /// not by number.
        /// </summary>
        public void Serialize(IPropertyVersion instance)
        {
            Writer.WriteStartObject(instance.Caption);
            Writer.WriteString("PropertyType", typeof(ProductVersion).FullName);
            Writer.WriteStartObject("PropertyValue");
            Writer.WriteNumber(nameof(instance.Value.Major), instance.Value.Major);
            Writer.WriteNumber(nameof(instance.Value.Minor), instance.Value.Minor);
            Writer.WriteNumber(nameof(instance.Value.Build), instance.Value.Build);
            Writer.WriteString(nameof(instance.Value.Edition), Enum.GetName(typeof(ProductEdition), instance.Value.Edition));
            Writer.WriteString(nameof(instance.Value.Stage), Enum.GetName(typeof(ProductStage), instance.Value.Stage));
            Writer.WriteString(nameof(instance.Value.Platform), Enum.GetName(typeof(ProductPlatform), instance.Value.Platform));
            Writer.WriteEndObject();
            Writer.WriteEndObject();
        }

        public void ExperimentalSerializeBLOB(byte[] data, int count)
        {
        }

        /// <summary>
        /// Calls ReleaseResources(true), whose only effect is to suppress this object's finalizer.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources(true);
        }

        /// <summary>
        /// The disposing flag separates a Dispose call from finalization. Only the Dispose path
        /// suppresses finalization, and neither path touches Archive or Writer.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            if (disposing)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called; with disposing set to false, ReleaseResources
        /// then does nothing.
        /// </summary>
        ~EntitySerializationContextJson()
        {
            ReleaseResources(false);
        }
    }
}
