/*
 * Turns a curve into a 2D polyline wireframe by sampling it at a set of parameter values and
 * plotting one chosen quantity per sample on each screen axis. Sample builds the parameter list
 * separately for the horizontal and vertical axes, but both lists come from the same routine and
 * so match one to one. For splines the parameters are spread per knot span; for other curves they
 * are spaced evenly. Each axis either keeps the parameter itself or maps it to one component of
 * the curve's value. CreateMesh then joins consecutive (horizontal, vertical) pairs into line
 * segments.
 */
using System;
using System.Linq;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using ISpline = Ixbera.Main.Data.ISpline;
using ICurve = Ixbera.Main.Data.ICurve;
using ICurveReal = Ixbera.Main.Data.ICurveReal;
using ICurveReal2 = Ixbera.Main.Data.ICurveReal2;

namespace Ixbera.Main.Plotting
{
    public static class CurveSampling
    {
        public static void Sample(ICurve curve, IRenderMesh mesh, ulong samples, double margin, CurveAxis horizontalAxis, CurveAxis verticalAxis)
        {
            if (curve == null)
            {
                throw new ArgumentNullException(nameof(curve));
            }

            // The count is unsigned, so only zero is rejected here.
            if (samples < 1)
            {
                throw new ArgumentException("Sample count must be greater than zero.", nameof(samples));
            }

            // The boolean results are not checked. An axis that cannot be evaluated leaves its
            // array null, and CreateMesh then clears the mesh.
            TrySampleAxis(curve, horizontalAxis, samples, margin, out var horizontalValues);
            TrySampleAxis(curve, verticalAxis, samples, margin, out var verticalValues);

            CreateMesh(mesh, horizontalValues, verticalValues);
        }

        /// <summary>
        /// Builds the parameter list and then projects it onto the requested axis. ValueX through
        /// ValueW select component indices 0 to 3 of the curve's value. An unknown axis yields null
        /// and false.
        /// </summary>
        private static bool TrySampleAxis(ICurve curve, CurveAxis axis, ulong samples, double margin, out double[] values)
        {
            double[] parameters;
            if (curve is ISpline spline)
            {
                parameters = FindSplineParameters(spline, samples, margin);
            }
            else
            {
                parameters = FindCurveParameters(curve, samples, margin);
            }

            switch (axis)
            {
                case CurveAxis.ParameterT:
                    values = parameters;
                    return true;

                case CurveAxis.ValueX:
                    return TryEvaluateCurve(curve, 0, parameters, out values);

                case CurveAxis.ValueY:
                    return TryEvaluateCurve(curve, 1, parameters, out values);

                case CurveAxis.ValueZ:
                    return TryEvaluateCurve(curve, 2, parameters, out values);

                case CurveAxis.ValueW:
                    return TryEvaluateCurve(curve, 3, parameters, out values);
            }

            values = null;
            return false;
        }

        /// <summary>
        /// Tries the curve's value types from lowest dimension to highest and uses the first one
        /// that has the requested component. For example, axis 2 skips the one- and two-dimensional
        /// checks and is read from a three- or four-dimensional curve. If no type fits, for example
        /// axis 2 on a two-dimensional curve, it returns null and false.
        /// </summary>
        private static bool TryEvaluateCurve(ICurve curve, ulong axis, double[] parameters, out double[] values)
        {
            if (curve is ICurveReal cr1 && axis == 0)
            {
                values = new double[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = cr1.Evaluate(parameters[i]);
                }

                return true;
            }

            if (curve is ICurveReal2 cr2 && axis <= 1)
            {
                values = new double[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = cr2.Evaluate(parameters[i])[axis];
                }

                return true;
            }

            if (curve is ICurveReal3 cr3 && axis <= 2)
            {
                values = new double[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = cr3.Evaluate(parameters[i])[axis];
                }

                return true;
            }

            if (curve is ICurveReal4 cr4 && axis <= 3)
            {
                values = new double[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = cr4.Evaluate(parameters[i])[axis];
                }

                return true;
            }

            values = null;
            return false;
        }

