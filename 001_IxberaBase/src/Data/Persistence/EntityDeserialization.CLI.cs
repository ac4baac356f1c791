using System;
using Ixbera;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Defines a public method that deserializes instances from a binary stream.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple=false, Inherited=false)]
    public class EntityDeserializationAttribute : Attribute
    {
        /// <summary>
        /// Creates a new EntityDeserializationAttribute object.
        /// </summary>
        public EntityDeserializationAttribute()
        {
        }
    }
}
