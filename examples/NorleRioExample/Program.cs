/*
 * Runs the NorleRio helpers one after another against a scratch folder and prints each result: a
 * CSV export of a two-row table, file moves that must pick fresh names, an encrypt and decrypt
 * round trip, and an ODBC login. Both args[0] and args[1] must be given, or indexing the array
 * throws.
 */
using System;
using System.Data;
using System.IO;
using NorleRio;

namespace NorleRioExample
{
    /// <summary>
    /// Calls each NorleRio job in the folder given as the first argument and prints what it
    /// returned. The second argument is an ODBC connection string for SqlConn.
    /// </summary>
    static class Program
    {
        static void Main(string[] args) {
            string folder = args[0];

            DataTable data = new DataTable();
            data.Columns.Add("Id");
            data.Columns.Add("Name");
            data.Rows.Add(1, "Ann");
            data.Rows.Add(2, "Bob");
            Console.WriteLine("Export.ExportCSV: {0}", Export.ExportCSV(data, folder));

            Console.WriteLine("myDirectory.MakeWriteableDir: {0}", myDirectory.MakeWriteableDir(Path.Combine(folder, "files")));
            string a = Path.Combine(folder, "files", "a.txt");
            string b = Path.Combine(folder, "files", "b.txt");
            File.WriteAllText(a, "a");
            File.WriteAllText(b, "b");
            // a.txt already exists, so with mkUnique set the move has to pick another name instead
            // of overwriting it.
            Console.WriteLine("myFile.Move with mkUnique: {0}", myFile.Move(b, a, true));
            Console.WriteLine("myFile.BackUp: {0}", myFile.BackUp(a));
            Console.WriteLine("myDirectory.GetFiles: {0}", string.Join(", ", myDirectory.GetFiles(Path.Combine(folder, "files"))));

            string secret = myEncoder.Encrypt("hello");
            Console.WriteLine("myEncoder.Encrypt: {0}", secret);
            Console.WriteLine("myEncoder.Decrypt: {0}", myEncoder.Decrypt(secret));

            SqlConn conn = new SqlConn();
            conn.ConnectionData = args[1];
            // Arguments are evaluated left to right, so dbConnect runs before LastError is read
            // and the message printed belongs to this attempt.
            Console.WriteLine("SqlConn.dbConnect: {0} {1}", conn.dbConnect(), conn.LastError);
            conn.Close();
        }
    }
}
