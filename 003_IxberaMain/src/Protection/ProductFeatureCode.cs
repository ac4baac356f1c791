/*
 * Feature codes are distinct powers of two with None at zero, so bitwise OR combines them without
 * overlap; for example 1 | 16 gives 17.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Math;

namespace Ixbera.Main.Protection
{
	public enum ProductFeatureCode: UInt64 
	{
		None = 0,
		ModulusCalculation = 1,
		GatingAndFeedingDesign = 2,
		SculptingToolkit = 4,
		ConstructiveSolidGeometry = 8,
		ThermalSimulation = 16,
		MaterialDatabase = 32,
		GeometricAnalysis = 64,
		PluginsAndScripting = 128
	}
}
