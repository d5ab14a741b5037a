/*
 * Exercises the NorleRio helpers on disk and against a live database. Each file test works in its
 * own fresh temporary folder from NewFolder. The assertions pin down the names and contents the
 * helpers produce, and the null or false results they give on a missing folder or a wrong
 * password.
 */
using System.Data;
using System.IO;
using System.Text;
using NorleRio;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        internal static string NewFolder() {
            // GetRandomFileName gives a name unlikely to clash, so tests running side by side do
            // not share files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void SqlConnLogsInOrKeepsTheServersMessage() {
            SqlConn conn = new SqlConn();
            // Needs a reachable ODBC data source that accepts this login. The second attempt
            // changes only the password, so the server's refusal text ends up in LastError.
            conn.ConnectionData = "Driver=MariaDB Unicode;Server=localhost;UID=ccwatch;PWD=Watch2026;Database=mas";
            Assert.True(conn.dbConnect());
            Assert.Equal(string.Empty, conn.LastError);
            conn.Close();

            conn.ConnectionData = "Driver=MariaDB Unicode;Server=localhost;UID=ccwatch;PWD=wrong;Database=mas";
            Assert.False(conn.dbConnect());
            Assert.Contains("Access denied", conn.LastError);
            conn.Close();
        }

        [Fact]
        public void ExportCSVWritesHeaderAndRows() {
            string folder = NewFolder();
            DataTable data = new DataTable();
            data.Columns.Add("Id");
            data.Columns.Add("Name");
            data.Rows.Add(1, "Ann");
            // A value holding a comma and quotes must come out wrapped in quotes with each inner
            // quote doubled.
            data.Rows.Add(2, "Lee, \"Bob\"");

            string name = Export.ExportCSV(data, folder);

            Assert.Equal(new[] { "Id,Name", "1,Ann", "2,\"Lee, \"\"Bob\"\"\"" }, File.ReadAllLines(Path.Combine(folder, name)));
            // A folder that does not exist gives null instead of a file name.
            Assert.Null(Export.ExportCSV(data, Path.Combine(folder, "missing")));
        }

        [Fact]
        public void MoveAndBackUpPickFreeNames() {
            string folder = NewFolder();
            string a = Path.Combine(folder, "a.txt"), b = Path.Combine(folder, "b.txt");
            File.WriteAllText(a, "a");
            File.WriteAllText(b, "b");

            // a.txt exists, so b.txt is moved to a_1.txt. BackUp then finds a_1 taken and copies
            // a.txt to a_2.txt, leaving a.txt itself in place.
            string moved = myFile.Move(b, a, true);
            string backup = myFile.BackUp(a);

            Assert.Equal("b", File.ReadAllText(Path.Combine(folder, "a_1.txt")));
            Assert.Equal("b", File.ReadAllText(moved));
            Assert.False(File.Exists(b));
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "a_2.txt")));
            Assert.Equal("a", File.ReadAllText(backup));
            Assert.Equal("a", File.ReadAllText(a));
            Assert.True(myFile.WriteAllText(b, "c", Encoding.UTF8));
            Assert.False(myFile.WriteAllText(Path.Combine(folder, "missing", "c.txt"), "c", Encoding.UTF8));
        }

        [Fact]
        public void MakeWriteableDirCreatesAndGetFilesLists() {
            string folder = Path.Combine(NewFolder(), "new");

            Assert.NotNull(myDirectory.MakeWriteableDir(folder));
            File.WriteAllText(Path.Combine(folder, "x.txt"), "x");

            Assert.Equal(new[] { Path.Combine(folder, "x.txt") }, myDirectory.GetFiles(folder));
        }

        [Fact]
        public void DecryptUndoesEncryptOnlyWithTheSamePassword() {
            string secret = myEncoder.Encrypt("card reader");

            Assert.NotEqual("card reader", secret);
            Assert.Equal("card reader", myEncoder.Decrypt(secret));
            // With the wrong password Decrypt hands the input back unchanged, and a null password
            // makes Encrypt return null.
            Assert.Equal(secret, myEncoder.Decrypt(secret, "another password"));
            Assert.Null(myEncoder.Encrypt("card reader", null));
        }
    }
}
