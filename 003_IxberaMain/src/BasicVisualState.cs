/*
 * Twelve ulong-backed visual states; idle, selected and active each come in base, hovered and
 * pushed variants.
 */
namespace Ixbera.Main
{
    public enum BasicVisualState : ulong
    { 
        IdleBase, IdleHovered, IdlePushed, 
        SelectedBase, SelectedHovered, SelectedPushed, 
        ActiveBase, ActiveHovered, ActivePushed,
        GeneralFaint, GeneralHidden,
        ShadowCopy
    }
}
