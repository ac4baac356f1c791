using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    //==================================================
    // C L A S S
    // GizmoBoundsLabel
    //==================================================
    public sealed class GizmoBoundsLabel : OverlayText
    {
        //------------------------------
        // P U B L I C   P R O P E R T I E S
        //..............................
        public Real3.Axis Axis { get; }

        //------------------------------
        // P U B L I C   M E T H O D S
        //..............................
        public void Update()
        {
            if (Parent is GizmoBounds bounds)
            {
                // The unit vector for Axis masks the box vectors down to that one axis.
                var axisVector = Real3.FromAxis(Axis);

                // The label sits at Min plus the extent along its own axis only. If Extents is the
                // half-size, an X1 label on a box from (0,0,0) to (4,2,2) lands at (2,0,0).
                Transform.GlobalPosition = bounds.Box.Min + axisVector * bounds.Box.Extents;
                // The masked size vector has a single non-zero component, so its magnitude is the
                // box's length along Axis; a size of 4 shows as "4.00".
                Text = ToString(Function.Magnitude(axisVector * bounds.Box.Size));
            }
        }

        //------------------------------
        // P R I V A T E   M E T H O D S
        //..............................
        private string ToString(double value)
        {
            var decimals = 2;

            // The extreme double values stand for open limits and are shown as words instead of
            // huge numbers.
            if (value == double.MinValue) { return "min"; }
            if (value == double.MaxValue) { return "max"; }

            // The format uses group separators and two fixed decimals, so 1234.5 renders as
            // "1,234.50", subject to the current culture.
            return value.ToString("#,##0." + new string('0', decimals));
        }

        //------------------------------
        // C O N S T R U C T O R S
        //..............................
        public GizmoBoundsLabel(Real3.Axis axis)
        {
            Axis = axis;
            Foreground = Color.Black;
        }
    }
}
