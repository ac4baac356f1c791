namespace Ixbera.Base.Math
{
    ///<summary>
    /// Mathematical constants.
    ///</summary>
    public static class Constant
    {
        ///<summary>
        /// Mathematical constant pi.
        ///</summary>
        public const double Pi = 3.141592653589793;

        ///<summary>
        /// Mathematical constant 2 * pi. (Tau)
        ///</summary>
        public const double TwoPi = Pi * 2.0;

        ///<summary>
        /// Mathematical constant 0.5 * pi.
        ///</summary>
        public const double PiOverTwo = Pi * 0.5;

        ///<summary>
        /// Mathematical constant e.
        ///</summary>
        public const double E = 2.718281828459045;

        ///<summary>
        /// Mathematical constant square root of 2.
        ///</summary>
        public const double SqrtTwo = 1.414213562373095;

        ///<summary>
        /// Conversion factor from a degree to an radian.
        ///<para>(Pi / 180)</para>
        ///</summary>
        public const double DegToRad = Pi / 180.0;

        ///<summary>
        /// Conversion factor from an radian to a degree.
        ///<para>(180 / Pi)</para>
        ///</summary>
        public const double RadToDeg = 180.0 / Pi;

        ///<summary>
        /// Scale factor to convert from a unit to the Exa unit.
        ///<para>10<sup>18</sup></para>
        ///</summary>
        public const double UnitExa = 1.0e+18;

        ///<summary>
        /// Scale factor to convert from a unit to the Peta unit.
        ///<para>10<sup>15</sup></para>
        ///</summary>
        public const double UnitPeta = 1.0e+15;

        ///<summary>
        /// Scale factor to convert from a unit to the Tera unit.
        ///<para>10<sup>12</sup></para>
        ///</summary>
        public const double UnitTera = 1.0e+12;

        ///<summary>
        /// Scale factor to convert from a unit to the Giga unit.
        ///<para>10<sup>9</sup></para>
        ///</summary>
        public const double UnitGiga = 1.0e+9;

        ///<summary>
        /// Scale factor to convert from a unit to the Mega unit.
        ///<para>10<sup>6</sup></para>
        ///</summary>
        public const double UnitMega = 1.0e+6;

        ///<summary>
        /// Scale factor to convert from a unit to the Kilo unit.
        ///<para>10<sup>3</sup></para>
        ///</summary>
        public const double UnitKilo = 1.0e+3;

        ///<summary>
        /// Scale factor to convert from a unit to the Hecto unit.
        ///<para>10<sup>2</sup></para>
        ///</summary>
        public const double UnitHecto = 1.0e+2;

        ///<summary>
        /// Scale factor to convert from a unit to the Deca unit.
        ///<para>10<sup>1</sup></para>
        ///</summary>
        public const double UnitDeca = 1.0e+1;

        ///<summary>
        /// Scale factor to convert from a unit to the Deci unit.
        ///<para>10<sup>-1</sup></para>
        ///</summary>
        public const double UnitDeci = 1.0e-1;

        ///<summary>
        /// Scale factor to convert from a unit to the Centi unit.
        ///<para>10<sup>-2</sup></para>
        ///</summary>
        public const double UnitCenti = 1.0e-2;

        ///<summary>
        /// Scale factor to convert from a unit to the Milli unit.
        ///<para>10<sup>-3</sup></para>
        ///</summary>
        public const double UnitMilli = 1.0e-3;

        ///<summary>
        /// Scale factor to convert from a unit to the Micro unit.
        ///<para>10<sup>-6</sup></para>
        ///</summary>
        public const double UnitMicro = 1.0e-6;

        ///<summary>
        /// Scale factor to convert from a unit to the Nano unit.
        ///<para>10<sup>-9</sup></para>
        ///</summary>
        public const double UnitNano = 1.0e-9;

        ///<summary>
        /// Scale factor to convert from a unit to the Pico unit.
        ///<para>10<sup>-12</sup></para>
        ///</summary>
        public const double UnitPico = 1.0e-12;

        ///<summary>
        /// Scale factor to convert from a unit to the Femto unit.
        ///<para>10<sup>-15</sup></para>
        ///</summary>
        public const double UnitFemto = 1.0e-15;

        ///<summary>
        /// Scale factor to convert from a unit to the Atto unit.
        ///<para>10<sup>-18</sup></para>
        ///</summary>
        public const double UnitAtto = 1.0e-18;
    }
}
