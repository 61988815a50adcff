/*
 * Reads every sheet of a workbook into memory as rows of strings, then writes each sheet as a CSV
 * file in StreamingAssets named after the sheet. The constructor does all the reading. Each
 * ConvertTo method writes the same files through WriteSheets, quoting cells so that
 * GameConfigDataBase's parser can split them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;
using UnityEngine;

namespace Excel
{
    /// <summary>
    /// Turns a workbook's sheets into the config tables: each sheet becomes
    /// StreamingAssets/&lt;sheet name&gt;.csv, first row = field names.
    /// </summary>
    public class ExcelUtility
    {
        private List<KeyValuePair<string, List<string[]>>> sheets = new List<KeyValuePair<string, List<string[]>>>();

        /// <summary>
        /// A static constructor runs before the first ExcelUtility is built, hence before any
        /// reader is created.
        /// </summary>
        static ExcelUtility()
        {
            // ExcelDataReader needs the legacy code pages.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ExcelUtility(string excelFile)
        {
            // A missing workbook leaves sheets empty, so the ConvertTo methods then write nothing.
            if (!File.Exists(excelFile))
            {
                Debug.Log("ExcelUtility: no workbook " + excelFile);
                return;
            }
            using (FileStream stream = File.Open(excelFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                // Each result set is one sheet, and Name is its sheet name.
                do
                {
                    List<string[]> rows = new List<string[]>();
                    while (reader.Read())
                    {
                        string[] row = new string[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture) ?? "";
                        rows.Add(row);
                    }
                    sheets.Add(new KeyValuePair<string, List<string[]>>(reader.Name, rows));
                } while (reader.NextResult());
            }
        }

        /// <summary>
        /// Each of these writes every sheet the same way; the name picks no sheet.
        /// </summary>
        public void ConvertToCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToErrorCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToZiYuanCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToHeroCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToLieZhuanCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToJiNengCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToQiangHuaCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToZuHeEffectConfigCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToValueConfigCSV(Encoding encoding) { WriteSheets(encoding); }
        public void ConvertToJiNengQiangHuaConfigCSV(Encoding encoding) { WriteSheets(encoding); }

        private void WriteSheets(Encoding encoding)
        {
            foreach (KeyValuePair<string, List<string[]>> sheet in sheets)
            {
                List<string[]> rows = sheet.Value;
                if (rows.Count == 0)
                    continue;
                // Columns up to the last named one; rows that are all blank are dropped.
                int columns = rows[0].Length;
                // Trailing blank header cells are cut and those columns are dropped from every
                // row, so a header Id,Name,, gives two columns.
                while (columns > 0 && rows[0][columns - 1].Trim() == "")
                    columns--;
                StringBuilder csv = new StringBuilder();
                foreach (string[] row in rows)
                {
                    bool blank = true;
                    // A row counts as blank by the kept columns only, so a row with text only in
                    // dropped columns is skipped.
                    for (int i = 0; i < columns && i < row.Length; i++)
                        if (row[i].Trim() != "") blank = false;
                    if (blank)
                        continue;
                    for (int i = 0; i < columns; i++)
                    {
                        if (i > 0)
                            csv.Append(',');
                        // Short rows are padded with empty cells.
                        csv.Append(Quote(i < row.Length ? row[i] : ""));
                    }
                    csv.Append("\r\n");
                }
                // This overwrites any existing file of that name, and lines end in CRLF.
                string path = Path.Combine(Application.streamingAssetsPath, sheet.Key + ".csv");
                File.WriteAllText(path, csv.ToString(), encoding);
            }
        }

        private static string Quote(string cell)
        {
            // Only cells holding a comma, quote or line break are quoted, with inner quotes
            // doubled: x,"y" becomes "x,""y""".
            if (cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return cell;
            return "\"" + cell.Replace("\"", "\"\"") + "\"";
        }
    }
}
