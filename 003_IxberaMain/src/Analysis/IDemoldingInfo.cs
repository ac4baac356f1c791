/*
 * Records, for one part identified by a UniqueId, whether it is mold or cast and the direction
 * used to demold it.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Analysis
{
    public interface IDemoldingInfo : IEntity
    {
        UniqueId Part
        {
            get; set;
        }

        PartCategory Category
        {
            get; set;
        }

        Real3 Direction
        {
            get; set;
        }
    }
}
