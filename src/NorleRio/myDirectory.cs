/*
 * Wraps System.IO.Directory calls so that failures are swallowed and show only in the return
 * value: false from Exists, an empty array from GetFiles, null from Create, and nothing from
 * Delete. MakeWriteableDir builds on Create and the private addASPNet helper to give a directory
 * an access list. A new directory is created with full control for Administrators plus Modify for
 * the IIS_WPG group, inherited by subfolders and files. An existing directory only gets the
 * IIS_WPG rule added to its current list. The CreateDirectory overloads forward to Create
 * unchanged.
 */
using System.IO;

namespace NorleRio
{	
    public static class myDirectory
	{
        /// <summary>
        /// Returns true if directory name exist on filesystem, false if not...
        /// </summary>
        /// <param name="DirectoryName"></param>
        /// <returns></returns>
        public static bool Exists(string DirectoryName) {
            bool bReturn = false;

            try {
                // False also covers a path that could not be checked, so it does not prove the
                // directory is absent.
                bReturn = System.IO.Directory.Exists(DirectoryName);
            } catch {
            }

            return bReturn;
        }
        /// <summary>
        /// Deletes directory  from filesystem
        /// </summary>
        /// <param name="DirectoryName"></param>
        public static void Delete(string DirectoryName) {
            try {
                // Without the recursive flag, Directory.Delete removes only an empty directory. A
                // non-empty or missing one is left as is, with no error reported.
                System.IO.Directory.Delete(DirectoryName);
            } catch {
            }
        }
        /// <summary>
        /// Return files of directory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string[] GetFiles(string path) {
            string[] s = new string[0];
            try {
                // Only files directly inside path are listed, as full paths. On failure the empty
                // array set above is returned, so an error looks the same as an empty folder.
                s = System.IO.Directory.GetFiles(path);
            } catch {
            }

            return s;
        }

        public static string[] GetFiles(string path, string searchPattern) {
            string[] s = new string[0];
            try {
                s = System.IO.Directory.GetFiles(path, searchPattern);
            } catch {
            }

            return s;
        }

        /// <summary>
        /// Crate directory on filesystem
        /// </summary>
        /// <param name="DirectoryName"></param>
        /// <returns></returns>
        public static DirectoryInfo Create(string DirectoryName) {
            DirectoryInfo result = null;
            try {
                // CreateDirectory also creates missing parent folders and succeeds on an existing
                // directory, so null here means it failed.
                result = Directory.CreateDirectory(DirectoryName);
            } catch {
            }

            return result;
        }

        public static DirectoryInfo Create(string DirectoryName, System.Security.AccessControl.DirectorySecurity di) {
            DirectoryInfo result = null;
            try {
                // di is applied only when the directory is newly created; an existing directory
                // keeps its current access list.
                result = Directory.CreateDirectory(DirectoryName, di);
            } catch {
            }
            return result;
        }

        /// <summary>
        /// Alias for Create
        /// </summary>
        /// <param name="DirectoryName"></param>
        /// <returns></returns>
        public static DirectoryInfo CreateDirectory(string DirectoryName, System.Security.AccessControl.DirectorySecurity di) {
            return Create(DirectoryName, di);
        }
        public static DirectoryInfo CreateDirectory(string DirectoryName) {
            return Create(DirectoryName);
        }

        /// <summary>
        /// Adds an allow rule giving IIS_WPG Modify rights, inherited by subfolders and files; if
        /// the rule cannot be added, ds comes back unchanged. Only the object is edited, and
        /// nothing on disk changes until it is applied.
        /// </summary>
        private static System.Security.AccessControl.DirectorySecurity addASPNet(System.Security.AccessControl.DirectorySecurity ds) {
            System.Security.AccessControl.FileSystemRights rights = System.Security.AccessControl.FileSystemRights.Modify;
            try {
                ds.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("IIS_WPG", rights, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
            } catch {
            }
            return ds;
        }

        public static void addASPNet(string DirectoryName) {
            // GetAccessControl sits outside the try, so a missing directory or a denied read
            // throws to the caller; only the write is guarded.
            System.Security.AccessControl.DirectorySecurity accessRules = System.IO.Directory.GetAccessControl(DirectoryName);
            accessRules = addASPNet(accessRules);
            try {
                System.IO.Directory.SetAccessControl(DirectoryName, accessRules);
            } catch {
            }
        }
        
        /// <summary>
        /// Returns the directory's DirectoryInfo, or null if anything fails. The Exists branch is
        /// needed because a security object passed at creation is applied only to a new directory,
        /// so an existing one must have its list changed in place.
        /// </summary>
        public static DirectoryInfo MakeWriteableDir(string DirectoryName) {
            DirectoryInfo result = null;
            try {
                if (!Exists(DirectoryName)) {
                    System.Security.AccessControl.DirectorySecurity accessRules = new System.Security.AccessControl.DirectorySecurity();                  
                    try {                                            
                        // The Administrators rule goes into an empty security object; if adding it
                        // fails, creation goes on with only the IIS_WPG rule.
                        accessRules.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Administrators", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                    } catch {
                    }                 

                    result = CreateDirectory(DirectoryName, addASPNet(accessRules));
                } else {     
                    addASPNet(DirectoryName);
                    result = new DirectoryInfo(DirectoryName);                
                }
            } catch {
            }
            return result;
        }
    }

}
