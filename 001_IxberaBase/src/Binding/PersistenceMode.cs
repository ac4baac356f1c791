/*
 * Three persistence levels, ordered None, Value and Complete, with ulong values 0 to 2.
 */
namespace Ixbera.Base.Binding
{
    public enum PersistenceMode : ulong
    {

        None = 0,

        Value = 1,

        Complete = 2

    }
}
