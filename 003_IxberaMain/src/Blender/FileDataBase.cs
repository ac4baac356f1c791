namespace Ixbera.Main.Blender
{
    /// <summary>
    /// Base class for <see cref="FileData"/> and <see cref="Mesh"/>.
    /// </summary>
    public abstract class FileDataBase
    {
        #region Properties

        /// <summary>
        /// Left unset by the protected default constructor, so derived types built that way must
        /// not assume a reader.
        /// </summary>
        protected FileReader Reader { get; set; }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public FileDataBase(FileReader reader)
        {
            Reader = reader;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected FileDataBase()
        {

        }
    }
}
