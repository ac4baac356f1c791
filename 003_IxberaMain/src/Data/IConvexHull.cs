/*
 * Builds a hull from SourceMesh into TargetMesh with a set or automatic tolerance; Execute returns
 * nothing, so SolidVolume and LastError are read afterwards.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Data
{
    public interface IConvexHull : IEntity
    {
        IRenderMesh SourceMesh
        {
            get; set;
        }

        IRenderMesh TargetMesh
        {
            get; set;
        }

        bool AutoTolerance
        {
            get; set;
        }

        double Tolerance
        {
            get; set;
        }

        double SolidVolume
        {
            get;
        }

        string LastError
        {
            get;
        }

        void Execute();
    }
}
