using System;
using System.Data;
using System.IO;

namespace NorleRio
{
    public static class Export
    {
        public static string ExportCSV(DataTable data, string aPath) {
            // GetTempFileName creates an empty .tmp file and reuses only its name. That .tmp file
            // is left behind.
            string temp = Path.GetTempFileName();

            // The path already ends with a backslash, so the extra "\\" below gives a doubled
            // separator, which Windows accepts.
            if (!aPath.EndsWith("\\")) aPath += "\\";
            string fName = Path.GetFileNameWithoutExtension(temp) + ".csv";

            try {
                if (myFile.Exists(aPath + "\\" + fName)) myFile.Delete(aPath + "\\" + fName);

                using (FileStream FS = new FileStream(aPath + "\\" + fName, FileMode.OpenOrCreate)) {
                    using (StreamWriter SW = new StreamWriter(FS)) {
                        string Line = string.Empty;

                        for (int i = 0; i < data.Columns.Count; i++) {
                            if (i > 0)
                                Line += ",";
                            Line += data.Columns[i].ColumnName;
                        }

                        SW.WriteLine(Line);

                        foreach (DataRow row in data.Rows) {
                            Line = string.Empty;
                            for (int i = 0; i < data.Columns.Count; i++) {
                                if (i > 0)
                                    Line += ",";
                                // Values are written raw, with no quoting, so commas inside a
                                // value shift the columns.
                                Line += row[i];
                            }
                            SW.WriteLine(Line);
                        }
                    }
                }
            } catch {
            }

            // Only the file name is returned; the caller adds aPath. It is returned even if
            // writing failed.
            return fName;
        }
    }
}
