/*
 * Renders line drawings through one DrawingVisual that the canvas hosts itself. StartDrawing
 * attaches a new visual to the visual and logical trees and opens its DrawingContext. DrawLine
 * strokes segments with the shared pen, and EndDrawing closes the context, which commits them for
 * display.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Ixbera.Main;

using Point = System.Windows.Point;

namespace Ixbera.View.Controls
{
    public sealed class DrawingCanvas : System.Windows.Controls.Canvas
    {
        /// <summary>
        /// Used by every DrawLine call; starts with the theme's normal content brush and thickness
        /// 1.0.
        /// </summary>
        private readonly Pen _pen;
        private readonly List<DrawingVisual> _visuals;
        /// <summary>
        /// True only between StartDrawing and EndDrawing; DrawLine checks it before touching the
        /// context.
        /// </summary>
        private bool _drawingModeEnabled = false;
        private DrawingContext _drawingContext;

        public DrawingCanvas()
        {
            _visuals = new List<DrawingVisual>(1);
            _pen = new Pen(Theme.Current.ContentNormalBrush, 1.0);
        }

        /// <summary>
        /// Only the hosted drawing visual is reported as a child, so the count is 0 or 1.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        public Brush PenBrush
        {
            get { return _pen.Brush; }
            set { _pen.Brush = value; }
        }

        public double PenThickness
        {
            get { return _pen.Thickness; }
            set { _pen.Thickness = value; }
        }

        public void StartDrawing()
        {
            _drawingModeEnabled = true;
            _visuals.Clear();
            _visuals.Add(new DrawingVisual());

            // Add the DrawingVisual to the visual tree.
            AddVisualChild(_visuals[0]);

            AddLogicalChild(_visuals[0]);

            // Retrieve the DrawingContext in order to create new drawing content.
            _drawingContext = _visuals[0].RenderOpen();
        }

        public void EndDrawing()
        {
            _drawingContext.Close();
            _drawingModeEnabled = false;
        }

        /// <summary>
        /// Throws InvalidOperationException before StartDrawing or after EndDrawing.
        /// </summary>
        public void DrawLine(Point start, Point end)
        {
            if (_drawingModeEnabled)
            {
                _drawingContext.DrawLine(_pen, start, end);
            }
            else
            {
                throw new System.InvalidOperationException("Can't draw when drawing mode is disabled");
            }
        }

        /// <summary>
        /// Does nothing when no drawing visual is hosted.
        /// </summary>
        public void DeleteDrawing()
        {
            if (VisualChildrenCount == 1)
            {
                RemoveVisualChild(_visuals[0]);
                RemoveLogicalChild(_visuals[0]);
                _visuals.Clear();
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }
    }
}
