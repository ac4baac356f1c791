/*
 * Builds an icon's base, hover and push images from one PNG resource, and falls back to
 * solid-color textures if loading fails.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;

using Ixbera.Main.Data;

using Natural2 = Ixbera.Base.Math.Natural2;

namespace Ixbera.Main.Binding
{
    public class RenderIcon : InteractiveIcon
    {
        public RenderIcon(string name)
        {
            ITexture2d baseTexture = null;
            ITexture2d hoverTexture = null;
            ITexture2d pushTexture = null;

            try
            {
                // The resource holds three 64 by 64 tiles side by side, read at x offsets 0, 64
                // and 128 for base, hover and push.
                var input = TextureHelper.ReadFromResource($"{nameof(Ixbera)}.{nameof(Main)}.Resources\\{name}.png");

                baseTexture = TextureHelper.Copy(input, new Natural2(0u, 0u), Natural2.One * 64u);
                hoverTexture = TextureHelper.Copy(input, new Natural2(64u, 0u), Natural2.One * 64u);
                pushTexture = TextureHelper.Copy(input, new Natural2(128u, 0u), Natural2.One * 64u);
            }
            catch
            {
                // Any exception while reading or cutting replaces all three textures with magenta,
                // cyan and yellow placeholders, including tiles that were already cut.
                baseTexture = TextureHelper.CreateTexture(Natural2.One * 64u, Color.Magenta);
                hoverTexture = TextureHelper.CreateTexture(Natural2.One * 64u, Color.Cyan);
                pushTexture = TextureHelper.CreateTexture(Natural2.One * 64u, Color.Yellow);
            }
            finally
            {
                // Runs in both cases and turns whichever textures were set into image sources.
                BaseImage = Application.Instance.UserInterface.TextureToImageSource(baseTexture);
                HoverImage = Application.Instance.UserInterface.TextureToImageSource(hoverTexture);
                PushImage = Application.Instance.UserInterface.TextureToImageSource(pushTexture);
            }
        }
    }
}
