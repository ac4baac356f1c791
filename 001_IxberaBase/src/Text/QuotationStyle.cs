/*
 * Holds an immutable pair of opening and closing quotation characters, with static presets for
 * common styles. Each preset getter builds a new instance on every read, so two reads give
 * distinct objects that are unequal by reference.
 */
namespace Ixbera.Base.Text
{
    public sealed class QuotationStyle
    {
        private readonly char _LeftMark;
        private readonly char _RightMark;

        public char LeftMark
        {
            get { return _LeftMark; }
        }

        public char RightMark
        {
            get { return _RightMark; }
        }

        public static QuotationStyle SingleMarks
        {
            get { return new QuotationStyle('\'', '\''); }
        }

        public static QuotationStyle DoubleMarks
        {
            get { return new QuotationStyle('\"', '\"'); }
        }
        public static QuotationStyle English
        {
            get { return new QuotationStyle('“', '”'); }
        }

        public static QuotationStyle French
        {
            get { return new QuotationStyle('«', '»'); }
        }

        /// <summary>
        /// Opens with a low mark and closes with the same character that English uses to open.
        /// </summary>
        public static QuotationStyle German
        {
            get { return new QuotationStyle('„', '“'); }
        }

        public QuotationStyle(char leftMark, char RightMark)
        {
            _LeftMark = leftMark;
            _RightMark = RightMark;
        }
    }
}
