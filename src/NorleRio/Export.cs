using System;
using System.Data;
using System.IO;

namespace NorleRio
{
    public static class Export
    {
        public static string ExportCSV(DataTable data, string aPath) {
            // GetTempFileName creates an empty .tmp file; only its name is reused, so the file
            // is deleted.
            string temp = Path.GetTempFileName();

            // The path already ends with a backslash, so the extra "\\" below gives a doubled
            // separator, which Windows accepts.
            if (!aPath.EndsWith("\\")) aPath += "\\";
            string fName = Path.GetFileNameWithoutExtension(temp) + ".csv";
            myFile.Delete(temp);

            try {
                if (myFile.Exists(aPath + "\\" + fName)) myFile.Delete(aPath + "\\" + fName);

                using (FileStream FS = new FileStream(aPath + "\\" + fName, FileMode.OpenOrCreate)) {
                    using (StreamWriter SW = new StreamWriter(FS)) {
                        string Line = string.Empty;

                        for (int i = 0; i < data.Columns.Count; i++) {
                            if (i > 0)
                                Line += ",";
                            Line += CsvValue(data.Columns[i].ColumnName);
                        }

                        SW.WriteLine(Line);

                        foreach (DataRow row in data.Rows) {
                            Line = string.Empty;
                            for (int i = 0; i < data.Columns.Count; i++) {
                                if (i > 0)
                                    Line += ",";
                                Line += CsvValue(row[i]);
                            }
                            SW.WriteLine(Line);
                        }
                    }
                }
            } catch {
                fName = null;
            }

            // Only the file name is returned; the caller adds aPath. It is null if writing failed.
            return fName;
        }

        /// <summary>
        /// A value holding a comma, quote or line break is quoted, its quotes doubled.
        /// </summary>
        private static string CsvValue(object value) {
            string s = value.ToString();
            if (s.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0) return s;
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }
}
