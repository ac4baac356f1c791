using System;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Members marked with this attribute are considered as entity serialization methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class EntitySerializationAttribute : Attribute
    {
        #region Construction

        public EntitySerializationAttribute()
        {
        }
        #endregion
    }
}
