using System;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Members marked with this attribute are considered as entity initialization methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class EntityInitializationAttribute : Attribute
    {
        #region Construction

        public EntityInitializationAttribute()
        {
        }

        #endregion
    }
}
