/*
 * Top of the material database: itself a material group, it exposes five get-only subgroups for
 * casting, molding, exothermic, heat exchange and special fluid entries.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Main.Analysis
{
    public interface IMaterialDatabaseRoot : IMaterialGroup
    {
        IMaterialGroup CastingMaterials
        {
            get;
        }

        IMaterialGroup MoldingMaterials
        {
            get;
        }

        IMaterialGroup ExothermicCompounds
        {
            get;
        }

        IMaterialGroup HeatExchangeDevices
        {
            get;
        }

        IMaterialGroup SpecialFluids
        {
            get;
        }
    }
}
