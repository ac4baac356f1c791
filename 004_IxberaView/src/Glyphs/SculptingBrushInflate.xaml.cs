using Ixbera.View.Abstractions;

namespace Ixbera.View.Glyphs;
/// <summary>
/// Interaction logic for SculptingBrushInflate.xaml
/// </summary>
public partial class SculptingBrushInflate : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// InitializeComponent is generated from the matching XAML file, whose x:Class must name this
    /// partial class. It loads the glyph's drawing into the control, and without the call the
    /// control shows nothing.
    /// </summary>
    public SculptingBrushInflate()
    {
      // Keep this as the first statement. Named elements declared in the XAML stay null until it
      // has run, so any code that uses them must come after it.
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SculptingBrushNone.xaml
/// </summary>
public partial class SculptingBrushNone : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// This glyph stands for the absence of a brush. It is still a complete control and loads its
    /// own drawing like the others.
    /// </summary>
    public SculptingBrushNone()
    {
      // The drawing is built per instance on every construction. Markup is not shared between the
      // instances placed in a view.
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SculptingBrushSmoothen.xaml
/// </summary>
public partial class SculptingBrushSmoothen : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    public SculptingBrushSmoothen()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SculptingOperationMerge.xaml
/// </summary>
public partial class SculptingOperationMerge : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// The merge and subtract operation glyphs follow the same single-call pattern as the brush
    /// glyphs.
    /// </summary>
    public SculptingOperationMerge()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SculptingOperationSubtract.xaml
/// </summary>
public partial class SculptingOperationSubtract : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    public SculptingOperationSubtract()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SculptingRedo.xaml
/// </summary>
public partial class SculptingRedo : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// Redo and undo are separate controls with separate XAML files. Changing one drawing does not
    /// change the other.
    /// </summary>
    public SculptingRedo()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SculptingUndo.xaml
/// </summary>
public partial class SculptingUndo : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    public SculptingUndo()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SecurityAuthentication.xaml
/// </summary>
public partial class SecurityAuthentication : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SecurityAuthentication()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SecurityEnterCode.xaml
/// </summary>
public partial class SecurityEnterCode : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SecurityEnterCode()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SelectionFalse.xaml
/// </summary>
public partial class SelectionFalse : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// SelectionFalse and SelectionTrue are distinct types. Switching the shown state means
    /// swapping the control instance, since neither class holds any state of its own.
    /// </summary>
    public SelectionFalse()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SelectionTrue.xaml
/// </summary>
public partial class SelectionTrue : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SelectionTrue()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SolutionIndicatorSmall.xaml
/// </summary>
public partial class SolutionIndicatorSmall : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// The Small glyphs differ from the others only in their XAML. The constructor is the same
    /// parameterless call.
    /// </summary>
    public SolutionIndicatorSmall()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SolutionShowSmall.xaml
/// </summary>
public partial class SolutionShowSmall : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SolutionShowSmall()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SolutionUpdateSmall.xaml
/// </summary>
public partial class SolutionUpdateSmall : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SolutionUpdateSmall()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SpecialCloseDialog.xaml
/// </summary>
public partial class SpecialCloseDialog : GlyphBase
{
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// A parameterless public constructor is required so the control can be created from XAML
    /// markup.
    /// </summary>
    public SpecialCloseDialog()
    {
      InitializeComponent();
    }
    #endregion
}

/// <summary>
/// Interaction logic for SpecialEditSmall.xaml
/// </summary>
public partial class SpecialEditSmall : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SpecialEditSmall()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for SpecialKeySmall.xaml
/// </summary>
public partial class SpecialKeySmall : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public SpecialKeySmall()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for TaskCancel.xaml
/// </summary>
public partial class TaskCancel : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// Each task-state glyph is its own type, and nothing here converts between states. Callers
    /// choose which class to show.
    /// </summary>
    public TaskCancel()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for TaskExecute.xaml
/// </summary>
public partial class TaskExecute : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public TaskExecute()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for TaskFailure.xaml
/// </summary>
public partial class TaskFailure : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public TaskFailure()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for TaskResume.xaml
/// </summary>
public partial class TaskResume : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    public TaskResume()
    {
      InitializeComponent();
    }
    #endregion
  }

/// <summary>
/// Interaction logic for TaskSuccess.xaml
/// </summary>
public partial class TaskSuccess : GlyphBase
  {
    #region -=[ Constructor ]=-------------------------------------------------
    /// <summary>
    /// If the XAML file fails to load, the exception surfaces from this constructor, at the point
    /// where the glyph is created.
    /// </summary>
    public TaskSuccess()
    {
      InitializeComponent();
    }
    #endregion
  }
