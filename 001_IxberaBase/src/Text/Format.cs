using System.Collections.Generic;
using System.Text;

namespace Ixbera.Base.Text
{
    /// <summary>
    /// Turns names and values into text for display and logs.
    /// </summary>
    public static class Format
    {
        /// <summary>
        /// Splits a PascalCase name into words: "LayoutRoot" gives "Layout Root", "XMLFile" gives
        /// "XML File". Text that already has spaces keeps them.
        /// </summary>
        public static string Caption(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            var builder = new StringBuilder(name.Length + 8);
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (i > 0 && char.IsUpper(ch))
                {
                    char previous = name[i - 1];
                    bool wordEnd = char.IsLower(previous) || char.IsDigit(previous);
                    bool acronymEnd = char.IsUpper(previous) && i + 1 < name.Length && char.IsLower(name[i + 1]);
                    if (wordEnd || acronymEnd)
                    {
                        builder.Append(' ');
                    }
                }
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Encloses the text in the marks of the style; a null style uses double marks.
        /// </summary>
        public static string Quote(string text, QuotationStyle style)
        {
            style = style ?? QuotationStyle.DoubleMarks;
            return style.LeftMark + text + style.RightMark;
        }

        /// <summary>
        /// Sets the texts side by side, one column of the given width each. Lines break at '\n'
        /// and wrap one character short of the width, so columns keep a space between them. Each
        /// row ends with '\n'; the last column is not padded.
        /// </summary>
        public static string Columns(int[] widths, params string[] columns)
        {
            var cells = new List<string>[columns.Length];
            int rows = 0;
            for (int c = 0; c < columns.Length; c++)
            {
                cells[c] = new List<string>();
                int width = System.Math.Max(1, widths[c] - 1);
                foreach (var text in (columns[c] ?? string.Empty).Split('\n'))
                {
                    var line = text.TrimEnd('\r');
                    int start = 0;
                    do
                    {
                        cells[c].Add(line.Substring(start, System.Math.Min(width, line.Length - start)));
                        start += width;
                    }
                    while (start < line.Length);
                }
                rows = System.Math.Max(rows, cells[c].Count);
            }

            var builder = new StringBuilder();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns.Length; c++)
                {
                    var cell = r < cells[c].Count ? cells[c][r] : string.Empty;
                    builder.Append(c < columns.Length - 1 ? cell.PadRight(widths[c]) : cell);
                }
                builder.Append('\n');
            }
            return builder.ToString();
        }
    }
}