        /// <summary>
        /// Spaces the samples evenly from ParameterMin minus margin to ParameterMax plus margin,
        /// including both ends. For example, with range 0..1, margin 0.5 and 5 samples, dp = 2 / 4
        /// = 0.5, which gives -0.5, 0, 0.5, 1, 1.5.
        /// </summary>
        private static double[] FindCurveParameters(ICurve curve, ulong samples, double margin)
        {
            var parameters = new double[samples];

            var parameterMin = curve.ParameterMin - margin;
            var parameterMax = curve.ParameterMax + margin;

            var dp = (parameterMax - parameterMin) / ((ulong)samples - 1);
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = parameterMin + (i * dp);
            }

            return parameters;
        }

        private static double[] FindSplineParameters(ISpline spline, ulong samples, double margin)
        {
            var knotCount = spline.KnotList.Count;
            // With no knots an empty array is returned, and CreateMesh clears the mesh.
            if (knotCount == 0)
            {
                return Array.Empty<double>();
            }

            // Splits the range into knotCount + 1 spans: a lead-in from the lower margin to the
            // first knot, one span between each pair of neighbouring knots, and a tail from the
            // last knot to the upper margin.
            ulong outerSegments = (knotCount - 1) + 2;
            // Every span gets the same number of samples, at least one, so the total can differ
            // from the requested count. For example, 3 knots and 10 samples give 4 spans of 2
            // samples each, and 4 * 2 + 1 = 9 parameters.
            ulong segmentSamples = Function.Max(samples / outerSegments, 1);
            // The extra slot holds the closing endpoint, which the inclusive tail loop writes.
            var totalSamples = (segmentSamples * outerSegments) + 1;

            var parameters = new double[totalSamples];

            var parameterMin = spline.ParameterMin - margin;
            var parameterMax = spline.ParameterMax + margin;
            var knots = spline.Knots.Select(k => k.Parameter).ToArray();

            int index = 0;

            {
                var s0 = parameterMin;
                // Each span starts at its left end and stops one step short of its right end. The
                // next span supplies that point, so knots are never duplicated.
                var ds = (knots[0] - s0) / segmentSamples;
                for (ulong i = 0; i < segmentSamples; i++)
                {
                    parameters[index++] = s0 + (i * ds);
                }
            }

            for (ulong j = 0; j < (ulong)(knots.Length - 1); j++)
            {
                var s0 = knots[j];
                var ds = (knots[j + 1] - s0) / segmentSamples;
                for (ulong i = 0; i < segmentSamples; i++)
                {
                    parameters[index++] = s0 + (i * ds);
                }
            }

            {
                var s0 = knots[knotCount - 1];
                var ds = (parameterMax - s0) / segmentSamples;
                // The loop uses <= so the last parameter lands exactly on parameterMax.
                for (ulong i = 0; i <= segmentSamples; i++)
                {
                    parameters[index++] = s0 + (i * ds);
                }
            }

            return parameters;
        }

        private static void CreateMesh(IRenderMesh mesh, double[] horizontalValues, double[] verticalValues)
        {
            // A polyline needs at least two points, so missing or too-short input empties the mesh
            // instead of building it.
            if ((horizontalValues == null) || (verticalValues == null) || (horizontalValues.Length < 2) || (verticalValues.Length < 2))
            {
                mesh.Clear();
                return;
            }

            // Both arrays come from the same parameter routine, so any length mismatch is treated
            // as an internal error.
            if (horizontalValues.Length != verticalValues.Length)
            {
                throw new Exception("Internal error trying to sample the spline.");
            }

            var vertices = new Real3[horizontalValues.Length];
            var normals = new Real3[horizontalValues.Length];
            var edges = new Natural2[horizontalValues.Length - 1];

            // Vertices lie in the z = 0 plane. Each normal is +X because a wireframe line has no
            // surface orientation.
            vertices[0] = new Real3(horizontalValues[0], verticalValues[0], 0);
            normals[0] = Real3.PositiveX3;

            for (int i = 1; i < horizontalValues.Length; i++)
            {
                vertices[i] = new Real3(horizontalValues[i], verticalValues[i], 0);
                normals[i] = Real3.PositiveX3;
                // Edge i - 1 joins vertex i - 1 to vertex i, so n points give n - 1 edges in
                // sampling order.
                edges[i - 1] = new Natural2((ulong)(i - 1), (ulong)i);
            }

            mesh.SetWireframeData((ulong)vertices.Length, (ulong)edges.Length, vertices, normals, edges);
        }
    }
}
