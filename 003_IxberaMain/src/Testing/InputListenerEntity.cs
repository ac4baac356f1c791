/*
 * A test renderable that draws a sphere when it has a mesh and changes its surface tint to show
 * mouse input. A press on this entity's own screen fragment gives it the light tint, and any
 * release brings back the dark starting tint. The keyboard, held-button, cursor-move and wheel
 * handlers only call their base versions. The surface is opaque and lit with BlinnPhong, and the
 * wireframe is drawn translucent over it.
 */
using Ixbera.Base;
using Ixbera.Main.Engine;
using Ixbera.Main.Data;
using Ixbera.Main.Input;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Testing {
  public class InputListenerEntity : RenderableEntity {

    protected override void OnKeyPressed(KeyboardEventArgs e) {
      base.OnKeyPressed(e);
    }

    protected override void OnKeyHeld(KeyboardEventArgs e) {
      base.OnKeyHeld(e);
    }

    protected override void OnKeyReleased(KeyboardEventArgs e) {
      base.OnKeyReleased(e);
    }

    protected override void OnMouseButtonPressed(MouseButtonEventArgs e) {
      base.OnMouseButtonPressed(e);
      // Only a press whose fragment id matches this entity's Id changes the tint; a press anywhere
      // else leaves it as it is.
      if(e.ScreenFragment.Id == Id)
        CustomSurfaceConfig.Tint = new Color(0.9, 0.8, 0.7, 1.0);
    }

    protected override void OnMouseButtonHeld(MouseButtonEventArgs e) {
      base.OnMouseButtonHeld(e); 
    }

    protected override void OnMouseButtonReleased(MouseButtonEventArgs e) {
      base.OnMouseButtonReleased(e);
      // The release does not check the fragment, so releasing a button anywhere restores the tint
      // the constructor sets.
      CustomSurfaceConfig.Tint = new Color(0.5, 0.4, 0.3, 1.0);
    }

    protected override void OnMouseCursorMoved(MouseCursorEventArgs e) {
      base.OnMouseCursorMoved(e);
    }

    protected override void OnMouseWheelMoved(MouseWheelEventArgs e) {
      base.OnMouseWheelMoved(e);
    }

    public InputListenerEntity() {
      // Mesh may be null; a sphere is built only into a mesh that already exists.
      if(Mesh != null)
        MeshBuilder.CreateSphere(Mesh, 10, 12, 24);

      CustomSurfaceConfig.Tint = new Color(0.5, 0.4, 0.3, 1.0);
      CustomSurfaceConfig.Lighting = LightingMode.BlinnPhong;
      CustomSurfaceConfig.Blending = BlendingMode.Opaque;

      CustomWireframeConfig.Tint = new Color(0.7, 0.6, 0.5, 0.2);
      CustomWireframeConfig.Blending = BlendingMode.Translucent;
    }
  }
}
