/*
 * Fills every cell of a dense scalar field with a test pattern, either a radial gradient or a
 * checkerboard, visiting the cells with x varying fastest.
 */
using Ixbera.Base.Math;

namespace Ixbera.Main.Data
{
	public static class RegularFieldHelper
	{
		public static void CreateRadialGradient(IDenseScalarField<double> field)
		{
			Real3 center = field.WorldBounds.Center;
			Real3 size = field.WorldBounds.Extents;
			Natural3 resolution = field.GridResolution;

			for (ulong z = 0; z < resolution.Z; z++)
			{
				for (ulong y = 0; y < resolution.Y; y++)
				{
					for (ulong x = 0; x < resolution.X; x++)
					{
						Natural3 position = new Natural3(x, y, z);

						Real3 worldPosition = field.GridToWorld(position);

						double distance = (center - worldPosition).Magnitude;

						// Dividing by the magnitude of the bounds' extents makes the value 0 at
						// the center and independent of world units.
						double radialDistance = distance / size.Magnitude;

						field[position] = radialDistance;
					}
				}
			}
		}

		public static void CreateCheckerboard(IDenseScalarField<double> field)
		{
			Natural3 resolution = field.GridResolution;

			for (ulong z = 0; z < resolution.Z; z++)
			{
				for (ulong y = 0; y < resolution.Y; y++)
				{
					for (ulong x = 0; x < resolution.X; x++)
					{
						Natural3 position = new Natural3(x, y, z);

						// Using the parity of x + y + z makes face neighbors differ: (0,0,0) gets
						// 1 and (1,0,0) gets 0.
						if ((x + y + z) % 2 == 0)
						{
							field[position] = 1;
						}
						else
						{
							field[position] = 0;
						}
					}
				}
			}
		}
	}
}
