/*
 * Builds a command menu for one WorkspaceView: a locator command, seven view directions and two
 * projection switches, registered with AddCommand in the order they are built. Every Action is an
 * instance method that reads View.Camera when invoked, so it acts on whatever camera the view
 * holds at that moment and does nothing when there is none. Captions come from Format.Caption
 * applied to the method name, so renaming a method changes its caption.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class CameraViewMenu : CommandMenu
    {
        /// <summary>
        /// Set once in the constructor and dereferenced by every command, so the view passed in
        /// must not be null.
        /// </summary>
        private WorkspaceView View { get; }

        #region Visible Commands

        public ICommand ViewLocatorCommand { get; }

        public ICommand ViewLeftCommand { get; }

        public ICommand ViewRightCommand { get; }

        public ICommand ViewBottomCommand { get; }

        public ICommand ViewTopCommand { get; }

        public ICommand ViewBackCommand { get; }

        public ICommand ViewFrontCommand { get; }

        public ICommand ViewObliqueCommand { get; }

        public ICommand PerspectiveProjectionCommand { get; }

        public ICommand OrthographicProjectionCommand { get; }

        #endregion

        /// <summary>
        /// Delegates to BeginAdjustToLocator without passing the view bounds, unlike the
        /// directional commands below.
        /// </summary>
        public void ViewLocator()
        {
            View.Camera?.BeginAdjustToLocator();
        }

        /// <summary>
        /// Each side command passes the direction opposite its name, together with View.Bounds:
        /// left uses Rightward, right uses Leftward, bottom uses Upward, top uses Downward, back
        /// uses Forward and front uses Backward.
        /// </summary>
        public void ViewLeft()
        {
            View.Camera?.BeginAdjust(CameraViewDirection.Rightward, View.Bounds);
        }

        public void ViewRight()
        {
            View.Camera?.BeginAdjust(CameraViewDirection.Leftward, View.Bounds);
        }

        public void ViewBottom()
        {
            View.Camera?.BeginAdjust(CameraViewDirection.Upward, View.Bounds);
        }

        public void ViewTop()
        {
            View.Camera?.BeginAdjust(CameraViewDirection.Downward, View.Bounds);
        }

        public void ViewBack()
        {
            View.Camera?.BeginAdjust(CameraViewDirection.Forward, View.Bounds);
        }

        public void ViewFront()
        {
            View.Camera?.BeginAdjust(CameraViewDirection.Backward, View.Bounds);
        }

        public void ViewOblique()
        {
            // Oblique has no opposite pairing and passes View.Bounds like the side views.
            View.Camera?.BeginAdjust(CameraViewDirection.Oblique, View.Bounds);
        }

        /// <summary>
        /// The projection switches only assign ProjectionMode on the current camera and leave its
        /// view direction untouched.
        /// </summary>
        public void PerspectiveProjection()
        {
            if (View.Camera != null)
            {
                View.Camera.ProjectionMode = CameraProjectionMode.Perspective;
            }
        }

        public void OrthographicProjection()
        {
            if (View.Camera != null)
            {
                View.Camera.ProjectionMode = CameraProjectionMode.Orthographic;
            }
        }

        /// <summary>
        /// Each Command ties a caption, a glyph and an Action method together; the public ICommand
        /// properties expose the same instances that are registered, so callers can bind to
        /// individual commands.
        /// </summary>
        public CameraViewMenu(WorkspaceView view) : base()
        {
            // Properties
            View = view;

            // Command menu
            {
                ViewLocatorCommand = 
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewLocator)),
                        Glyph = GlyphType.WorkspaceLocator,
                        Action = ViewLocator
                    };

                // The locator is registered first, followed by the six sides, oblique, and then
                // the perspective and orthographic switches.
                AddCommand(ViewLocatorCommand);

                // --- --- --- --- 

                ViewLeftCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewLeft)),
                        Glyph = GlyphType.CameraViewLeft,
                        Action = ViewLeft
                    };

                AddCommand(ViewLeftCommand);

                // --- --- --- --- 

                ViewRightCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewRight)),
                        Glyph = GlyphType.CameraViewRight,
                        Action = ViewRight
                    };

                AddCommand(ViewRightCommand);

                // --- --- --- --- 

                ViewBottomCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewBottom)),
                        Glyph = GlyphType.CameraViewBottom,
                        Action = ViewBottom
                    };

                AddCommand(ViewBottomCommand);

                // --- --- --- --- 

                ViewTopCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewTop)),
                        Glyph = GlyphType.CameraViewTop,
                        Action = ViewTop
                    };

                AddCommand(ViewTopCommand);

                // --- --- --- --- 

                ViewBackCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewBack)),
                        Glyph = GlyphType.CameraViewBack,
                        Action = ViewBack
                    };

                AddCommand(ViewBackCommand);

                // --- --- --- --- 

                ViewFrontCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewFront)),
                        Glyph = GlyphType.CameraViewFront,
                        Action = ViewFront
                    };

                AddCommand(ViewFrontCommand);

                // --- --- --- --- 

                ViewObliqueCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(ViewOblique)),
                        Glyph = GlyphType.CameraViewOblique,
                        Action = ViewOblique
                    };

                AddCommand(ViewObliqueCommand);                

                // --- --- --- --- 

                PerspectiveProjectionCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(PerspectiveProjection)),
                        Glyph = GlyphType.CameraProjectionPerspective,
                        Action = PerspectiveProjection
                    };

                AddCommand(PerspectiveProjectionCommand);

                // --- --- --- --- 

                OrthographicProjectionCommand =
                    new Command
                    {
                        Caption = Format.Caption(nameof(OrthographicProjection)),
                        Glyph = GlyphType.CameraProjectionOrthographic,
                        Action = OrthographicProjection
                    };
                
                AddCommand(OrthographicProjectionCommand);
            }
        }
    }
}
