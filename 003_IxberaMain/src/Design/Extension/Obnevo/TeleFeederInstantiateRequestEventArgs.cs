/*
 * Event data that carries a feeder and the configuration to instantiate it from; both references
 * are stored as given and exposed read-only.
 */
#pragma warning disable 1591

namespace Ixbera.Main.Design.Extension.Obnevo
{
    using System;

    public sealed class TeleFeederInstantiateRequestEventArgs : EventArgs
    {
        public TeleFeeder Feeder { get; }

        public TeleFeederConfig Config { get; }

        public TeleFeederInstantiateRequestEventArgs(TeleFeeder feeder, TeleFeederConfig config)
        {
            this.Feeder = feeder;
            this.Config = config;
        }
    }
}
