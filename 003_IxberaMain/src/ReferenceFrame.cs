/*
 * Keeps an axis-aligned rectangle, stored as left, right, bottom and top in Rectangle, and mirrors
 * it into bindable properties for the four corners, width, height, centre position and aspect
 * ratio. The corner and edge setters round the requested point and reshape the rectangle to keep
 * AspectRatio when AspectRatioFixed is set. They leave the rectangle unchanged when
 * ResolutionFixed is set, and then call UpdateProperties to publish rounded values. Edits that
 * arrive through the Width, Height, Position and AspectRatio properties reach change handlers,
 * which rebuild Rectangle and publish again. A FeedbackGuard limits the write-back loop between
 * UpdateProperties and those handlers.
 */
using System;
using Ixbera.Base;
using Text = Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class ReferenceFrame : Entity
    {
        #region Properties

        /// <summary>
        /// The corner setters are private and are used in UpdateProperties. From this class, a
        /// corner moves through the Set*CornerPosition methods, which run the aspect and resolution
        /// rules before publishing.
        /// </summary>
        public Real2 TopLeftCorner
        {
            get => TopLeftCornerProperty.Value;
            private set => TopLeftCornerProperty.Value = value;
        }

        public Real2 TopRightCorner
        {
            get => TopRightCornerProperty.Value;
            private set => TopRightCornerProperty.Value = value;
        }

        public Real2 BottomLeftCorner
        {
            get => BottomLeftCornerProperty.Value;
            private set => BottomLeftCornerProperty.Value = value;
        }

        public Real2 BottomRightCorner
        {
            get => BottomRightCornerProperty.Value;
            private set => BottomRightCornerProperty.Value = value;
        }

        /// <summary>
        /// Writes go to WidthProperty, whose ValueChanged event is handled by WidthChanged once
        /// OnInitialize has subscribed it. Setting Width therefore resizes Rectangle as well as the
        /// displayed value.
        /// </summary>
        public ulong Width
        {
            get => WidthProperty.Value;
            set => WidthProperty.Value = value;
        }

        public ulong Height
        {
            get => HeightProperty.Value;
            set => HeightProperty.Value = value;
        }

        public Integer2 Position
        {
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }

        public bool AspectRatioFixed
        {
            get => AspectRatioFixedProperty.Boolean;
            set => AspectRatioFixedProperty.Boolean = value;
        }

        public bool ResolutionFixed
        {
            get => ResolutionFixedProperty.Boolean;
            set => ResolutionFixedProperty.Boolean = value;
        }

        public double AspectRatio
        {
            get => AspectRatioProperty.Value;
            set => AspectRatioProperty.Value = value;
        }

        /// <summary>
        /// Assigned from desiredResolution in the constructor; no shown code changes it afterwards.
        /// </summary>
        public Natural2 Resolution { get; private set; }

        private Natural2 OriginalResolution { get; }

        /// <summary>
        /// X1 is left, X2 right, X3 bottom and X4 top, kept as unrounded doubles. Every shown
        /// property value is derived from this rectangle by UpdateProperties, so it is the geometry
        /// that the other members read back.
        /// </summary>
        private Real4 Rectangle { get; set; }

        /// <summary>
        /// Width and height of Rectangle. The corner setters compare its Magnitude, the diagonal
        /// length, with the proposed one to tell growing from shrinking.
        /// </summary>
        private Real2 RectangleSize => new Real2(Rectangle.X2 - Rectangle.X1, Rectangle.X4 - Rectangle.X3);

        /// <summary>
        /// Wraps each batch of property writes in UpdateProperties and the dependent-size writes in
        /// WidthChanged and HeightChanged. When TryEnter returns false, those writes are skipped.
        /// </summary>
        private FeedbackGuard Guard { get; }

        #endregion Properties

        #region PropertyWidgets

        public IPropertyReal2 TopLeftCornerProperty { get; }

        public IPropertyReal2 TopRightCornerProperty { get; }

        public IPropertyReal2 BottomLeftCornerProperty { get; }

        public IPropertyReal2 BottomRightCornerProperty { get; }

        public IPropertyNatural WidthProperty { get; }

        public IPropertyNatural HeightProperty { get; }

        public IPropertyInteger2 PositionProperty { get; }

        public IPropertyReal AspectRatioProperty { get; }

        public IPropertyLogical AspectRatioFixedProperty { get; }

        public IPropertyLogical ResolutionFixedProperty { get; }

        #endregion PropertyWidgets

        /// <summary>
        /// Moves the rectangle so its bottom-left corner lands on the rounded position and keeps
        /// its current published size. Unlike the corner and edge setters, it does not check
        /// ResolutionFixed or AspectRatioFixed.
        /// </summary>
        public void Translate(Real2 position)
        {
            position = Function.Round(position, 0);
            // The offset is measured from the already rounded corner properties, not from
            // Rectangle. For example, corner (-100, -50) and position (20.4, 10.6), rounded to
            // (20, 11), give a translation of (120, 61), so top-right (100, 50) becomes (220,
            // 111).
            var translation = position - BottomLeftCorner;
            var bottomLeft = BottomLeftCorner + translation;
            var topLeft = TopLeftCorner + translation;
            var topRight = TopRightCorner + translation;
            var bottomRight = BottomRightCorner + translation;
            var l = bottomLeft.X;
            var r = bottomRight.X;
            var b = bottomLeft.Y;
            var t = topLeft.Y;
            Rectangle = new Real4(l, r, b, t);
            UpdateProperties();
        }

        /// <summary>
        /// Moves the left and top edges to the dragged point while the right and bottom edges stay
        /// anchored. When AspectRatioFixed is set, one of the moving edges is corrected so width
        /// divided by height equals AspectRatio.
        /// </summary>
        public void SetTopLeftCornerPosition(Real2 position)
        {
            position = Function.Round(position, 0);
            var l = position.X1;
            var r = Rectangle.X2;
            var b = Rectangle.X3;
            var t = position.X2;
            var rectangleSize = RectangleSize;
            // Proposed width and height, before any aspect correction.
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (AspectRatioFixed)
                {
                    // Width over height of the proposed rectangle; it is compared with AspectRatio
                    // to see which dimension is out of proportion.
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    // A longer diagonal than the current one counts as growing, and the dimension
                    // that lags is extended. Example with AspectRatio 2 and a 200x100 rectangle
                    // from (-100, -50) to (100, 50): dragging to (-150, 60) proposes 250x110,
                    // ratio about 2.27, diagonal about 273 against 224. That is growing with ratio
                    // at least 2, so the height becomes 250 / 2 = 125 and t = -50 + 125 = 75.
                    if (rectangleSize.Magnitude < positionDifference.Magnitude)
                    {
                        if (ratio < AspectRatio)
                        {
                            var width = AspectRatio * (t - b);
                            l = r - width;
                        }
                        else
                        {
                            var height = (r - l) / AspectRatio;
                            t = b + height;
                        }
                    }
                    else
                    {
                        // Shrinking case: the dependent dimension is recomputed from the other
                        // one. If that would pull the edge past the dragged coordinate, the edge
                        // is pinned back to the dragged coordinate and the other edge is
                        // recomputed from it.
                        if (ratio < AspectRatio)
                        {
                            var height = (r - l) / AspectRatio;
                            t = b + height;
                            if (t < position.X2)
                            {
                                t = position.X2;
                                l = r - (t - b) * AspectRatio;
                            }
                        }
                        else
                        {
                            var width = AspectRatio * (t - b);
                            l = r - width;
                            if (l > position.X1)
                            {
                                l = position.X1;
                                t = b + (r - l) / AspectRatio;
                            }
                        }
                    }
                }

                // Keeps edges from crossing by leaving a 0.1 sliver. After rounding in
                // UpdateProperties, that sliver can round away, so Width or Height can become 0.
                if (l > r)
                    l = r - 0.1;
                if (t < b)
                    t = b + 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            // Runs even when ResolutionFixed leaves Rectangle untouched, so the corner properties
            // are rewritten from the unchanged rectangle.
            UpdateProperties();
        }

        /// <summary>
        /// Same scheme as SetTopLeftCornerPosition, but anchored on the left and bottom edges.
        /// Corrections move r to the right of l (r = l + width), and the crossing guard pushes r
        /// past l rather than l past r.
        /// </summary>
        public void SetTopRightCornerPosition(Real2 position)
        {
            position = Function.Round(position, 0);
            var l = Rectangle.X1;
            var r = position.X1;
            var b = Rectangle.X3;
            var t = position.X2;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                // Without the aspect constraint, the proposed rectangle is stored as is; the clamp
                // below can still adjust it.
                if (!AspectRatioFixed) { Rectangle = new Real4(l, r, b, t); }
                else
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    if (rectangleSize.Magnitude < positionDifference.Magnitude)
                    {
                        if (ratio < AspectRatio)
                        {
                            var width = AspectRatio * (t - b);
                            r = l + width;
                        }
                        else
                        {
                            var height = (r - l) / AspectRatio;
                            t = b + height;
                        }
                    }
                    else
                    {
                        if (ratio < AspectRatio)
                        {
                            var height = (r - l) / AspectRatio;
                            t = b + height;
                            if (t < position.X2)
                            {
                                t = position.X2;
                                r = l + (t - b) * AspectRatio;
                            }
                        }
                        else
                        {
                            var width = AspectRatio * (t - b);
                            r = l + width;
                            // With r anchored from l, the test is mirrored: if the computed right
                            // edge falls short of the dragged x, the edge is pinned there and the
                            // top is recomputed.
                            if (r < position.X1)
                            {
                                r = position.X1;
                                t = b + (r - l) / AspectRatio;
                            }
                        }
                    }
                }

                if (r < l)
                    r = l + 0.1;
                if (t < b)
                    t = b + 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        /// <summary>
        /// Anchored on the right and top edges. Height corrections move b downward (b = t -
        /// height), so the pin test checks whether b ended above the dragged y.
        /// </summary>
        public void SetBottomLeftCornerPosition(Real2 position)
        {
            position = Function.Round(position, 0);
            var l = position.X1;
            var r = Rectangle.X2;
            var b = position.X2;
            var t = Rectangle.X4;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (!AspectRatioFixed) { Rectangle = new Real4(l, r, b, t); }
                else
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    if (rectangleSize.Magnitude < positionDifference.Magnitude)
                    {
                        if (ratio < AspectRatio)
                        {
                            var width = AspectRatio * (t - b);
                            l = r - width;
                        }
                        else
                        {
                            var height = (r - l) / AspectRatio;
                            b = t - height;
                        }
                    }
                    else
                    {
                        if (ratio < AspectRatio)
                        {
                            var height = (r - l) / AspectRatio;
                            b = t - height;
                            // Here the computed bottom would lie above the dragged y. The bottom
                            // is set back to the dragged y and the left edge is widened to match.
                            if (b > position.X2)
                            {
                                b = position.X2;
                                l = r - (t - b) * AspectRatio;
                            }
                        }
                        else
                        {
                            var width = AspectRatio * (t - b);
                            l = r - width;
                            if (l > position.X1)
                            {
                                l = position.X1;
                                b = t - (r - l) / AspectRatio;
                            }
                        }
                    }
                }

                // The bottom edge is kept at least 0.1 below the top, in the same way the left
                // edge is kept left of the right.
                if (l > r)
                    l = r - 0.1;
                if (b > t)
                    b = t - 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        /// <summary>
        /// Anchored on the left and top edges. Width corrections extend r from l and height
        /// corrections extend b down from t, combining the rules of the top-right and bottom-left
        /// setters.
        /// </summary>
        public void SetBottomRightCornerPosition(Real2 position)
        {
            position = Function.Round(position, 0);
            var l = Rectangle.X1;
            var r = position.X1;
            var b = position.X2;
            var t = Rectangle.X4;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (!AspectRatioFixed) { Rectangle = new Real4(l, r, b, t); }
                else
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    if (rectangleSize.Magnitude < positionDifference.Magnitude)
                    {
                        if (ratio < AspectRatio)
                        {
                            var width = AspectRatio * (t - b);
                            r = l + width;
                        }
                        else
                        {
                            var height = (r - l) / AspectRatio;
                            b = t - height;
                        }
                    }
                    else
                    {
                        if (ratio < AspectRatio)
                        {
                            var height = (r - l) / AspectRatio;
                            b = t - height;
                            if (b > position.X2)
                            {
                                b = position.X2;
                                r = l + (t - b) * AspectRatio;
                            }
                        }
                        else
                        {
                            var width = AspectRatio * (t - b);
                            r = l + width;
                            if (r < position.X1)
                            {
                                r = position.X1;
                                b = t - (r - l) / AspectRatio;
                            }
                        }
                    }
                }

                if (r < l)
                    r = l + 0.1;
                if (b > t)
                    b = t - 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        /// <summary>
        /// Moves only the left edge. With the aspect constraint, the height change is split evenly
        /// between top and bottom, so the vertical centre stays put.
        /// </summary>
        public void SetLeftEdgePosition(double x)
        {
            x = Function.Round(x, 0);
            var l = x;
            var r = Rectangle.X2;
            var b = Rectangle.X3;
            var t = Rectangle.X4;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (AspectRatioFixed)
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    var height = t - b;
                    // Example with AspectRatio 2 and a 200x100 rectangle centred on the origin:
                    // moving the left edge to -150 gives width 250, needed height 125 and a
                    // difference of 25. The top becomes 62.5 and the bottom -62.5.
                    var difference = (r - l) / AspectRatio - height;
                    t = t + difference / 2;
                    b = b - difference / 2;
                }

                if (l > r)
                    l = r - 0.1;
                if (t < b)
                    t = b + 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        /// <summary>
        /// Moves only the top edge. With the aspect constraint, the width change is split evenly
        /// between left and right, keeping the horizontal centre. For example, with ratio 2,
        /// raising the top from 50 to 75 on a 200x100 rectangle needs width 250, so each side moves
        /// out by 25.
        /// </summary>
        public void SetTopEdgePosition(double y)
        {
            y = Function.Round(y, 0);
            var l = Rectangle.X1;
            var r = Rectangle.X2;
            var b = Rectangle.X3;
            var t = y;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (AspectRatioFixed)
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    var width = r - l;
                    var difference = AspectRatio * (t - b) - width;
                    l = l - difference / 2;
                    r = r + difference / 2;
                }

                if (l > r)
                    l = r - 0.1;
                if (t < b)
                    t = b + 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        /// <summary>
        /// Mirror of SetLeftEdgePosition for the right edge: the height is rebalanced symmetrically
        /// about the vertical centre.
        /// </summary>
        public void SetRightEdgePosition(double x)
        {
            x = Function.Round(x, 0);
            var l = Rectangle.X1;
            var r = x;
            var b = Rectangle.X3;
            var t = Rectangle.X4;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (AspectRatioFixed)
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    var height = t - b;
                    var difference = (r - l) / AspectRatio - height;
                    t = t + difference / 2;
                    b = b - difference / 2;
                }

                if (r < l)
                    r = l + 0.1;
                if (t < b)
                    t = b + 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        /// <summary>
        /// Mirror of SetTopEdgePosition for the bottom edge: the width is rebalanced symmetrically
        /// about the horizontal centre.
        /// </summary>
        public void SetBottomEdgePosition(double y)
        {
            y = Function.Round(y, 0);
            var l = Rectangle.X1;
            var r = Rectangle.X2;
            var b = y;
            var t = Rectangle.X4;
            var rectangleSize = RectangleSize;
            var positionDifference = new Real2(r - l, t - b);
            if (!ResolutionFixed)
            {
                if (AspectRatioFixed)
                {
                    var ratio = positionDifference.X1 / positionDifference.X2;
                    var width = r - l;
                    var difference = AspectRatio * (t - b) - width;
                    l = l - difference / 2;
                    r = r + difference / 2;
                }

                if (l > r)
                    l = r - 0.1;
                if (b > t)
                    b = t - 0.1;
                Rectangle = new Real4(l, r, b, t);
            }

            UpdateProperties();
        }

        #region Event Handling 

        /// <summary>
        /// Subscribes the size and position handlers after base initialisation, so the property
        /// values assigned in the constructor do not pass through them. AspectRatioChanged is
        /// subscribed in the constructor instead.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            WidthProperty.ValueChanged += WidthChanged;
            HeightProperty.ValueChanged += HeightChanged;
            PositionProperty.ValueChanged += PositionChanged;
        }

        /// <summary>
        /// Detaches the same three handlers that OnInitialize attached, before the base teardown
        /// runs.
        /// </summary>
        protected override void OnDestroy()
        {
            WidthProperty.ValueChanged -= WidthChanged;
            HeightProperty.ValueChanged -= HeightChanged;
            PositionProperty.ValueChanged -= PositionChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Publishes Rectangle to every property using whole-number edges. Width and Height come
        /// from the rounded edges, while Position is the rounded centre of the unrounded edges.
        /// </summary>
        private void UpdateProperties()
        {
            double l = Function.Round(Rectangle.X1, 0);
            double r = Function.Round(Rectangle.X2, 0);
            double b = Function.Round(Rectangle.X3, 0);
            double t = Function.Round(Rectangle.X4, 0);
            // Setting Width, Height and Position below raises their change handlers, which call
            // back into this method. This block only runs when TryEnter succeeds.
            if (Guard.TryEnter())
            {
                TopLeftCorner = new Real2(l, t);
                TopRightCorner = new Real2(r, t);
                BottomLeftCorner = new Real2(l, b);
                BottomRightCorner = new Real2(r, b);
                // Width and Height are cast straight from the rounded edge differences; the
                // crossing guards in the setters keep right at or above left and top at or above
                // bottom.
                Width = (ulong)(r - l);
                Height = (ulong)(t - b);
                // A zero height would divide by zero, so AspectRatio keeps its previous value in
                // that case. The write also passes through the AspectRatio coercion, which returns
                // the current ratio when either flag is set.
                if (Height != 0)
                    AspectRatio = (double)Width / Height;
                // Example: edges -90.4, 110.2, -30, 70 give the centre (9.9, 20), which rounds to
                // (10, 20).
                Position = new Integer2((long)Function.Round((Rectangle.X1 + Rectangle.X2) / 2, 0), (long)Function.Round((Rectangle.X3 + Rectangle.X4) / 2, 0));
                Guard.Exit();
            }
        }

        /// <summary>
        /// Reacts to a new width by keeping the left and bottom edges fixed. With the aspect
        /// constraint, and only when the guard is free, Height is first derived from the width; for
        /// example, width 300 with ratio 2 sets Height to 150. The cast truncates any fraction.
        /// </summary>
        private void WidthChanged(object sender, ValueChangedArgs<ulong> e)
        {
            var width = e.CurrentValue;
            if (AspectRatioFixed && Guard.TryEnter())
            {
                Height = (ulong)((double)width / AspectRatio);
                Guard.Exit();
            }

            // Uses the Height property as it stands at this point, which the guarded block above
            // may just have changed.
            Rectangle = new Real4(Rectangle.X1, Rectangle.X1 + width, Rectangle.X3, Rectangle.X3 + Height);
            UpdateProperties();
        }

        /// <summary>
        /// Counterpart of WidthChanged: the left and bottom edges stay fixed, and with the aspect
        /// constraint Width becomes height times AspectRatio, truncated.
        /// </summary>
        private void HeightChanged(object sender, ValueChangedArgs<ulong> e)
        {
            var height = e.CurrentValue;
            if (AspectRatioFixed && Guard.TryEnter())
            {
                Width = (ulong)((double)height * AspectRatio);
                Guard.Exit();
            }

            Rectangle = new Real4(Rectangle.X1, Rectangle.X1 + Width, Rectangle.X3, Rectangle.X3 + height);
            UpdateProperties();
        }

        /// <summary>
        /// Re-centres the rectangle on Position with the current published size. Dividing by 2d
        /// keeps half an odd width. For example, Position (10, 20), Width 200 and Height 100 give
        /// edges -90, 110, -30 and 70.
        /// </summary>
        private void PositionChanged(object sender, ValueChangedArgs<Integer2> e)
        {
            var l = Position.N1 - Width / 2d;
            var r = l + Width;
            var b = Position.N2 - Height / 2d;
            var t = b + Height;
            Rectangle = new Real4(l, r, b, t);
            UpdateProperties();
        }

        /// <summary>
        /// Applies a new ratio by recomputing the smaller of the two dimensions from the larger
        /// one. For example, Width 200, Height 100 and ratio 4 set Height to 50. That write then
        /// reaches HeightChanged once it is subscribed.
        /// </summary>
        private void AspectRatioChanged(object sender, ValueChangedArgs<double> e)
        {
            if (Width >= Height)
                Height = (ulong)(Width / e.CurrentValue);
            else
                Width = (ulong)(e.CurrentValue * Height);
        }

        #endregion Event Handling

        #region Constructors

        /// <summary>
        /// Builds the starting rectangle centred on the origin, then creates and registers each
        /// property from it. Guard is assigned before Initialize runs.
        /// </summary>
        public ReferenceFrame(Natural2 originalResolution, Natural2 desiredResolution, bool aspectRatioFixed, bool resolutionFixed)
            : base(UniqueId.CreateFromPRNG())
        {
            OriginalResolution = originalResolution;
            Resolution = desiredResolution;

            // Init reference rectangle.
            var cornerX = 0.0;
            var cornerY = 0.0;
            // Neither flag: use the original resolution. Fixed resolution: use the desired
            // resolution. Fixed aspect: keep one original dimension and derive the other from the
            // desired ratio.
            if (!resolutionFixed)
            {
                if (!aspectRatioFixed) { cornerX = OriginalResolution.N1; cornerY = OriginalResolution.N2; }
                else
                {
                    var initialAspect = (double)desiredResolution.N1 / desiredResolution.N2;
                    // A landscape ratio keeps the original height and a portrait or square ratio
                    // keeps the original width. Original 1920x1080 with desired 1280x720 gives
                    // ratio 1.777..., so the rectangle is 1920x1080. Desired 720x1280 gives ratio
                    // 0.5625, so it is 1920 by about 3413.3.
                    if (initialAspect > 1) { cornerX = initialAspect * OriginalResolution.N2; cornerY = OriginalResolution.N2; }
                    else { cornerX = OriginalResolution.N1; cornerY = OriginalResolution.N1 / initialAspect; }
                }
            }
            else { cornerX = Resolution.N1; cornerY = Resolution.N2; }
            // Half of each dimension on either side of zero, so the centre is the origin and
            // matches the zero Position set below.
            Rectangle = new Real4(-cornerX / 2, cornerX / 2, -cornerY / 2, cornerY / 2);

            // Create properties.
            {
                const long aspectRatioPrecision = 12;
                var property = new PropertyReal { Caption = Text.Format.Caption("AspectRatio") };
                property.Precision = aspectRatioPrecision;
                property.Value = (double)desiredResolution.N1 / desiredResolution.N2;
                // Returns the current AspectRatio while either flag is set; otherwise it returns
                // the absolute value of the input.
                property.Coercion = x => AspectRatioFixed || ResolutionFixed ? AspectRatio : Function.Abs(x);
                IPropertyReal propertyInterface = property;
                AspectRatioProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyLogical { Boolean = aspectRatioFixed, Caption = Text.Format.Caption("AspectRatioFixed") };
                IPropertyLogical propertyInterface = property;
                AspectRatioFixedProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyLogical { Boolean = resolutionFixed, Caption = Text.Format.Caption("ResolutionFixed") };
                IPropertyLogical propertyInterface = property;
                ResolutionFixedProperty = property;
                AddFeature(propertyInterface);
            }
            {
                // The corner values are taken from the unrounded starting rectangle;
                // UpdateProperties publishes rounded ones later.
                var property = new PropertyReal2();
                property.Value = new Real2(Rectangle.X1, Rectangle.X4);
                property.Caption = Text.Format.Caption("TopLeftCorner");
                IPropertyReal2 propertyInterface = property;
                TopLeftCornerProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyReal2();
                property.Value = new Real2(Rectangle.X2, Rectangle.X4);
                property.Caption = Text.Format.Caption("TopRightCorner");
                IPropertyReal2 propertyInterface = property;
                TopRightCornerProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyReal2();
                property.Value = new Real2(Rectangle.X1, Rectangle.X3);
                property.Caption = Text.Format.Caption("BottomLeftCorner");
                IPropertyReal2 propertyInterface = property;
                BottomLeftCornerProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyReal2();
                property.Value = new Real2(Rectangle.X2, Rectangle.X3);
                property.Caption = Text.Format.Caption("BottomRightCorner");
                IPropertyReal2 propertyInterface = property;
                BottomRightCornerProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyNatural { Caption = Text.Format.Caption("Width") };
                // The cast truncates a fractional starting width, such as 3413.3 becoming 3413.
                property.Value = (ulong)(Rectangle.X2 - Rectangle.X1);
                property.Label = "X";
                // While ResolutionFixed is set, the lambda returns the current Width instead of
                // the incoming value. The height coercion below does the same for Height.
                property.Coercion = x => ResolutionFixed ? Width : x;
                IPropertyNatural propertyInterface = property;
                WidthProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyNatural { Caption = Text.Format.Caption("Height") };
                property.Value = (ulong)(Rectangle.X4 - Rectangle.X3);
                property.Label = "Y";
                property.Coercion = x => ResolutionFixed ? Height : x;
                IPropertyNatural propertyInterface = property;
                HeightProperty = property;
                AddFeature(propertyInterface);
            }
            {
                var property = new PropertyInteger2 { Caption = Text.Format.Caption("Position") };
                // Zero matches the centre of the starting rectangle, which was built symmetrically
                // about the origin.
                property.Value = Integer2.Zero;
                property.Alignment = VectorAlignment.Row;
                property.Visible = true;
                IPropertyInteger2 propertyInterface = property;
                PositionProperty = property;
                AddFeature(propertyInterface);
            }
            // Subscribed here rather than in OnInitialize and not detached in OnDestroy.
            AspectRatioProperty.ValueChanged += AspectRatioChanged;
            // Created before Initialize, so it exists before any change handler can use it.
            Guard = new FeedbackGuard();
            Initialize(new EntityList());
        }

        #endregion Constructors
    }
}
