using System;
using System.Collections.Generic;

namespace Ixbera.Main
{
    /// <summary>Ear-clipping triangulation of the planar outline that the measuring tool draws.</summary>
    public static class MeasuringTesselation
    {
        /// <summary>
        /// Takes the outline as flat x, y pairs (a last point repeating the first closes the ring)
        /// and returns three point indices per triangle. The outline ends at the first entry of
        /// holeIndices, if any; holes are not cut out.
        /// </summary>
        public static List<int> Tessellate(IList<double> data, IList<int> holeIndices)
        {
            var count = ((holeIndices != null) && (holeIndices.Count > 0)) ? holeIndices[0] : data.Count / 2;
            var ring = new List<int>();
            for (int n = 0; n < count; n++)
            {
                ring.Add(n);
            }
            if ((count > 1) && (data[0] == data[2 * count - 2]) && (data[1] == data[2 * count - 1]))
            {
                ring.RemoveAt(count - 1);
            }

            // The sign of the enclosed area tells the winding, so convex corners can be told apart.
            var area = 0.0;
            for (int n = 0; n < ring.Count; n++)
            {
                var next = ring[(n + 1) % ring.Count];
                area += data[2 * ring[n]] * data[2 * next + 1] - data[2 * next] * data[2 * ring[n] + 1];
            }
            var winding = System.Math.Sign(area);

            var triangles = new List<int>();
            var index = 0;
            var idle = 0;
            while ((ring.Count >= 3) && (idle < ring.Count))
            {
                var a = ring[(index + ring.Count - 1) % ring.Count];
                var b = ring[index % ring.Count];
                var c = ring[(index + 1) % ring.Count];
                var turn = Cross(data, a, b, c);
                if (turn == 0.0)
                {
                    // A collinear corner encloses nothing and is dropped.
                    ring.RemoveAt(index % ring.Count);
                    idle = 0;
                }
                else if ((System.Math.Sign(turn) == winding) && IsEar(data, ring, a, b, c))
                {
                    triangles.Add(a);
                    triangles.Add(b);
                    triangles.Add(c);
                    ring.RemoveAt(index % ring.Count);
                    idle = 0;
                }
                else
                {
                    index++;
                    idle++;
                }
                if (ring.Count > 0)
                {
                    index %= ring.Count;
                }
            }
            return triangles;
        }

        /// <summary>Twice the signed area of the triangle a, b, c.</summary>
        private static double Cross(IList<double> data, int a, int b, int c)
        {
            double ax = data[2 * a], ay = data[2 * a + 1];
            double bx = data[2 * b], by = data[2 * b + 1];
            double cx = data[2 * c], cy = data[2 * c + 1];
            return (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
        }

        /// <summary>True when no other point of the ring lies inside or on the triangle a, b, c.</summary>
        private static bool IsEar(IList<double> data, List<int> ring, int a, int b, int c)
        {
            foreach (var p in ring)
            {
                if ((p == a) || (p == b) || (p == c))
                {
                    continue;
                }
                var s1 = Cross(data, a, b, p);
                var s2 = Cross(data, b, c, p);
                var s3 = Cross(data, c, a, p);
                if (((s1 >= 0) && (s2 >= 0) && (s3 >= 0)) || ((s1 <= 0) && (s2 <= 0) && (s3 <= 0)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
