/*
 * Writes the Models entity list to Filepath in a ModelFileFormat, with a Fusion flag; Start
 * returns nothing, so the outcome is read back through LastError.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Main.Cascade
{
    public interface IModelExporter : IEntity
    {
        IEntityList Models { get; }

        string Filepath
        {
            get; set;
        }

        ModelFileFormat Format
        {
            get; set;
        }

        bool Fusion
        {
            get; set;
        }

        string LastError
        {
            get;
        }

        void Start();
    }
}
