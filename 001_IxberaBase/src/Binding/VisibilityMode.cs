/*
 * Four visibility levels, Normal, Advanced, Debug and Hidden, with values 0 to 3.
 */
namespace Ixbera.Base.Binding
{
    public enum VisibilityMode : ulong
    {

        Normal = 0,

        Advanced = 1,

        Debug = 2,

        Hidden = 3

    }
}
