using System;
using System.Collections.Generic;

namespace Ixbera.Base.Input
{
    /// <summary>
    /// A key with the modifiers held with it, written as text such as "Control + Shift + Z".
    /// Data holds the key code in its low byte and one bit per modifier above it; native code
    /// passes the same value.
    /// </summary>
    public struct Hotkey
    {
        private static readonly KeyModifier[] Modifiers = { KeyModifier.Control, KeyModifier.Shift, KeyModifier.Alt };

        public static Hotkey None => default;

        public ulong Data { get; }

        public KeyCode Key => (KeyCode)(Data & 0xFF);

        public bool Has(KeyModifier modifier) => (Data & Bit(modifier)) != 0;

        private static ulong Bit(KeyModifier modifier) => 1UL << (int)modifier;

        /// <summary>
        /// Parts are separated by '+'; each is a KeyModifier or a KeyCode name, in any case.
        /// Text with any other part throws ArgumentException.
        /// </summary>
        public Hotkey(string text)
        {
            Data = 0;
            foreach (var part in text.Split('+'))
            {
                var name = part.Trim();
                if (Enum.TryParse(name, true, out KeyModifier modifier) && modifier != KeyModifier.None)
                    Data |= Bit(modifier);
                else if (Enum.TryParse(name, true, out KeyCode key) && !int.TryParse(name, out _))
                    Data = (Data & ~0xFFUL) | (ulong)key;
                else
                    throw new ArgumentException($"'{name}' in hotkey '{text}' is neither a key nor a modifier.");
            }
        }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var modifier in Modifiers)
                if (Has(modifier))
                    parts.Add(modifier.ToString());
            if (Key != KeyCode.None)
                parts.Add(Key.ToString());
            return string.Join(" + ", parts);
        }
    }
}
