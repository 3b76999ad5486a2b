/*
 * Renders a list of objects as a fixed-width text table, with one selector per column and the
 * header row on top. The generic overloads turn each value into a row of strings in a string[,]
 * grid. The grid overload then pads every column to its widest cell, using the widths from
 * GetMaxColumnsWidth. It also draws a dashed splitter under the headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuasaLio.Extensions
{
    /// <summary>
    /// for parse list of items to table
    /// </summary>
    public static class TableParser
    {
        public static string ToStringTable<T>(
                this IEnumerable<T> values,
                string[] columnHeaders,
                params Func<T, object>[] valueSelectors)
        {
            // Copies the sequence into an array so rows can be read by index.
            return ToStringTable(values.ToArray(), columnHeaders, valueSelectors);
        }

        public static string ToStringTable<T>(
            this T[] values,
            string[] columnHeaders,
            params Func<T, object>[] valueSelectors)
        {
            // Holds one extra row for the headers. The column count comes from the selectors, so
            // columnHeaders must have at least that many entries.
            var arrValues = new string[values.Length + 1, valueSelectors.Length];

            // Fill headers
            for (int colIndex = 0; colIndex < arrValues.GetLength(1); colIndex++)
            {
                arrValues[0, colIndex] = columnHeaders[colIndex];
            }

            // Fill table rows
            for (int rowIndex = 1; rowIndex < arrValues.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < arrValues.GetLength(1); colIndex++)
                {
                    // Data rows start at index 1 because row 0 holds the headers. A selector that
                    // returns null makes ToString throw.
                    arrValues[rowIndex, colIndex] = valueSelectors[colIndex]
                        .Invoke(values[rowIndex - 1]).ToString();
                }
            }


            return arrValues.ToStringTable();
        }

        public static string ToStringTable(this string[,] arrValues)
        {
            int[] maxColumnsWidth = GetMaxColumnsWidth(arrValues);
            // Each column takes its width plus three characters for " | ", and one is taken off
            // the total. For example, widths 4 and 6 give (7 + 10) - 1 = 15 dashes. Framed as " |"
            // + 15 + "| ", that is 19 characters, the same length as a data row.
            var headerSpliter = new string('-', maxColumnsWidth.Sum(i => i + 3) - 1);

            var sb = new StringBuilder();
            for (int rowIndex = 0; rowIndex < arrValues.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < arrValues.GetLength(1); colIndex++)
                {
                    // Print cell
                    string cell = arrValues[rowIndex, colIndex];
                    cell = cell.PadRight(maxColumnsWidth[colIndex]);
                    sb.Append(" | ");
                    sb.Append(cell);
                }

                // Print end of line
                sb.Append(" | ");
                sb.AppendLine();

                // Print splitter
                if (rowIndex == 0)
                {
                    // The splitter is written only once, right after the header row.
                    sb.AppendFormat(" |{0}| ", headerSpliter);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Goes through every cell column by column and keeps the longest string length seen in
        /// each column. The header row counts too.
        /// </summary>
        private static int[] GetMaxColumnsWidth(string[,] arrValues)
        {
            var maxColumnsWidth = new int[arrValues.GetLength(1)];
            for (int colIndex = 0; colIndex < arrValues.GetLength(1); colIndex++)
            {
                for (int rowIndex = 0; rowIndex < arrValues.GetLength(0); rowIndex++)
                {
                    int newLength = arrValues[rowIndex, colIndex].Length;
                    int oldLength = maxColumnsWidth[colIndex];

                    if (newLength > oldLength)
                    {
                        maxColumnsWidth[colIndex] = newLength;
                    }
                }
            }

            return maxColumnsWidth;
        }
    }
}
