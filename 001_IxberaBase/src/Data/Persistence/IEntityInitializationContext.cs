namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Context for the step after loading, when both entity tables can be looked up.
    /// </summary>
    public interface IEntityInitializationContext
    {

        IArchiveManifest Manifest { get; }

        IEntityTable Content { get; }

        IEntityTable Environment { get; }

    }
}
