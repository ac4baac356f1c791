using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;

namespace Ixbera.Interop.Common.Binding;

/// <summary>
/// C# Command.
/// </summary>
public class Command : Feature, ICommand
{
    // ReSharper disable once NotAccessedField.Local
    event EventHandler? _Executed;

    #region Dynamic Library Interface
    /// <summary>
    /// Native methods.
    /// </summary>
    private static class Native
    {
        //! Prefix for native functions.
        public const string TypePrefix = "Ixbera_Common_Binding_Command_";

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetHotkey")]
        public static extern Hotkey GetHotkey(nint handleSelf);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetHotkey")]
        public static extern void SetHotkey(nint handleSelf, Hotkey value);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetGlyph")]
        public static extern ulong GetGlyph(nint handleSelf);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetGlyph")]
        public static extern void SetGlyph(nint handleSelf, ulong value);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetEnabled")]
        public static extern Logical GetEnabled(nint handleSelf);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetEnabled")]
        public static extern void SetEnabled(nint handleSelf, Logical value);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetExcluded")]
        public static extern Logical GetExcluded(nint handleSelf);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetRequirements")]
        public static extern ulong GetRequirements(nint handleSelf);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetRequirements")]
        public static extern void SetRequirements(nint handleSelf, ulong value);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Execute")]
        public static extern void Execute(nint handleSelf);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
        public static extern nint Instantiate();

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
        public static extern nint Upcast(nint handleSelf);
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Occurs after the command has been executed.
    /// </summary>
    public event EventHandler? Executed
    {
        add => _Executed += value;
        remove => _Executed -= value;
    }


    /// <summary>
    /// Command.
    /// </summary>
    public Command() : this(Native.Instantiate()) {  }

    /// <summary>
    /// Command.
    /// </summary>
    public Command(nint nativeHandle) : base(Native.Upcast(nativeHandle))
    {
        // The unconverted handle is kept for the Command entry points, while the base gets the
        // upcast one.
        NativeHandle = nativeHandle;
    }

    /// <summary>
    /// Static Constructor
    /// </summary>
    static Command()
    {
        // The factory key must match the name the shared registry uses to wrap native commands.
        SharedTypeRegistry.RegisterFactory("Command", Create);
    }

    /// <summary>
    /// Creates an instance from a native handle.
    /// </summary>
    private static SharedObject Create(nint nativeHandle) => new Command(nativeHandle);

    #endregion


    /// <summary>
    /// The handle to the instance.
    /// </summary>
    public nint NativeHandle { get; }


    /// <summary>
    /// Gets or sets a managed action, run after the native command.
    /// </summary>
    public CommandAction Action { get; set; }


    /// <summary>
    /// Gets or sets the hotkey of the command.
    /// </summary>
    public Hotkey Hotkey
    {
        get => Native.GetHotkey(NativeHandle);
        set => Native.SetHotkey(NativeHandle, value);
    }


    /// <summary>
    /// Gets or sets the glyph of the command.
    /// </summary>
    public GlyphType Glyph
    {
        // The glyph crosses the boundary as a ulong, so GlyphType values must match the native
        // numbering.
        get => (GlyphType)Native.GetGlyph(NativeHandle);
        set => Native.SetGlyph(NativeHandle, (ulong)value);
    }


    /// <summary>
    /// Gets or sets whether the command is enabled.
    /// </summary>
    public bool Enabled
    {
        get => Native.GetEnabled(NativeHandle).ToBoolean();
        set => Native.SetEnabled(NativeHandle, value.ToLogical());
    }

    /// <summary>
    /// Gets whether the command is excluded.
    /// </summary>
    public bool Excluded => Native.GetExcluded(NativeHandle).ToBoolean();


    /// <summary>
    /// Gets or sets the bitwise requirements for execution.
    /// </summary>
    public ulong Requirements
    {
        get => Native.GetRequirements(NativeHandle);
        set => Native.SetRequirements(NativeHandle, value);
    }


    /// <summary>
    /// Executes the command.
    /// </summary>
    public void Execute()
    {
        // Executed is raised after the native call returns, and only if that call does not throw.
        Native.Execute(NativeHandle);
        Action?.Invoke();
        _Executed?.Invoke(this, EventArgs.Empty);
    }
}
