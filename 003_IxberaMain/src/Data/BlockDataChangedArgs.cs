/*
 * Event data that carries a render mesh together with the unsigned 64-bit block index it was
 * reported for; both values are fixed at construction and exposed read-only.
 */
#pragma warning disable 1591

namespace Ixbera.Main.Data
{
    using System;

    public sealed class BlockDataChangedArgs : EventArgs
    {
        private readonly IRenderMesh _blockMesh;
        private readonly ulong _blockIndex;

        public IRenderMesh BlockMesh => this._blockMesh;

        public ulong BlockIndex => this._blockIndex;

        public BlockDataChangedArgs(IRenderMesh blockMesh, ulong blockIndex)
        {
            this._blockMesh = blockMesh;
            this._blockIndex = blockIndex;
        }
    }
}
