/*
 * A test dialog whose text shows a counter. The counter goes up by one on each update of the user
 * interface's default clock, driven by a coroutine that starts when the dialog opens. A Close
 * button ends the dialog.
 */
using System;
using System.Collections;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Testing {
  public class CountingDialog : DialogGeneric {
    public string Text { get => TextProperty.Value; set => TextProperty.Value = value; }
    private int Count { get; set; }

    public PropertyString TextProperty { get; }

    // handle dialog life cycle

    protected override void OnOpened() {
      // A new coroutine task is made on each open, while Count is set to 0 only in the
      // constructor, so the count carries on from its last value rather than restarting.
      CoroutineTask task = new CoroutineTask(CountingCoroutine, "CountingCoroutine", Application.Instance.UserInterface.DefaultClock);
      task.Execute();
    }

    private IEnumerator CountingCoroutine(ICoroutineExecution execution) {

      for(;;) {
        // The pre-increment raises Count before the text is built, so the first update shows 1,
        // not 0.
        Text = $"The current count is: ({++Count}).";
        yield return null;  //suspend until next update
      }
    }

    public CountingDialog () : base(Format.Caption(nameof(CountingDialog)), GlyphType.DialogReport) {
      Count = 0;

      TextProperty = new PropertyString() {
      };
      AddFeature(TextProperty);
      
      ButtonBar.CenterButtonCommand.Visible = true;
      ButtonBar.CenterButtonCommand.Caption = "Close";
      ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;
      ButtonBar.CenterButtonCommand.Action = Close;
    }
  }
}
