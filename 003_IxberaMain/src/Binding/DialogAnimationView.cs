/*
 * Shows an animation built from a texture of frames inside a dialog. A Start command toggles
 * between playing and pausing, a Stop command resets playback, and a centered Ok button closes the
 * dialog. The Paused flag is the only state the two commands share. Start reads it to decide which
 * way to toggle, Stop forces it back to true, and each step rewrites the Start caption to match.
 */
using System;

using Ixbera.Base;

using Ixbera.Base.Binding;

using Ixbera.Main.Data;

using Ixbera.Base.Math;



namespace Ixbera.Main.Binding

{

    public sealed class DialogAnimationView : DialogGeneric

    {   

        public AnimationView View

        {

            get;

        }



        public Command StartCommand

        {

            get;

        }



        public Command StopCommand

        {

            get;

        }



        private bool Paused

        {

            get;

            set;

        }



        public DialogAnimationView(ITexture2d texture, Natural2 frameResolution, UInt64 frameCount, UInt64 frameRate, double scale)

        : base("AnimationView", GlyphType.DialogReport)

        {

            View = AddFeature(new AnimationView(texture, frameResolution, frameCount, frameRate, scale)

            {

                Caption = "View"

            });



            StartCommand = AddFeature(new Command

            {

                Caption = "Start",

                Action = Start

            }, -1);



            StopCommand = AddFeature(new Command

            {

                Caption = "Stop",

                Action = Stop

            }, -1);



            // Playback begins paused, so the first Start call takes the View.Start branch.
            Paused = true;



            ButtonBar.CenterButtonCommand.Visible = true;

            ButtonBar.CenterButtonCommand.Caption = "Ok";

            ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.CenterButtonCommand.Action = Close;

        }



        public void Start()

        {

            // Pressing Start three times from a fresh dialog gives the captions Pause, Resume,
            // Pause, alternating View.Start and View.Pause.
            if (Paused)

            {

                View.Start();

                Paused = false;

                StartCommand.Caption = "Pause";

            }

            else

            {

                View.Pause();

                Paused = true;

                StartCommand.Caption = "Resume";

            }

        }



        public void Stop()

        {

            View.Stop();

            Paused = true;

            StartCommand.Caption = "Start";

        }

    }

}
