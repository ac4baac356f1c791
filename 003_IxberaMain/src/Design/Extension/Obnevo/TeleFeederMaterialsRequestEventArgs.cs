/*
 * Event data that a handler fills with the available materials; Materials starts null and stays
 * null if no handler sets it.
 */
#pragma warning disable 1591

namespace Ixbera.Main.Design.Extension.Obnevo
{
    using System;
    using System.Collections.Generic;
    using Ixbera.Main.Analysis;

    public sealed class TeleFeederMaterialsRequestEventArgs : EventArgs
    {
        public IEnumerable<IMaterial> Materials { get; set; }

        public TeleFeederMaterialsRequestEventArgs()
        {
            this.Materials = null;
        }
    }
}
