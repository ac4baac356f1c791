/*
 * Gives each derived type one shared instance, created with its parameterless constructor the
 * first time Instance is read.
 */
namespace Ixbera.Base
{
    public abstract class Singleton<InstanceType> where InstanceType : Singleton<InstanceType>, new()
    {
        private static InstanceType _Instance;

        public static InstanceType Instance => _Instance ?? (_Instance = new InstanceType());
    }
}
