/*
 * Wraps System.IO.File operations so that errors come back as false, null or the unchanged name
 * rather than as exceptions. Move and BackUp pick a free target name by the same rule: they append
 * _1, _2 and so on to the original base name until Exists finds no such file. The shorter
 * overloads forward to the full ones with false for the extra flags.
 */
using System.IO;
using System.Text;

namespace NorleRio
{
    public static class myFile
	{
        /// <summary>
        /// Returns false if the write fails.
        /// </summary>
        public static bool WriteAllText(string file, string data, Encoding enc) {
            bool bReturn = true;

            try {
                // An existing file is replaced, and false covers any failure, such as a missing
                // folder or a locked file.
                System.IO.File.WriteAllText(file, data, enc);
            } catch {
                bReturn = false;
            }

            return bReturn;
        }

        public static bool Exists(string Filename) {
            return Exists(Filename, false);
        }
        /// <summary>
        /// Returns true if file exists
        /// </summary>
        /// <param name="Filename"></param>
        /// <returns></returns>
        public static bool Exists(string Filename, bool showMsg) {            
            bool bReturn = false;
            try {
                bReturn = File.Exists(Filename);
            } catch {
            }
            return bReturn;
        }

        public static void Delete(string Filename) {
            Delete(Filename, false);
        }
        /// <summary>
        /// Deletes file
        /// </summary>
        /// <param name="Filename"></param>
        public static void Delete(string Filename, bool showMsg) {
            try {
                // File.Delete does not fail on a missing file, and any other error is swallowed,
                // so the caller cannot tell whether the file is gone.
                File.Delete(Filename);
            } catch {
            }
        }

        public static void Move(string fFilename, string tFilename) {
            // The resulting name is discarded, so a caller of this overload cannot see whether the
            // move worked.
            Move(fFilename, tFilename, false, false);
        }
        public static string Move(string fFilename, string tFilename, bool mkUnique) {            
            return Move(fFilename, tFilename, mkUnique, false);
        }
        public static string Move(string fFilename, string tFilename, bool mkUnique, bool overwrite) {
            if (mkUnique) {
                int i = 1;
                string name = Path.GetFileNameWithoutExtension(tFilename);
                // Example: if x.txt and x_1.txt both exist in the target folder, the loop tries
                // x_1.txt, then x_2.txt, and moves to x_2.txt. The base name is read once, so
                // suffixes never stack.
                while (Exists(tFilename)) {
                    tFilename = Path.GetDirectoryName(tFilename) + "\\" + name + "_" + (i++) + Path.GetExtension(tFilename);
                }
            }

            try {
                // Without overwrite, Move fails when the target exists. Null is returned on any
                // failure.
                if (overwrite && System.IO.File.Exists(tFilename)) System.IO.File.Delete(tFilename);
                System.IO.File.Move(fFilename, tFilename);
            } catch {
                tFilename = null;
            }

            return tFilename;
        }

        public static bool Copy(string src, string dest) {
            bool bReturn = true;

            try {
                // The destination is overwritten if it exists; false covers a missing source or a
                // target that cannot be written.
                File.Copy(src, dest, true);
            } catch {
                bReturn = false;
            }

            return bReturn;
        }
        /// <summary>
        /// Backup file and returns it's new name. Make Backup of file using other filename. Sample, c:\test.txt to c:\test_1.txt 
        /// </summary>                                
        public static string BackUp(string fFilename) {
            // If the source does not exist, no copy is made and the same name comes back, and a
            // failed copy also returns the source name. A returned name equal to the input
            // therefore means no backup was written.
            string tFilename = fFilename;
            try {
                if (Exists(tFilename)) {
                    int i = 1;
                    string name = Path.GetFileNameWithoutExtension(tFilename);
                    while (Exists(tFilename)) {
                        tFilename = Path.GetDirectoryName(tFilename) + "\\" + name + "_" + (i++) + Path.GetExtension(tFilename);
                    }

                    System.IO.File.Copy(fFilename, tFilename);
                }
            } catch {
                tFilename = fFilename;
            }
            return tFilename;
        }

        /// <summary>
        /// Create file in filesystem CAUTION USE RETURN FILESTREAM TO CLOSE!!!
        /// </summary>
        /// <param name="Filename"></param>
        /// <returns></returns>
        public static FileStream Create(string Filename) {
            FileStream ofs = null;

            try {
                // File.Create truncates an existing file, and null comes back on any failure.
                ofs = File.Create(Filename);
            } catch {
            }

            return ofs;
        }
    }
}
