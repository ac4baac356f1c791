/*
 * Archive entity grouping materials, with cloning and two-way copying between groups.
 */
namespace Ixbera.Main.Analysis
{
    public interface IMaterialGroup : IArchiveEntity
    {
        IMaterialGroup Clone();

        void CopyFrom(IMaterialGroup source);

        void CopyTo(IMaterialGroup target);
    }
}
