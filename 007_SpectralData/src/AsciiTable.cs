using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SpectralData
{
    /// <summary>
    /// Reads a text table: header lines followed by a block of lines that start with a number.
    /// The column delimiter (tab, ';', ',' or blanks) and the decimal separator ('.' or ',') are
    /// detected from the data. Cells in quotes may hold delimiters and line breaks; a quote
    /// inside them is doubled.
    /// </summary>
    public class AsciiTable
    {
        private static readonly char[] delimiterCandidates = { '\t', ';', ',', ' ' };
        private static readonly NumberFormatInfo decimalPoint = NumberFormatInfo.InvariantInfo;
        private static readonly NumberFormatInfo decimalComma = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = " " };

        /// <summary>
        /// Number of lines at the end of the file used to detect the format.
        /// </summary>
        private const int formatSampleLines = 20;

        private readonly StringBuilder log = new StringBuilder();

        /// <summary>
        /// Reads the table from a file.
        /// </summary>
        public AsciiTable(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Read(fs);
        }

        /// <summary>
        /// Reads the table from a stream, which is read to its end but not closed.
        /// </summary>
        public AsciiTable(Stream stream)
        {
            Read(stream);
        }

        /// <summary>
        /// What was found while reading, for display after an import.
        /// </summary>
        public string Log
        {
            get
            {
                return log.ToString();
            }
        }

        /// <summary>
        /// All lines before the data block, the last one usually holds the column captions.
        /// </summary>
        public string[] HeaderLines { get; private set; }

        /// <summary>
        /// The lines of the data block as read.
        /// </summary>
        public string[] DataLines { get; private set; }

        public int NumDataLines
        {
            get
            {
                return DataLines.Length;
            }
        }

        public int NumDataColumns { get; private set; }

        /// <summary>
        /// Values[column, line] of the data block; NaN for empty cells and cells that are not
        /// numbers.
        /// </summary>
        public double[,] Values { get; private set; }

        public char ColumnDelimiter { get; private set; } = '\t';

        /// <summary>
        /// The number format of the data, with '.' or ',' as decimal separator.
        /// </summary>
        public NumberFormatInfo NumberFormat { get; private set; } = decimalPoint;

        private void Read(Stream stream)
        {
            string text = ReadText(stream);

            List<string> physicalLines = new List<string>();
            foreach (string line in text.Split('\n'))
                if (line.Trim() != "")
                    physicalLines.Add(line.TrimEnd('\r'));
            DetectFormat(physicalLines.GetRange(Math.Max(0, physicalLines.Count - formatSampleLines), Math.Min(formatSampleLines, physicalLines.Count)));

            List<string> lines = SplitIntoLines(text);
            int end = lines.Count;
            while (end > 0 && lines[end - 1].Trim() == "")
                end--;
            int start = end;
            while (start > 0 && IsDataLine(lines[start - 1]))
                start--;
            HeaderLines = lines.GetRange(0, start).ToArray();
            DataLines = lines.GetRange(start, end - start).ToArray();

            List<string[]> cells = new List<string[]>();
            NumDataColumns = 0;
            foreach (string line in DataLines)
            {
                string[] c = SplitLine(line);
                cells.Add(c);
                // trailing empty cells do not count as columns
                for (int col = c.Length; col > NumDataColumns; col--)
                    if (c[col - 1].Trim() != "")
                    {
                        NumDataColumns = col;
                        break;
                    }
            }
            Values = new double[NumDataColumns, DataLines.Length];
            int notNumbers = 0;
            for (int line = 0; line < DataLines.Length; line++)
                for (int col = 0; col < NumDataColumns; col++)
                {
                    if (col >= cells[line].Length || !TryParse(cells[line][col], NumberFormat, out double value))
                    {
                        value = double.NaN;
                        notNumbers++;
                    }
                    Values[col, line] = value;
                }

            log.AppendLine(HeaderLines.Length + " header lines, " + DataLines.Length + " data lines, " + NumDataColumns + " data columns.");
            if (notNumbers > 0)
                log.AppendLine(notNumbers + " data cells are empty or not numbers.");
        }

        /// <summary>
        /// Decodes UTF-8 or UTF-16 (with byte order mark); text that is not valid UTF-8 is read
        /// as Latin-1.
        /// </summary>
        private string ReadText(Stream stream)
        {
            byte[] bytes;
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                bytes = ms.ToArray();
            }
            Encoding encoding;
            if (bytes.Length >= 2 && (bytes[0] == 0xFF && bytes[1] == 0xFE || bytes[0] == 0xFE && bytes[1] == 0xFF))
                encoding = bytes[0] == 0xFF ? Encoding.Unicode : Encoding.BigEndianUnicode;
            else
            {
                encoding = new UTF8Encoding(false, true);
                try
                {
                    encoding.GetString(bytes);
                }
                catch (DecoderFallbackException)
                {
                    encoding = Encoding.GetEncoding(28591);
                }
            }
            string text;
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), encoding, true))
                text = reader.ReadToEnd();
            log.AppendLine("Read " + bytes.Length + " bytes as " + encoding.WebName + ".");
            return text;
        }

        /// <summary>
        /// Chooses the delimiter and number format under which most of the sample lines start with
        /// a number, then the one that gives most numeric cells.
        /// </summary>
        private void DetectFormat(List<string> sample)
        {
            int bestLines = 0, bestCells = 0;
            foreach (char delimiter in delimiterCandidates)
                foreach (NumberFormatInfo format in new[] { decimalPoint, decimalComma })
                {
                    if (delimiter == ',' && format == decimalComma)
                        continue;
                    int numLines = 0, numCells = 0;
                    foreach (string line in sample)
                    {
                        string[] cells = Split(line, delimiter);
                        if (cells.Length > 0 && TryParse(cells[0], format, out _))
                            numLines++;
                        foreach (string cell in cells)
                            if (TryParse(cell, format, out _))
                                numCells++;
                    }
                    if (numLines > bestLines || numLines == bestLines && numCells > bestCells)
                    {
                        bestLines = numLines;
                        bestCells = numCells;
                        ColumnDelimiter = delimiter;
                        NumberFormat = format;
                    }
                }
            log.AppendLine("Column delimiter: " + (ColumnDelimiter == '\t' ? "tab" : ColumnDelimiter == ' ' ? "blank" : "'" + ColumnDelimiter + "'")
                + ", decimal separator: '" + NumberFormat.NumberDecimalSeparator + "'.");
        }

        private bool IsDataLine(string line)
        {
            string[] cells = SplitLine(line);
            return cells.Length > 0 && TryParse(cells[0], NumberFormat, out _);
        }

        private static bool TryParse(string cell, NumberFormatInfo format, out double value)
        {
            return double.TryParse(cell, NumberStyles.Float, format, out value);
        }

        /// <summary>
        /// Splits the text into lines; a line break inside a quoted cell belongs to the cell. A
        /// quote that is not closed until the end of the text is taken as a plain character.
        /// </summary>
        private List<string> SplitIntoLines(string text)
        {
            List<string> lines = new List<string>();
            int pos = 0;
            bool quotesAllowed = true;
            while (pos < text.Length)
            {
                int i = pos;
                bool inQuotes = false, cellStart = true;
                for (; i < text.Length; i++)
                {
                    char c = text[i];
                    if (inQuotes)
                    {
                        if (c == '"')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '"')
                                i++;
                            else
                                inQuotes = false;
                        }
                        continue;
                    }
                    if (c == '\n')
                        break;
                    if (c == '"' && cellStart && quotesAllowed)
                        inQuotes = true;
                    cellStart = c == ColumnDelimiter;
                }
                if (inQuotes)
                {
                    // read this line again without quotes
                    quotesAllowed = false;
                    continue;
                }
                lines.Add(text.Substring(pos, i - pos).TrimEnd('\r'));
                pos = i + 1;
                quotesAllowed = true;
            }
            return lines;
        }

        /// <summary>
        /// Splits a line at the column delimiter. Quoted cells lose their quotes and keep the
        /// delimiters inside them; doubled quotes become one. Blank delimiters are collapsed.
        /// </summary>
        public string[] SplitLine(string line)
        {
            return Split(line, ColumnDelimiter);
        }

        private static string[] Split(string line, char delimiter)
        {
            List<string> cells = new List<string>();
            int i = 0;
            while (true)
            {
                if (delimiter == ' ')
                {
                    while (i < line.Length && line[i] == ' ')
                        i++;
                    if (i >= line.Length)
                        break;
                }
                StringBuilder cell = new StringBuilder();
                int close = i < line.Length && line[i] == '"' ? FindClosingQuote(line, i) : -1;
                if (close > 0)
                {
                    cell.Append(line.Substring(i + 1, close - i - 1).Replace("\"\"", "\""));
                    i = close + 1;
                }
                int next = line.IndexOf(delimiter, i);
                if (next < 0)
                    next = line.Length;
                string rest = line.Substring(i, next - i);
                cell.Append(close > 0 ? rest : rest.Replace("\"\"", "\""));
                cells.Add(cell.ToString());
                if (next >= line.Length)
                    break;
                i = next + 1;
            }
            return cells.ToArray();
        }

        /// <summary>
        /// Index of the quote that closes the one at start, skipping doubled quotes; -1 if none.
        /// </summary>
        private static int FindClosingQuote(string text, int start)
        {
            for (int i = start + 1; i < text.Length; i++)
                if (text[i] == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                        i++;
                    else
                        return i;
                }
            return -1;
        }

        /// <summary>
        /// Removes the quotes around a text that is one quoted cell and undoes doubled quotes.
        /// A quoted text that holds a tab, the delimiter this program writes, keeps its quotes, so
        /// that SplitLine takes it as one cell.
        /// </summary>
        public static string StripQuotationMarks(string text)
        {
            string trimmed = text.Trim(' ');
            if (trimmed.Length < 2 || trimmed[0] != '"' || FindClosingQuote(trimmed, 0) != trimmed.Length - 1)
                return text;
            string content = trimmed.Substring(1, trimmed.Length - 2);
            if (content.Contains("\t"))
                return text;
            return content.Replace("\"\"", "\"");
        }
    }
}
