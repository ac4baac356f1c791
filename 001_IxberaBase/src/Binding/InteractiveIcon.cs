/*
 * Holds three image objects for an icon's base, hover and pushed looks; only subclasses can set
 * them, since the setters and constructor are protected.
 */
namespace Ixbera.Base.Binding
{
    public abstract class InteractiveIcon
    {
        #region Properties

        public object BaseImage { get; protected set; }

        public object HoverImage { get; protected set; }

        public object PushImage { get; protected set; }

        #endregion

        #region Construction

        protected InteractiveIcon()
        {
        }

        #endregion
    }
}
