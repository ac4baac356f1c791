/*
 * Declares a property type holding an entity, with no members of its own.
 */
namespace Ixbera.Main.Binding
{
	using Ixbera.Base.Binding;
	
	public sealed class LabeledSliderView : Property<IEntity>
	{
	}
}
