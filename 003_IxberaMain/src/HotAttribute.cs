using System;

namespace Ixbera.Main
{
    /// <summary>
    /// Marks an entity persistence handler (construction, serialization, deserialization or
    /// initialization) as hot.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class HotAttribute : Attribute
    {
    }
}
