using System;
using System.Collections;
using System.ComponentModel;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Binding;
using Ixbera.Main.Input;
using Ixbera.Main.Plotting;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents a view that offers functionality for cropping an image.
    /// </summary>
    public sealed class ImageEditor : PresentableEntity
    {
        /// <summary>
        /// Gets the immutable source image.
        /// </summary>
        public ITexture2d SourceImage { get; }

        /// <summary>
        /// Gets the current target/cropped image.
        /// </summary>
        public ITexture2d TargetImage { get; private set; }

        /// <summary>
        /// Gets the temporary image that is modified and later copied over to the target image.
        /// </summary>
        private ITexture2d
            TempImage
        { get; set; }

        /// <summary>
        /// Gets the width of the source frame in pixels.
        /// </summary>
        public ulong
            SourceWidth
        {
            get
            {
                return SourceWidthProperty.Value;
            }

            set
            {
                SourceWidthProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the height of the source frame in pixels.
        /// </summary>
        public ulong
            SourceHeight
        {
            get
            {
                return SourceHeightProperty.Value;
            }

            set
            {
                SourceHeightProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets whether the source frame resolution is locked.
        /// </summary>
        public bool
            SourceResolutionLocked
        {
            get
            {
                return SourceResolutionLockedProperty.Boolean;
            }

            set
            {
                SourceResolutionLockedProperty.Boolean = value;
            }
        }

        /// <summary>
        /// Gets the aspect ratio of the source frame.
        /// </summary>
        public double
            SourceAspectRatio
        {
            get
            {
                return SourceAspectRatioProperty.Value;
            }

            set
            {
                SourceAspectRatioProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the textual representation of the source frame's aspect ratio.
        /// </summary>
        public string
            SourceAspectRatioInput
        {
            get
            {
                return SourceAspectRatioInputProperty.Value;
            }

            set
            {
                SourceAspectRatioInputProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets whether the source frame aspect ratio is locked.
        /// </summary>
        public bool
            SourceAspectRatioLocked
        {
            get
            {
                return SourceAspectRatioLockedProperty.Boolean;
            }

            set
            {
                SourceAspectRatioLockedProperty.Boolean = value;
            }
        }

        /// <summary>
        /// Gets the source frame offset in pixels.
        /// </summary>
        public Integer2
            SourceOffset
        {
            get
            {
                return SourceOffsetProperty.Value;
            }

            set
            {
                SourceOffsetProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the width of the target frame in pixels.
        /// </summary>
        public ulong
            TargetWidth
        {
            get
            {
                return TargetWidthProperty.Value;
            }

            set
            {
                TargetWidthProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the height of the target frame in pixels.
        /// </summary>
        public ulong
            TargetHeight
        {
            get
            {
                return TargetHeightProperty.Value;
            }

            set
            {
                TargetHeightProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets whether the resolution of the target frame is locked.
        /// </summary>
        public bool
            TargetResolutionLocked
        {
            get
            {
                return TargetResolutionLockedProperty.Boolean;
            }

            set
            {
                TargetResolutionLockedProperty.Boolean = value;
            }
        }

        /// <summary>
        /// Gets the aspect ratio of the target frame.
        /// </summary>
        public double
            TargetAspectRatio
        {
            get
            {
                return TargetAspectRatioProperty.Value;
            }

            set
            {
                TargetAspectRatioProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the textual representation of the target frame's aspect ratio.
        /// </summary>
        public string
            TargetAspectRatioInput
        {
            get
            {
                return TargetAspectRatioInputProperty.Value;
            }

            set
            {
                TargetAspectRatioInputProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets whether the aspect ratio of the target frame is locked.
        /// </summary>
        public bool
            TargetAspectRatioLocked
        {
            get
            {
                return TargetAspectRatioLockedProperty.Boolean;
            }

            set
            {
                TargetAspectRatioLockedProperty.Boolean = value;
            }
        }

        /// <summary>
        /// Gets whether the resolution of the target frame can be changed by the user.
        /// </summary>
        public bool
            TargetResolutionUnlockable
        {
            get
            {
                return TargetResolutionLockedProperty.Editable;
            }

            set
            {
                TargetResolutionLockedProperty.Editable = value;
            }
        }

        /// <summary>
        /// Gets whether the aspect ratio of the target frame can be changed by the user.
        /// </summary>
        public bool
            TargetAspectRatioUnlockable
        {
            get
            {
                return TargetAspectRatioLockedProperty.Editable;
            }

            set
            {
                TargetAspectRatioLockedProperty.Editable = value;
            }
        }

        /// <summary>
        /// Gets whether the resolution of the source frame can be changed by the user.
        /// </summary>
        public bool
            SourceResolutionUnlockable
        {
            get
            {
                return SourceResolutionLockedProperty.Editable;
            }

            set
            {
                SourceResolutionLockedProperty.Editable = value;
            }
        }

        /// <summary>
        /// Gets whether the aspect ratio of the source frame can be changed by the user.
        /// </summary>
        public bool
            SourceAspectRatioUnlockable
        {
            get
            {
                return SourceAspectRatioLockedProperty.Editable;
            }

            set
            {
                SourceAspectRatioLockedProperty.Editable = value;
            }
        }

        /// <summary>
        /// Gets the target frame offset in pixels.
        /// </summary>
        public Integer2
            TargetOffset
        {
            get
            {
                return TargetOffsetProperty.Value;
            }

            set
            {
                TargetOffsetProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets property that controls how the original image is filtered during cropping.
        /// </summary>
        public FilterType
            Filter
        {
            get
            {
                return (FilterType)FilterProperty.Value;
            }

            set
            {
                FilterProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// Gets the 3D camera.
        /// </summary>
        public CameraPlot
            Camera
        { get; }

        /// <summary>
        /// Gets the current view.
        /// </summary>
        public WorkspaceView
            View
        { get; }

        /// <summary>
        /// Gets the 3D world.
        /// </summary>
        public ProjectWorkspace
            Workspace
        { get; }

        /// <summary>
        /// Gets the reference frame of the cropping frame.
        /// </summary>
        ReferenceFrame
            TargetFrame
        { get; }

        /// <summary>
        /// Gets the reference frame of the source frame.
        /// </summary>
        ReferenceFrame
            SourceFrame
        { get; }


        /// <summary>
        /// Gets the <see cref="IPropertyNatural"/> that exposes the source width.
        /// </summary>
        public IPropertyNatural
            SourceWidthProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyNatural"/> that exposes the source height.
        /// </summary>
        public IPropertyNatural
            SourceHeightProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyLogical"/> that exposes whether the source frame resolution is locked.
        /// </summary>
        public IPropertyLogical
            SourceResolutionLockedProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyReal"/> that exposes the source aspect ratio.
        /// </summary>
        public IPropertyReal
            SourceAspectRatioProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyString"/> that exposes the textual representation of the source aspect ratio.
        /// </summary>
        public IPropertyString
            SourceAspectRatioInputProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyLogical"/> that exposes whether the source aspect ratio is locked.
        /// </summary>
        public IPropertyLogical
            SourceAspectRatioLockedProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyInteger2"/> that exposes the source frame offset.
        /// </summary>
        public IPropertyInteger2
            SourceOffsetProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyNatural"/> that exposes the target width.
        /// </summary>
        public IPropertyNatural
            TargetWidthProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyNatural"/> that exposes the target height.
        /// </summary>
        public IPropertyNatural
            TargetHeightProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyLogical"/> that exposes whether the target frame resolution is locked.
        /// </summary>
        public IPropertyLogical
            TargetResolutionLockedProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyReal"/> that exposes the target aspect ratio.
        /// </summary>
        public IPropertyReal
            TargetAspectRatioProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyString"/> that exposes the textual representation of the target aspect ratio.
        /// </summary>
        public IPropertyString
            TargetAspectRatioInputProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyLogical"/> that exposes whether the target aspect ratio is locked.
        /// </summary>
        public IPropertyLogical
            TargetAspectRatioLockedProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyInteger2"/> that exposes the target frame offset.
        /// </summary>
        public IPropertyInteger2
            TargetOffsetProperty
        { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyEnumeration"/> that exposes the cropping filter type selection.
        /// </summary>
        public IPropertyEnumeration
            FilterProperty
        { get; }

        /// <summary>
        /// Gets the cropping filter types.
        /// </summary>
        public enum FilterType : ulong
        {
            Point,
            Bilinear,
            CubicHermite
        }

        /// <summary>
        /// Gets the command that crops the image to the simultaneous bounds of the source and target frames.
        /// </summary>
        public ICommand
            CropTargetCommand
        { get; }

        /// <summary>
        /// Gets the command that resets the resolution and position of the source frame to the original values.
        /// </summary>
        public ICommand
            ResetSourceCommand
        { get; }

        /// <summary>
        /// Gets the command that sets the target frame dimensions and transformation to that of the source frame.
        /// </summary>
        public ICommand
            SnapToSourceCommand
        { get; }

        /// <summary>
        /// Gets the command that sets the source frame dimensions and transformation to that of the target frame.
        /// </summary>
        public ICommand
            SnapToTargetCommand
        { get; }

        /// <summary>
        /// Gets the command that adjusts the camera.
        /// </summary>
        public ICommand
            CenterViewCommand
        { get; }


        /// <summary>
        /// Sets the target frame dimensions and transformation to that of the source frame.
        /// </summary>
        public void
            SnapToSource()
        {
            // Width and height are copied before position, and SnapToTarget uses the same order.
            TargetFrame.Width = SourceFrame.Width;
            TargetFrame.Height = SourceFrame.Height;
            TargetFrame.Position = SourceFrame.Position;
        }

        /// <summary>
        /// Sets the source frame dimensions and transformation to that of the target frame.
        /// </summary>
        public void
            SnapToTarget()
        {
            SourceFrame.Width = TargetFrame.Width;
            SourceFrame.Height = TargetFrame.Height;
            SourceFrame.Position = TargetFrame.Position;
        }

        /// <summary>
        /// Resets the resolution and position of the source frame to the original values.
        /// </summary>
        public void
            ResetSource()
        {
            // N1 is the width and N2 the height, the same order used for every Natural2 in this
            // class.
            SourceFrame.Width = SourceImage.Resolution.N1;
            SourceFrame.Height = SourceImage.Resolution.N2;
            SourceFrame.Position = Integer2.Zero;
        }

        /// <summary>
        /// Crops the target frame to the simultaneous bounds of the source and target frames.
        /// </summary>
        public void
            CropTarget()
        {
            // The frames' intersection in frame coordinates, where Y grows upward: bottom takes
            // the higher bottom edge and top the lower top edge. If the frames do not overlap,
            // left ends up greater than right, or bottom greater than top.
            double
                left = Function.Max(SourceFrame.TopLeftCorner.X, TargetFrame.TopLeftCorner.X),
                right = Function.Min(SourceFrame.TopRightCorner.X, TargetFrame.TopRightCorner.X),
                bottom = Function.Max(SourceFrame.BottomLeftCorner.Y, TargetFrame.BottomLeftCorner.Y),
                top = Function.Min(SourceFrame.TopLeftCorner.Y, TargetFrame.TopLeftCorner.Y);
            // The edges are set one after another, so each setter may resize the frame before the
            // next one runs.
            TargetFrame.SetLeftEdgePosition(left);
            TargetFrame.SetRightEdgePosition(right);
            TargetFrame.SetBottomEdgePosition(bottom);
            TargetFrame.SetTopEdgePosition(top);
        }

        /// <summary>
        /// Copies the content in the source frame into the target frame appropriately.
        /// </summary>
        public IEnumerator
            CaptureImage(ICoroutineExecution execution)
        {
            // The capture area takes the size of the source frame in pixels. Each component is
            // clamped to at least 1 so the temporary texture is never zero-sized.
            Real2
                areaSize = SourceFrame.TopRightCorner - SourceFrame.BottomLeftCorner;
            areaSize = Function.Max(areaSize, Real2.One);
            Natural2
                size = new Natural2((ulong)areaSize.X, (ulong)areaSize.Y);
            // Create new blank temporary image large to fit the screen-space crop area and the original image
            TempImage = Application.Instance.DataProvider.CreateTexture2d(size, Color.Black);

            // Create the screen-space crop area on the texture
            CoroutineTask
                task;
            // Each filter resamples the whole SourceImage into TempImage at the source frame's
            // size. The switch must cover every FilterType value; any other value throws.
            if (Filter == FilterType.Point)
            {
                task = new CoroutineTask(ScaleTexturePoint, "ScaleTexturePoint", Application.Instance.UserInterface.DefaultClock);
            }
            else if (Filter == FilterType.Bilinear)
            {
                task = new CoroutineTask(ScaleTextureBilinear, "ScaleTextureBilinear", Application.Instance.UserInterface.DefaultClock);
            }
            else if (Filter == FilterType.CubicHermite)
            {
                task = new CoroutineTask(ScaleTextureCubicHermite, "ScaleTextureCubicHermite", Application.Instance.UserInterface.DefaultClock);
            }
            else
            {
                throw new Exception("Invalid filter type.");
            }
            task.Name = "Capturing Image";
            // The task starts before the dialog is shown. The enumerator resumes only after
            // dialog.Begin() completes, so TempImage is fully written before it is read below.
            task.Execute();

            DialogTask
                dialog = new DialogTask(task);
            yield return dialog.Begin();

            // Create the final texture by applying the crop to the source texture
            TargetImage = Application.Instance.DataProvider.CreateTexture2d(new Natural2(TargetWidth, TargetHeight), Color.Clear);
            // Offset of the target frame's top-left corner from the source frame's top-left
            // corner. Y grows upward in frame space but downward in texture rows, so the Y terms
            // are negated relative to X.
            Real2
                offset = TargetFrame.TopLeftCorner - SourceFrame.TopLeftCorner;
            // A positive offset moves the read position into TempImage; a negative offset moves
            // the write position into TargetImage. Each value is clamped inside its own image.
            // Example: offset (-5, 3) gives originalX 0, cropX 5, originalY 0, cropY 3.
            ulong
                originalX = (ulong)Function.Clamp(offset.X, 0, SourceWidth - 1),
                originalY = (ulong)Function.Clamp(-offset.Y, 0, SourceHeight - 1),
                cropX = (ulong)Function.Clamp(-offset.X, 0, TargetWidth - 1),
                cropY = (ulong)Function.Clamp(offset.Y, 0, TargetHeight - 1);

            // Copies only the overlap that fits in both images from those start points. Target
            // pixels outside it keep Color.Clear.
            ulong
                widthLimit = Function.Min(SourceWidth - originalX, TargetWidth - cropX),
                heightLimit = Function.Min(SourceHeight - originalY, TargetHeight - cropY);
            for (ulong
                     cropRow = 0;
                     cropRow < heightLimit;
                     ++cropRow)
            {
                for (ulong
                         cropColumn = 0;
                         cropColumn < widthLimit;
                         ++cropColumn)
                {
                    Color
                        original = TempImage.GetValue(new Natural2(cropColumn + originalX, cropRow + originalY));
                    TargetImage.SetValue(new Natural2(cropColumn + cropX, cropRow + cropY), original);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Resizes and pans the first-person view so that the source frame is centered in view and as large as possible.
        /// </summary>
        public void
            CenterView()
        {
            // A ScreenResolution of zero height would make the aspect ratio infinite or NaN.
            double
                aspect = View.ScreenResolution.X / View.ScreenResolution.Y,
                fovX,
                fovY,
                cameraDistance;
            AlignedBox
                box = AlignedBox.FromLimits(new Real3(SourceFrame.BottomLeftCorner, 0), new Real3(SourceFrame.TopRightCorner, 0));
            cameraDistance = 8;
            // Fits the longer side of the frame on screen and derives the other axis from the
            // screen aspect ratio, so the frame is not stretched.
            if (box.Size.X < box.Size.Y)
            {
                // The margin around the frame is the frame's longer side divided by 2 *
                // cameraDistance, which is 1/16 of that side for a distance of 8.
                fovY = box.Size.Y / (2 * cameraDistance);
                // Half the horizontal span is (height/2 + margin) * aspect, centred on the frame.
                // This keeps the same pixel scale as the vertical range set below.
                View.SetCameraRangeHorizontal(new Range<double>(box.Center.X - (box.Size.Y / 2 + fovY) * aspect, box.Center.X + (box.Size.Y / 2 + fovY) * aspect));
                View.SetCameraRangeVertical(new Range<double>(SourceFrame.BottomLeftCorner.Y - fovY, SourceFrame.TopLeftCorner.Y + fovY));
            }
            else
            {
                fovX = box.Size.X / (2 * cameraDistance);
                View.SetCameraRangeHorizontal(new Range<double>(SourceFrame.BottomLeftCorner.X - fovX, SourceFrame.BottomRightCorner.X + fovX));
                // Dividing by the aspect ratio here matches multiplying by it in the other branch,
                // for a frame that is wider than it is tall.
                View.SetCameraRangeVertical(new Range<double>(box.Center.Y - (box.Size.X / 2 + fovX) / aspect, box.Center.Y + (box.Size.X / 2 + fovX) / aspect));
            }
        }


        /// <summary>
        /// Makes the computations necessary to scale an image to the target dimensions in bicubic
        /// representation. More specifically, a cubic spline is used to approximate any value of a
        /// needed pixel ((x,y) coordinates) by first using catmull-rom interpolation to create a smooth
        /// curve between the known pixels and then using cubic hermit evaluation to evaluate the value
        /// of each value of x on the curve (whereby the values of x belong to a line segment between 0
        /// and 1). This process is done for each row of the image and then for each column once the y
        /// values of the rows have been calculated.
        /// </summary>
        private IEnumerator
            ScaleTextureCubicHermite(ICoroutineExecution execution)
        {
            ulong
                pixelCount = TempImage.Size;
            execution.Progress = 0;

            Natural2
            resolution = TempImage.Resolution,
                originalResolution = SourceImage.Resolution;
            Color[]
                originalPixelData = new Color[originalResolution.N1 * originalResolution.N2];
            SourceImage.CopyTo(originalPixelData);
            Real4[]
                originalVectorData = new Real4[originalResolution.N1 * originalResolution.N2];

            // Convert the original color values into 4d vectors containing the rgba values.
            for (int
                     index = 0;
                     index < originalPixelData.Length;
                     ++index)
            {
                originalVectorData[index] = originalPixelData[index].ToReal4();
            }

            Color[]
                tempImageData = new Color[resolution.N1 * resolution.N2];
            for (ulong
                     x = 0;
                     x < resolution.N1;
                     ++x)
            {
                for (ulong
                         y = 0;
                         y < resolution.N2;
                         ++y)
                {
                    // Sample the 4x4 area of the original texture (which is the minimum number of sample
                    // area for the cubic method.
                    Real2
                        originalLocation = new Real2(x + 0.5, y + 0.5) / new Real2(resolution.N1, resolution.N2) * new Real2(originalResolution.N1, originalResolution.N2) - new Real2(0.5, 0.5);
                    // Clamped below 0 so the floor and the unsigned casts never see a negative
                    // value. Upper neighbours are clamped to the last row or column instead, which
                    // repeats the edge pixels.
                    originalLocation = Function.Max(originalLocation, Real2.Zero);
                    Real2
                        floorOriginalLocation = Function.Floor(originalLocation),
                        weights = originalLocation - floorOriginalLocation;
                    // x0 and x3 are the outer taps of the 4-tap kernel; the weight is measured
                    // between x1 and x2.
                    ulong
                        x0 = (ulong)Function.Max(0, floorOriginalLocation.X - 1),
                        x1 = (ulong)floorOriginalLocation.X,
                        x2 = (ulong)Function.Min(originalResolution.N1 - 1, floorOriginalLocation.X + 1),
                        x3 = (ulong)Function.Min(originalResolution.N1 - 1, floorOriginalLocation.X + 2),
                        y0 = (ulong)Function.Max(0, floorOriginalLocation.Y - 1),
                        y1 = (ulong)floorOriginalLocation.Y,
                        y2 = (ulong)Function.Min(originalResolution.N2 - 1, floorOriginalLocation.Y + 1),
                        y3 = (ulong)Function.Min(originalResolution.N2 - 1, floorOriginalLocation.Y + 2);
                    Real4
                        c00 = originalVectorData[x0 + y0 * originalResolution.N1],
                        c10 = originalVectorData[x1 + y0 * originalResolution.N1],
                        c20 = originalVectorData[x2 + y0 * originalResolution.N1],
                        c30 = originalVectorData[x3 + y0 * originalResolution.N1],
                        c01 = originalVectorData[x0 + y1 * originalResolution.N1],
                        c11 = originalVectorData[x1 + y1 * originalResolution.N1],
                        c21 = originalVectorData[x2 + y1 * originalResolution.N1],
                        c31 = originalVectorData[x3 + y1 * originalResolution.N1],
                        c02 = originalVectorData[x0 + y2 * originalResolution.N1],
                        c12 = originalVectorData[x1 + y2 * originalResolution.N1],
                        c22 = originalVectorData[x2 + y2 * originalResolution.N1],
                        c32 = originalVectorData[x3 + y2 * originalResolution.N1],
                        c03 = originalVectorData[x0 + y3 * originalResolution.N1],
                        c13 = originalVectorData[x1 + y3 * originalResolution.N1],
                        c23 = originalVectorData[x2 + y3 * originalResolution.N1],
                        c33 = originalVectorData[x3 + y3 * originalResolution.N1];
                    // Evaluate the data at the current area using a cubic curve for each row.
                    Real4
                        x0Interpolation = EvaluateCubicHermite(c00, c10, c20, c30, weights.X),
                        x1Interpolation = EvaluateCubicHermite(c01, c11, c21, c31, weights.X),
                        x2Interpolation = EvaluateCubicHermite(c02, c12, c22, c32, weights.X),
                        x3Interpolation = EvaluateCubicHermite(c03, c13, c23, c33, weights.X);
                    // Evaluate the data using a cubic curve between the previous results.
                    Real4
                        evaluation = EvaluateCubicHermite(x0Interpolation, x1Interpolation, x2Interpolation, x3Interpolation, weights.Y);

                    // Add result to the temporary data storage.
                    ulong
                        index = x + (y * resolution.N1);
                    tempImageData[index] = Color.FromReal4(evaluation);

                    // Update GUI
                    if (pixelCount > 10 && index % ((pixelCount - 1) / 10) == 0)
                    {
                        execution.Progress += 0.1;
                        yield return null;
                    }
                }
            }

            // Copy the temporary image data back to the temporary image.
            TempImage.CopyFrom(tempImageData);

            // Setting Progress to 1 at the end corrects any shortfall from the 0.1 steps above.
            execution.Progress = 1;
            yield return null;
        }

        /// <summary>
        /// Makes the computations necessary to scale an image using bilinear interpolation.
        /// </summary>
        private IEnumerator
            ScaleTextureBilinear(ICoroutineExecution execution)
        {
            ulong
                pixelCount = TempImage.Size;
            execution.Progress = 0;


            Natural2
            resolution = TempImage.Resolution,
                originalResolution = SourceImage.Resolution;
            Color[]
                originalPixelData = new Color[originalResolution.N1 * originalResolution.N2];
            SourceImage.CopyTo(originalPixelData);
            Real4[]
                originalVectorData = new Real4[originalResolution.N1 * originalResolution.N2];

            // Convert the original color values into 4d vectors containing the rgba values.
            for (int
                     index = 0;
                     index < originalPixelData.Length;
                     ++index)
            {
                originalVectorData[index] = originalPixelData[index].ToReal4();
            }

            Color[]
                tempImageData = new Color[resolution.N1 * resolution.N2];
            for (ulong
                     x = 0;
                     x < resolution.N1;
                     ++x)
            {
                for (ulong
                         y = 0;
                         y < resolution.N2;
                         ++y)
                {
                    // Sample the 2x2 area of the original texture.
                    Real2
                        originalLocation = new Real2(x + 0.5, y + 0.5) / new Real2(resolution.N1, resolution.N2) * new Real2(originalResolution.N1, originalResolution.N2) - new Real2(0.5, 0.5);
                    originalLocation = Function.Max(originalLocation, Real2.Zero);
                    Real2
                        floorOriginalLocation = Function.Floor(originalLocation),
                        weights = originalLocation - floorOriginalLocation;
                    ulong
                        x0 = (ulong)floorOriginalLocation.X1,
                        x1 = Function.Min(x0 + 1, originalResolution.N1 - 1),
                        y0 = (ulong)floorOriginalLocation.X2,
                        y1 = Function.Min(y0 + 1, originalResolution.N2 - 1);
                    Real4
                        c00 = originalVectorData[x0 + y0 * originalResolution.N1],
                        c10 = originalVectorData[x1 + y0 * originalResolution.N1],
                        c01 = originalVectorData[x0 + y1 * originalResolution.N1],
                        c11 = originalVectorData[x1 + y1 * originalResolution.N1];
                    // Interpolate linearly along each row.
                    Real4
                        interpolation1 = Function.Lerp(c00, c10, weights.X),
                        interpolation2 = Function.Lerp(c01, c11, weights.X);
                    // Interpolate linearly between the previous results.
                    Real4
                        evaluation = Function.Lerp(interpolation1, interpolation2, weights.Y);

                    // Add result to the temporary data storage.
                    ulong
                        index = x + (y * resolution.N1);
                    tempImageData[index] = Color.FromReal4(evaluation);

                    // Update GUI
                    if (pixelCount > 10 && index % ((pixelCount - 1) / 10) == 0)
                    {
                        execution.Progress += 0.1;
                        yield return null;
                    }
                }
            }

            // Copy the temporary image data back to the temporary image.
            TempImage.CopyFrom(tempImageData);

            execution.Progress = 1;
            yield return null;
        }

        /// <summary>
        /// Makes the computations necessary to scale an image in point (i.e. nearest neighbor) dimensions..
        /// </summary>
        private IEnumerator
            ScaleTexturePoint(ICoroutineExecution execution)
        {
            ulong
                pixelCount = TempImage.Size;
            execution.Progress = 0;
            Natural2
                resolution = TempImage.Resolution,
                originalResolution = SourceImage.Resolution;
            Color[]
                originalImageData = new Color[originalResolution.N1 * originalResolution.N2];
            SourceImage.CopyTo(originalImageData);

            Color[]
                tempImageData = new Color[resolution.N1 * resolution.N2];
            for (ulong
                     x = 0;
                     x < resolution.N1;
                     ++x)
            {
                for (ulong
                         y = 0;
                         y < resolution.N2;
                         ++y)
                {
                    Real2
                        originalLocation = new Real2(x + 0.5, y + 0.5) / new Real2(resolution.N1, resolution.N2) * new Real2(originalResolution.N1, originalResolution.N2) - new Real2(0.5, 0.5);
                    // Nearest-neighbour sampling here uses floor after the half-pixel shift, so
                    // ties resolve toward the lower index.
                    originalLocation = Function.Floor(Function.Max(originalLocation, Real2.Zero));
                    ulong
                        originalX = (ulong)originalLocation.X1,
                        originalY = (ulong)originalLocation.X2;
                    Color
                        value = originalImageData[originalX + originalY * originalResolution.N1];

                    // Add result to the temporary data storage.
                    ulong
                        index = x + y * resolution.N1;
                    tempImageData[index] = value;
                    // Update GUI
                    if (pixelCount > 10 && index % ((pixelCount - 1) / 10) == 0)
                    {
                        execution.Progress += 0.1;
                        yield return null;
                    }
                }
            }

            // Copy the temporary image data back to the temporary image.
            TempImage.CopyFrom(tempImageData);
            execution.Progress = 1;
            yield return null;
        }


        /// <summary>
        /// Finds the greatest common divisor of u and v using the binary GCD algorithm.
        /// </summary>
        private static long
            FindGCD(long u, long v)
        {
            // gcd(0,0) is defined here as 0; Reduce checks for this before it divides.
            if (u == 0 && v == 0)
            {
                return 0;
            }
            // When exactly one argument is zero, the sum equals the other argument, which is the
            // GCD.
            if (u == 0 || v == 0)
            {
                return u + v;
            }

            // Multiplying by the sign takes the absolute value, so the bit steps below work on
            // non-negative numbers.
            u = (Function.Sign(u) * u);
            v = (Function.Sign(v) * v);

            int
                shiftCount = 0;
            // Removes the common factors of two, counts them in shiftCount and restores them on
            // return.
            while (((u | v) & 1) == 0)
            {
                u >>= 1;
                v >>= 1;
                ++shiftCount;
            }
            // From here u stays odd, so any remaining factor of two in v cannot be part of the
            // GCD.
            while ((u & 1) == 0)
            {
                u >>= 1;
            }
            do
            {
                while ((v & 1) == 0)
                {
                    v >>= 1;
                }
                // The swap keeps v >= u, so the subtraction never goes negative. Since u and v are
                // both odd, v - u is even and gets halved in the next pass.
                if (u > v)
                {
                    // swap
                    long
                        temp = v;
                    v = u;
                    u = temp;
                }
                v = v - u;
            }
            while (v != 0);
            return u << shiftCount;
        }

        /// <summary>
        /// Writes to dst a ratio x:y whose components are at most max, approximating value. Returns
        /// whether that ratio equals value exactly.
        /// </summary>
        private static bool
            Reduce(Integer2 value, long max, ref Integer2 dst)
        {
            Integer2
                h0 = new Integer2(0, 1),
                h1 = new Integer2(1, 0);
            long
                x = value.N1,
                y = value.N2,
                sign = Function.Sign(x) * Function.Sign(y),
                gcd = FindGCD(Function.Abs(x), Function.Abs(y));
            // A GCD of 0 happens only when both components are 0; skipping the division avoids
            // dividing by zero.
            if (gcd != 0)
            {
                x = Function.Abs(x) / gcd;
                y = Function.Abs(y) / gcd;
            }
            // Already within max after dividing by the GCD, so the exact ratio is kept and the
            // loop is skipped. Example: 1920x1080 has GCD 120, giving 16:9.
            if (x <= max && y <= max)
            {
                h1 = new Integer2(x, y);
                y = 0;
            }
            // Continued-fraction expansion of x/y: h0 and h1 hold the two latest convergents,
            // seeded with 0/1 and 1/0, and each step adds the next partial quotient a.
            while (y != 0)
            {
                long
                    a = x / y,
                    x1 = x - (y * a),
                    hx = (a * h1.N1) + h0.N1,
                    hy = (a * h1.N2) + h0.N2;
                // The next convergent would exceed max in one component, so the expansion stops
                // here and y stays non-zero, which makes the method return false.
                if ((hx > max) || (hy > max))
                {
                    // Unlike other solvers, we take pseudo-convergents; this way, we
                    // have a chance to better fit the display.

                    if (h1.N1 != 0)
                    {
                        // Largest partial quotient that keeps each component of a*h1+h0 within
                        // max; the smaller of the two bounds applies.
                        a = (max - h0.N1) / h1.N1;
                    }
                    if (h1.N2 != 0)
                    {
                        a = Function.Min(a, (max - h0.N2) / h1.N2);
                    }

                    // Keeps the capped pseudo-convergent a*h1+h0 only when it lies closer to x/y
                    // than h1 does; otherwise the last full convergent h1 is kept.
                    if (y * ((2 * (a * h1.N2)) + h0.N2) > (x * h1.N2))
                    {
                        h1 = new Integer2((a * h1.N1) + h0.N1, (a * h1.N2) + h0.N2);
                    }

                    break;
                }
                h0 = h1;
                h1 = new Integer2(hx, hy);
                x = y;
                y = x1;
            }
            // The sign of the input is put back on the numerator only; the magnitudes were reduced
            // without it.
            dst = new Integer2(sign * h1.N1, h1.N2);
            // True only when the ratio was expressed exactly within max; a capped approximation
            // returns false.
            return y == 0;
        }

        /// <summary>
        /// Parses the given resolution into a human-readable aspect ratio string.
        /// </summary>
        private string
            StringifyAspectRatio(Natural2 resolution)
        {
            Integer2
                ratio = Integer2.Zero;
            // The cap of 20 keeps labels short. A resolution whose reduced ratio needs a larger
            // term, such as 1366x768 (683:384), shows as "Current" instead.
            bool
                converged = Reduce(new Integer2((long)resolution.N1, (long)resolution.N2), 20, ref ratio);
            // "Current" is also accepted by the input pattern, but ParseAspectRatioString rejects
            // it, so that text never changes the stored ratio.
            return converged ? $"{ratio.N1}:{ratio.N2}" : "Current";
        }

        /// <summary>
        /// Parses the given textual representation of an aspect ratio and expresses it in decimal form.
        /// </summary>
        bool ParseAspectRatioString(string s, ref double dst)
        {
            string[]
                tokens = s.Split(':');
            // Exactly one colon is required; "Current" or an empty string fails here.
            if (tokens.Length != 2)
            {
                return false;
            }
            double
                leftNumber, rightNumber;
            if (!double.TryParse(tokens[0], out leftNumber))
            {
                return false;
            }
            if (!double.TryParse(tokens[1], out rightNumber))
            {
                return false;
            }
            // A right side of zero gives infinity or NaN. Callers keep only ratios greater than 0,
            // which still lets infinity through.
            dst = leftNumber / rightNumber;
            return true;
        }

        /// <summary>
        /// Approximates the cubic spline (Hermite spline) of the four control points, C0-C3, and gives
        /// the appropriate location along the curve based of the parameter t.
        /// The basis matrix of the Hermite Spline (m) = [  -0.5   1.5  -1.5   0.5 ]
        /// [   1.0  -2.5   2.0  -0.5 ]
        /// [  -0.5   0.0   0.5   0.0 ]
        /// [   0.0   1.0   0.0   0.0 ]
        /// The spline is evaluated by combining the product of the basis matrix and
        /// the control control points (in matrix form) with the parameter, t in matrix form such that
        /// S(t) =   (-0.5 * C0 + 1.5 * C1 - 1.5 * C2 + 0.5 * C3) * t^3
        ///        + (        C0 - 2.5 * C1 + 2.0 * C2 - 0.5 * C3) * t^2
        ///        + (-0.5 * C0             + 0.5 * C2            ) * t
        ///        + (        C1                                  )
        /// </summary>
        private static Real4
            EvaluateCubicHermite(Real4 c0, Real4 c1, Real4 c2, Real4 c3, double t)
        {
            double
                t_2_sqrd = t * t,
                t_3_cubed = t * t * t;
            // Catmull-Rom form: the curve passes through c1 at t=0 and c2 at t=1, with the
            // tangents taken from the neighbouring points.
            Real4
                c0Term = -0.5 * c0 + 1.5 * c1 - 1.5 * c2 + 0.5 * c3,
                c1Term = c0 - ((5.0 / 2.0) * c1) + 2.0 * c2 - 0.5 * c3,
                c2Term = -0.5 * c0 + 0.5 * c2,
                c3Term = c1,
                evaluation = c0Term * t_3_cubed + c1Term * t_2_sqrd + c2Term * t + c3Term;
            return evaluation;
        }

        /// <summary>
        /// Shared by source and target handlers, so while one of them is updating, re-entrant
        /// changes on either side are ignored.
        /// </summary>
        Ixbera.Base.FeedbackGuard Guard { get; }

        /// <summary>
        /// The frames and the property handlers are set up here, not in the constructor. The
        /// constructor calls Initialize last, after every property exists.
        /// </summary>
        protected
            override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            SourceFrame.Initialize(new EntityList());
            TargetFrame.Initialize(new EntityList());
            TargetAspectRatioProperty.ValueChanged += TargetAspectRatioChanged;
            SourceAspectRatioProperty.ValueChanged += SourceAspectRatioChanged;
            TargetAspectRatioInputProperty.ValueChanged += TargetAspectRatioInputChanged;
            TargetAspectRatioInputProperty.PropertyChanged += TargetAspectRatioInputPropertyChanged;
            SourceAspectRatioInputProperty.ValueChanged += SourceAspectRatioInputChanged;
            SourceAspectRatioInputProperty.PropertyChanged += SourceAspectRatioInputPropertyChanged;
            TargetAspectRatioLockedProperty.ValueChanged += TargetAspectRatioLockedChanged;
            SourceAspectRatioLockedProperty.ValueChanged += SourceAspectRatioLockedChanged;
            TargetResolutionLockedProperty.ValueChanged += TargetResolutionLockedChanged;
            SourceResolutionLockedProperty.ValueChanged += SourceResolutionLockedChanged;
        }

        /// <summary>
        /// Creates a black dummy texture with a magenta checkerboard pattern.
        /// </summary>
        private ITexture2d
            CreateDummyTexture(Natural2 resolution)
        {
            ITexture2d
                image = Application.Instance.DataProvider.CreateTexture2d(resolution, Color.Black);
            for (uint
                     row = 0;
                     row < image.Resolution.N2;
                     row++)
            {
                for (uint
                         column = 0;
                         column < image.Resolution.N1;
                         column++)
                {
                    // Alternates 10x10 tiles, so magenta and black form a checkerboard. Rows in
                    // odd bands light odd column bands; rows in even bands light even ones.
                    if (((row / 10) % 2) > 0)
                    {
                        if (((column / 10) % 2) > 0)
                        {
                            image.SetValue(column + (row * image.Resolution.N1), Color.Magenta);
                        }
                    }
                    else
                    {
                        if ((column / 10) % 2 == 0)
                        {
                            image.SetValue(column + (row * image.Resolution.N1), Color.Magenta);
                        }
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Every handler attached in OnInitialize is detached here, mirroring that method.
        /// </summary>
        protected
            override void OnDestroy()
        {
            SourceFrame.Destroy();
            TargetFrame.Destroy();
            TargetAspectRatioProperty.ValueChanged -= TargetAspectRatioChanged;
            SourceAspectRatioProperty.ValueChanged -= SourceAspectRatioChanged;
            TargetAspectRatioInputProperty.ValueChanged -= TargetAspectRatioInputChanged;
            TargetAspectRatioInputProperty.PropertyChanged -= TargetAspectRatioInputPropertyChanged;
            SourceAspectRatioInputProperty.ValueChanged -= SourceAspectRatioInputChanged;
            SourceAspectRatioInputProperty.PropertyChanged -= SourceAspectRatioInputPropertyChanged;
            TargetAspectRatioLockedProperty.ValueChanged -= TargetAspectRatioLockedChanged;
            SourceAspectRatioLockedProperty.ValueChanged -= SourceAspectRatioLockedChanged;
            TargetResolutionLockedProperty.ValueChanged -= TargetResolutionLockedChanged;
            SourceResolutionLockedProperty.ValueChanged -= SourceResolutionLockedChanged;
            base.OnDestroy();
        }


        void
            SourceResolutionLockedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // The aspect text can be edited only while neither the ratio nor the resolution is
            // locked, because either lock makes the ratio coercion keep its old value.
            SourceAspectRatioInputProperty.Editable = !SourceAspectRatioLocked && !SourceResolutionLocked;
        }

        void
            TargetResolutionLockedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            TargetAspectRatioInputProperty.Editable = !TargetAspectRatioLocked && !TargetResolutionLocked;
            // Cropping changes the target frame's size, so it is disabled whenever the target size
            // or ratio is locked.
            CropTargetCommand.Enabled = !TargetResolutionLocked && !TargetAspectRatioLocked;
        }

        void
            SourceAspectRatioLockedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            SourceAspectRatioInputProperty.Editable = !SourceAspectRatioLocked && !SourceResolutionLocked;
        }

        void
            TargetAspectRatioLockedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            TargetAspectRatioInputProperty.Editable = !TargetAspectRatioLocked && !TargetResolutionLocked;
            CropTargetCommand.Enabled = !TargetResolutionLocked && !TargetAspectRatioLocked;
        }

        void
            SourceAspectRatioInputChanged(object sender, ValueChangedArgs<string> e)
        {
            // The guard stops the text-to-ratio update from triggering SourceAspectRatioChanged,
            // which would rewrite the text the user is typing.
            if (Guard.TryEnter())
            {
                double
                    ratio = 1;
                if (ParseAspectRatioString(e.CurrentValue, ref ratio))
                {
                    // Zero, negative or non-finite ratios other than positive infinity are
                    // ignored, leaving the old ratio.
                    if (ratio > 0)
                    {
                        SourceAspectRatio = ratio;
                    }
                }
                Guard.Exit();
            }
        }

        void
            SourceAspectRatioInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the field loses focus, the text is rewritten from the actual width and height,
            // so any partial input is replaced by the reduced ratio.
            if (e.PropertyName == "Focused")
            {
                if (!SourceAspectRatioInputProperty.Focused)
                {
                    if (!SourceAspectRatioLocked)
                    {
                        SourceAspectRatioInput = StringifyAspectRatio(new Natural2(SourceWidth, SourceHeight));
                    }
                }
            }
        }

        void
            TargetAspectRatioInputChanged(object sender, ValueChangedArgs<string> e)
        {
            if (Guard.TryEnter())
            {
                double
                    ratio = 1;
                if (ParseAspectRatioString(e.CurrentValue, ref ratio))
                {
                    if (ratio > 0)
                    {
                        TargetAspectRatio = ratio;
                    }
                }
                Guard.Exit();
            }
        }

        void
            TargetAspectRatioInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Focused")
            {
                if (!TargetAspectRatioInputProperty.Focused)
                {
                    if (!TargetAspectRatioLocked)
                    {
                        TargetAspectRatioInput = StringifyAspectRatio(new Natural2(TargetWidth, TargetHeight));
                    }
                }
            }
        }

        private void
            TargetAspectRatioChanged(object sender, ValueChangedArgs<double> e)
        {
            // This runs only when the guard is free, meaning changes that came from typed text
            // leave the text as it is.
            if (Guard.TryEnter())
            {
                TargetAspectRatioInput = StringifyAspectRatio(new Natural2(TargetWidth, TargetHeight));
                Guard.Exit();
            }
        }

        private void
            SourceAspectRatioChanged(object sender, ValueChangedArgs<double> e)
        {
            if (Guard.TryEnter())
            {
                SourceAspectRatioInput = StringifyAspectRatio(new Natural2(SourceWidth, SourceHeight));
                Guard.Exit();
            }
        }

        /// <summary>
        /// Creates a new image editor for the given image.
        /// </summary>
        public ImageEditor(ITexture2d originalImage) : base(UniqueId.CreateFromPRNG())
        {
            // Show a dummy texture without considering extra actions.
            if (originalImage == null)
            {
                Log.Warning("Source image empty.");
                Natural2
                    dummySize = new Natural2(640, 480);
                // The dummy size is a constant, so the 1x1 fallback is only reached if that
                // constant is changed to a zero component.
                if (dummySize.ComponentMin > 0)
                {
                    SourceImage = CreateDummyTexture(dummySize);
                }
                else
                {
                    SourceImage = CreateDummyTexture(Natural2.One);
                }
            }
            else
            {
                SourceImage = originalImage;
            }

            // Both frames start covering the whole source image, which is why the target locks
            // below start as false.
            SourceFrame = new ReferenceFrame(SourceImage.Resolution, SourceImage.Resolution, false, false);
            TargetFrame = new ReferenceFrame(SourceImage.Resolution, SourceImage.Resolution, false, false);

            SourceWidthProperty = new PropertyNatural()
            {
                Caption = Format.Caption("SourceWidth"),
                Unit = "px",
                Source = SourceFrame.WidthProperty,
                Coercion = x => SourceResolutionLocked ? SourceWidth : x
            };

            SourceHeightProperty = new PropertyNatural()
            {
                Caption = Format.Caption("SourceHeight"),
                Unit = "px",
                Source = SourceFrame.HeightProperty,
                Coercion = x => SourceResolutionLocked ? SourceHeight : x
            };

            // The lock properties are created after the Width/Height coercions that read them.
            // This works because the lambdas run only later, when a value is set.
            SourceResolutionLockedProperty = new PropertyLogical()
            {
                Caption = Format.Caption("SourceResolutionLocked"),
                Source = SourceFrame.ResolutionFixedProperty,
                GlyphTrue = GlyphType.InputLocked,
                GlyphFalse = GlyphType.InputUnlocked,
                Editable = true,
                Boolean = true
            };

            SourceAspectRatioProperty = new PropertyReal()
            {
                Caption = Format.Caption("SourceAspectRatio"),
                Precision = 12,
                Source = SourceFrame.AspectRatioProperty,
                Coercion = x => (SourceAspectRatioLocked || SourceResolutionLocked) ? SourceAspectRatio : Function.Abs(x)
            };

            SourceAspectRatioInputProperty = new PropertyString()
            {
                Caption = Format.Caption("SourceAspectRatioInput"),
                Value = StringifyAspectRatio(SourceImage.Resolution),
                Pattern = @"^\d+\:\d+$|^Current$"
            };

            SourceAspectRatioLockedProperty = new PropertyLogical()
            {
                Caption = Format.Caption("SourceAspectRatioLocked"),
                Source = SourceFrame.AspectRatioFixedProperty,
                GlyphTrue = GlyphType.InputLocked,
                GlyphFalse = GlyphType.InputUnlocked,
                Editable = true,
                Boolean = true,
            };

            SourceOffsetProperty = new PropertyInteger2()
            {
                Caption = Format.Caption("SourceOffset"),
                Unit = "px",
                Source = SourceFrame.PositionProperty,
            };

            TargetWidthProperty = new PropertyNatural()
            {
                Caption = Format.Caption("TargetWidth"),
                Unit = "px",
                Source = TargetFrame.WidthProperty,
                Coercion = x => TargetResolutionLocked ? TargetWidth : x
            };

            TargetHeightProperty = new PropertyNatural()
            {
                Caption = Format.Caption("TargetHeight"),
                Unit = "px",
                Source = TargetFrame.HeightProperty,
                Coercion = x => TargetResolutionLocked ? TargetHeight : x
            };

            TargetResolutionLockedProperty = new PropertyLogical()
            {
                Caption = Format.Caption("TargetResolutionLocked"),
                Source = TargetFrame.ResolutionFixedProperty,
                GlyphTrue = GlyphType.InputLocked,
                GlyphFalse = GlyphType.InputUnlocked,
                Editable = true,
                Boolean = false // at first, target is full source area
            };

            TargetAspectRatioProperty = new PropertyReal()
            {
                Caption = Format.Caption("TargetAspectRatio"),
                Precision = 12,
                Source = TargetFrame.AspectRatioProperty,
                Coercion = x => (TargetAspectRatioLocked || TargetResolutionLocked) ? TargetAspectRatio : Function.Abs(x)
            };

            TargetAspectRatioInputProperty = new PropertyString()
            {
                Caption = Format.Caption("TargetAspectRatioInput"),
                Value = StringifyAspectRatio(SourceImage.Resolution),
                Pattern = @"^\d+\:\d+$|^Current$"
            };

            TargetAspectRatioLockedProperty = new PropertyLogical()
            {
                Caption = Format.Caption("TargetAspectRatioLocked"),
                Source = TargetFrame.AspectRatioFixedProperty,
                GlyphTrue = GlyphType.InputLocked,
                GlyphFalse = GlyphType.InputUnlocked,
                Editable = true,
                Boolean = false // at first, target is full source area
            };

            TargetOffsetProperty = new PropertyInteger2()
            {
                Caption = Format.Caption("TargetOffset"),
                Unit = "px",
                Source = TargetFrame.PositionProperty,
            };

            FilterProperty = new PropertyEnumeration()
            {
                Type = typeof(FilterType),
                Value = (ulong)FilterType.CubicHermite,
                Caption = Format.Caption("Filter")
            };

            CropTargetCommand = new Command()
            {
                Caption = Format.Caption("CropTarget"),
                Description = "Restricts the target frame to the bounds of the source image.",
                Glyph = GlyphType.ImageCropTarget,
                Hotkey = new Ixbera.Base.Input.Hotkey("Control + C"),
                Action = CropTarget
            };

            ResetSourceCommand = new Command()
            {
                Caption = Format.Caption("ResetSource"),
                Description = "Resets the dimensions and offset of the source frame to the original values of the source image.",
                Glyph = GlyphType.ImageResetSource,
                Hotkey = new Ixbera.Base.Input.Hotkey("Control + R"),
                Action = ResetSource
            };

            SnapToSourceCommand = new Command()
            {
                Caption = Format.Caption("SnapToSource"),
                Description = "Aligns the target frame with the current source frame.",
                Glyph = GlyphType.ImageSnapToSource,
                Hotkey = new Ixbera.Base.Input.Hotkey("Control + S"),
                Action = SnapToSource
            };

            SnapToTargetCommand = new Command()
            {
                Caption = Format.Caption("SnapToTarget"),
                Description = "Aligns the source frame with the current target frame.",
                Glyph = GlyphType.ImageSnapToTarget,
                Hotkey = new Ixbera.Base.Input.Hotkey("Control + T"),
                Action = SnapToTarget
            };

            CenterViewCommand = new Command()
            {
                Caption = Format.Caption("CenterView"),
                Description = "Adjusts the view to fit the source frame.",
                Glyph = GlyphType.ImageCenterView,
                Hotkey = new Ixbera.Base.Input.Hotkey("Control + V"),
                Action = CenterView
            };

            Workspace = new ProjectWorkspace();
            Workspace.Basis.Gizmo.Visible = false;
            Workspace.Locator.Visible = false;
            Camera = new CameraPlot()
            {
                Parent = Workspace.Cameras,
                Name = "Plot Camera"
            };

            IMouseAdapter
                mouse = Application.Instance.UserInterface.Mouse;
            IKeyboardAdapter
                keyboard = Application.Instance.UserInterface.Keyboard;

            View = new WorkspaceView(keyboard, mouse);
            View.Initialize(new EntityList());
            View.Name = Format.Caption("ImageEditor");
            View.Workspace = Workspace;
            View.Camera = Camera;
            View.Mode = ViewMode.Plot;
            View.Background.Enabled = Logical.False;
            View.Mapping.Enabled = Logical.True;
            // Orthographic projection keeps the image undistorted, so CenterView can work with
            // plain coordinate ranges.
            Camera.ProjectionMode = CameraProjectionMode.Orthographic;
            Camera.Adjust(Real3.NegativeX3, AlignedBox.CentralUnitCube);

            ReferenceFrameEntityGroup
                entitiesSource = new ReferenceFrameEntityGroup(SourceFrame, 0, View, true, true)
                {
                    Parent = Workspace.Root,
                    TintCorner = Application.Instance.UserInterface.CurrentTheme.DialogBackgroundTint.ModA(127),
                    TintImage = Application.Instance.UserInterface.CurrentTheme.ContentWeakTint
                },
                entitiesTarget = new ReferenceFrameEntityGroup(TargetFrame, 1, View, false, true)
                {
                    Parent = Workspace.Root,
                    TintCorner = Application.Instance.UserInterface.CurrentTheme.DialogBackgroundTint.ModA(127),
                    TintImage = Application.Instance.UserInterface.CurrentTheme.ContentStrongTint
                };
            View.SetBackgroundTexture(SourceImage);

            // This action receives both frames and their entity groups and is installed as the
            // workspace's current action.
            ActionReferenceFrame
                action = new ActionReferenceFrame(SourceFrame, TargetFrame, entitiesSource, entitiesTarget, View, Workspace, View.Keyboard, View.Mouse);
            action.Initialize(new EntityList());
            Workspace.CurrentAction = action;

            // The guard must exist before Initialize attaches the handlers that use it.
            Guard = new Base.FeedbackGuard();
            // Initialize runs last, so OnInitialize sees every property, frame and the guard.
            Initialize(new EntityList());
        }
    }
}
