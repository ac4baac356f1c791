/*
 * Wraps an existing native message object as a read-only entity that exposes its source id,
 * category and text through cached feature objects. With no Instantiate import, instances come
 * only from existing handles, either directly or through the factory registered in the static
 * constructor.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Main.Design;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Design
{
  public class Message: Entity, IMessage
  {
    //
    // Native
    //
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Design_Message_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    //
    //  SharedObject
    //
    public IntPtr NativeHandle { get; }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new Message(nativeHandle);
    }

    //
    //  Message
    //
    public UniqueId Source
    {
      get { return SourceProperty.Value; }
    }

    public MessageCategory Category
    {
      // The stored number is cast to MessageCategory without checking that it names a defined
      // member.
      get { return (MessageCategory)CategoryProperty.Value; }
    }

    public string Text
    {
      get { return TextProperty.Value; }
    }

    public IPropertyUniqueId SourceProperty { get; }
    public IPropertyEnumeration CategoryProperty { get; }
    public IPropertyString TextProperty { get; }

    /// <summary>
    /// The base receives the upcast handle, while NativeHandle keeps the handle that was passed in.
    /// </summary>
    public Message(IntPtr nativeHandle)
      : base(Message.Native.Upcast(nativeHandle))
    {
      this.NativeHandle      = nativeHandle;
      this.SourceProperty    = this.FindFeature<PropertyUniqueId>("Source");
      this.CategoryProperty  = this.FindFeature<PropertyEnumeration>("Category");
      this.TextProperty      = this.FindFeature<PropertyString>("Text");
    }

    static Message()
    {
      SharedTypeRegistry.RegisterFactory(nameof(Message), Create);
    }
  }
}
