using System;

namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable native handle, passed through as it is.
	/// </summary>
	public interface IPropertyHandle : IProperty<IntPtr>
	{
	}
}
