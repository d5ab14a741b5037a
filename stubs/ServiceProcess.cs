// Stand-in for the Windows service control manager (System.ServiceProcess), which Mono does not
// implement. Each installed service is one file in the folder named by the environment variable
// SERVICES_DIR; the file's name is the service's name and its text the status.
using System;
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        private ServiceControllerStatus? status;

        public ServiceController(string name) {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        /// <summary>
        /// Read from the file on first use, then kept until Refresh, as the real one does.
        /// </summary>
        public ServiceControllerStatus Status {
            get {
                if (status == null) Refresh();
                return status.Value;
            }
        }

        public static ServiceController[] GetServices() {
            return Directory.GetFiles(Folder).Select(f => new ServiceController(Path.GetFileName(f))).ToArray();
        }

        public void Refresh() {
            status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(FileName).Trim());
        }

        public void Start() {
            File.WriteAllText(FileName, ServiceControllerStatus.Running.ToString());
        }

        public void Stop() {
            File.WriteAllText(FileName, ServiceControllerStatus.Stopped.ToString());
        }

        private static string Folder {
            get { return Environment.GetEnvironmentVariable("SERVICES_DIR"); }
        }

        private string FileName {
            get { return Path.Combine(Folder, ServiceName); }
        }
    }
}
