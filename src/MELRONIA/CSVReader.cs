/*
 * Parses a CSV TextAsset into a header list from its first line and one Row for each later line.
 * Each Row holds one cell per field, linked to its header by column index. Lines are split on any
 * newline style and fields on commas outside double quotes; quotes and backslashes are then
 * stripped, and empty fields are stored as null. Each Row carries a key taken from its RawKey
 * column. Typed reads go through Row.GetValue<T>(headerName), which returns default for an empty
 * or unparsable value.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace MELRONIA
{
    public class CSVReader
    {
        /// <summary>
        /// Splits on a comma only when an even number of quote characters follows it on the line,
        /// that is, when the comma sits outside any quoted field. In a,"b,c",d the comma inside the
        /// quotes is kept.
        /// </summary>
        const string SPLIT_RE = ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";
        /// <summary>
        /// CRLF and LFCR are listed first so that each counts as a single break. A trailing newline
        /// still yields a final empty line, which is parsed as a row with one null cell.
        /// </summary>
        const string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
        char[] TRIM_CHARS = { '\"' };

        public List<header> headers = new List<header>();
        public List<Row> rows = new List<Row>();

        public struct header
        {
            public int ID;
            public string value;

            public header(int ID, string value)
            {
                this.ID = ID; 
                this.value = value;
            }
        }

        public class Row
        {
            public struct cell
            {
                public header headerRelation;
                public int rowID;
                public string value;

                public cell(header headerRelation, int rowID, string value)
                {
                    this.headerRelation = headerRelation;
                    this.rowID = rowID;
                    this.value = value;
                }

                /// <summary>
                /// Dispatches on T. bool accepts only the exact strings TRUE and FALSE, and int
                /// uses current-culture TryParse. float uses the invariant culture with thousands
                /// separators, so "1,234.5" reads as 1234.5. Any other type, and any failed parse,
                /// returns default.
                /// </summary>
                public T GetValue<T>()
                {
                    if (value == null)
                        return default;
                    if (typeof(T) == typeof(bool))
                    {
                        if (value == "TRUE")
                            return (T)(object)true;
                        if (value == "FALSE")
                            return (T)(object)false;

                        return default;

                    }
                    if (typeof(T) == typeof(int))
                        if (int.TryParse(value, out int result))
                            return (T)(object)result;
                        else
                        {
                            return default; 
                        }

                    if (typeof(T) == typeof(float))
                        if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float result))
                            return (T)(object)result;
                        else
                        {
                            return default; 
                        }

                    if (typeof(T) == typeof(string))
                    { 
                        return (T)(object)value;
                    }
                    
                    return default;
                }
            }
            public int ID;
            public string key;
            public List<cell> cells = new List<cell>();

            public Row(List<cell> cells, int ID, string key)
            {
                this.cells = cells;
                this.ID = ID;
                this.key = key;
            }

            /// <summary>
            /// Single throws InvalidOperationException unless exactly one cell has this header
            /// name, so an unknown name or a duplicated header throws.
            /// </summary>
            public T GetValue<T>(string headerName)
            {
                return cells.Where(x => x.headerRelation.value == headerName).Single().GetValue<T>();
            }
        }

        public CSVReader(TextAsset data)
        {
            var lines = Regex.Split(data.text, LINE_SPLIT_RE);

            ParseHeader(lines[0]);

            for (int i = 1; i < lines.Length; ++i)
            {
                ParseRow(lines[i], i);
            }
        }

        void ParseHeader(string dataRow)
        {
            var values = Regex.Split(dataRow, SPLIT_RE);

            for (int i = 0; i < values.Length; i++)
            {
                // Every quote is removed from a header, so a quoted "Name" is matched as Name.
                headers.Add(new header(i, values[i].Replace("\"", "")));
            }
        }

        void ParseRow(string dataRow, int iRow)
        {
            var values = Regex.Split(dataRow, SPLIT_RE);

            header cellHeader;
            string cellValue;
            string rowKey = "";
            List<Row.cell> rowValue = new List<Row.cell>(); ;

            for (int iCell = 0; iCell < values.Length; ++iCell)
            {
                // A row with more fields than the header throws here, because Single finds no
                // header for the extra index. A shorter row just has fewer cells.
                cellHeader = headers.Where(x => x.ID == iCell).Single();
                // The key is the part of the raw field before its first colon, taken before quotes
                // are trimmed, so abc:12 gives the key abc.
                if (cellHeader.value == "RawKey")
                {
                    //Bank db value encoding for key
                    rowKey = values[iCell].Split(":")[0];
                }
                // Quotes are trimmed only at the two ends, while every backslash anywhere in the
                // value is removed.
                cellValue = values[iCell].TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\", "");
                cellValue = cellValue == string.Empty ? null : cellValue;
                rowValue.Add(new Row.cell(cellHeader, iRow, cellValue));
            }
            rows.Add(new Row(rowValue, iRow, rowKey));
        }
    }
}
