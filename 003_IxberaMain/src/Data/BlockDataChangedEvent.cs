/*
 * Handler signature for block data change events, such as ICompositeMesh.OnBlockDataChanged.
 */
using Ixbera.Base;

namespace Ixbera.Main.Data
{
    public delegate void BlockDataChangedHandler(object sender, BlockDataChangedArgs e);
}
