/*
 * Runs a Windows Forms watchdog that reads database connection settings from the registry once at
 * load, then on each timer tick advances a small state machine: ping the database host through
 * WMI, try a database connection, start the EASECard Windows service, then keep pinging. A failed
 * ping stops the service and stays at the first step. A failed connection falls back to pinging.
 * The field state carries the current step between ticks. The ping and connection steps read
 * connParams, which frmMain_Load fills before it enables the timer. Each outcome is appended to
 * the status list box through DispStatus.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

namespace CCWatch
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Registry.GetValue takes the full key path with the hive name as its prefix, and every
        /// setting GetParams reads lives under this one key.
        /// </summary>
        const string REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\Modern Access Systems\\Ease\\";

        /// <summary>
        /// Substitution table for DecodeItEx, where a character's position in this string drives
        /// the decoding, so reordering or editing it changes every decoded password.
        /// </summary>
        const string asciimap3 = "#<=XEK9:RY;3VO?5MQ67@AUC01H4>B2DW8FGJT~ISNZPL x+e{kr\\yv^o*mq-/a!u\"c(h&b`dw_f}g$jt|isn)zpl.";

        /// <summary>
        /// Filled once in frmMain_Load and read by the ping and connection steps; it is never
        /// reloaded, so changed registry settings take effect only in a new run.
        /// </summary>
        private ConnParams connParams;
        
        /// <summary>
        /// Current step of tmrMain_Tick: 0 ping, 1 test the connection, 2 start the service, 3 keep
        /// watching by ping.
        /// </summary>
        private int state = 0;
        private bool stopped = false;
        
        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e) {
            // Settings are read before the timer is enabled below, because the first tick already
            // pings connParams.Host.
            connParams = GetParams();

            state = 0;
            lstStatus.Items.Add("Timer started");
            tmrMain.Enabled = true;
        }

        /// <summary>
        /// Each input character is replaced by the asciimap3 character that sits (position + 1)
        /// places earlier, wrapping past the start of the map.
        /// </summary>
        private string DecodeItEx(string s) {
            int n, j, ss;
            char ch;
            string r = string.Empty;

            ss = asciimap3.Length;
            
            for (j = 0; j < s.Length; j++) {
                ch = s[j];

                // Example: a character at map index 5 in position j = 2 gives n = 5 - 3 = 2, so
                // asciimap3[2] is appended; at index 1 in position 4, n = -4 and the while loop
                // adds the map length until n is in range, looping because j + 1 can exceed that
                // length on long input. A character not in the map has IndexOf -1 and is still
                // mapped, not rejected.
                n = asciimap3.IndexOf(ch) - (j + 1);
                while (n < 0) n += ss;
                r = r + asciimap3[n];
            }

            return r;
        }
        private ConnParams GetParams () {
            ConnParams p = new ConnParams();

            try {
                // Registry.GetValue returns the given default only when the value name is missing
                // under an existing key, and null when the key itself is absent. Any exception,
                // such as DecodeItEx receiving null, ends the reads and leaves the later fields
                // null, and the partly filled object is still returned.
                p.DSNName = (string)Microsoft.Win32.Registry.GetValue(REG_KEY, "DSNName", string.Empty);

                p.Host = (string)Microsoft.Win32.Registry.GetValue(REG_KEY, "Host", "127.0.0.1");
                p.DataBase = (string)Microsoft.Win32.Registry.GetValue(REG_KEY, "Database", "mas");
                p.User = (string)Microsoft.Win32.Registry.GetValue(REG_KEY, "User", string.Empty);
                p.Pass = DecodeItEx((string)Microsoft.Win32.Registry.GetValue(REG_KEY, "Pass", string.Empty));

                p.Driver = (string)Microsoft.Win32.Registry.GetValue(REG_KEY, "ODBCDriver", string.Empty);
                p.Options = (string)Microsoft.Win32.Registry.GetValue(REG_KEY, "ODBCOptions", string.Empty);
            } catch {
            }

            return p;
        }

        /// <summary>
        /// Pings through the WMI Win32_PingStatus class. timeout is in milliseconds, and the result
        /// is true as soon as one returned instance has StatusCode 0, meaning the echo succeeded.
        /// </summary>
        private bool PingHost(string host, int timeout) {
            bool bReturn = false;

            try {                            
                // Backslash and single quote are escaped so the host fits inside the quoted WQL
                // literal; backslashes go first so the backslash added before a quote is not
                // doubled. A null host becomes an empty address.
                string safeHost = (host ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                string query = string.Format("SELECT * FROM Win32_PingStatus where Address='{0}' and BufferSize={1} and Timeout={2}", safeHost, 24, timeout);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", query)) {
                    ManagementObjectCollection results = searcher.Get();

                    foreach (ManagementObject mo in results) {
                        uint statusCode = (uint)mo["StatusCode"];
                        if (statusCode == 0) {
                            bReturn = true;
                            break;
                        }                        
                    }
                }
            } catch {
            }

            // Any WMI or cast error also yields false, which the timer treats exactly like an
            // unreachable host.
            return bReturn;
        }

        /// <summary>
        /// Past 1000 items the whole list is cleared rather than trimmed, so the log restarts from
        /// this entry.
        /// </summary>
        private void DispStatus (string s) {
            if (lstStatus.Items.Count > 1000)
                lstStatus.Items.Clear();

            lstStatus.Items.Add(s);
            // TopIndex is set so the newest item stays in view.
            int visibleRows = lstStatus.ClientSize.Height / lstStatus.ItemHeight;
            // Example: with 20 rows visible and 50 items, TopIndex = 50 - 20 + 1 = 31; Max keeps
            // it at 0 while the list is shorter than the view.
            lstStatus.TopIndex = Math.Max(lstStatus.Items.Count - visibleRows + 1, 0);
        }

        /// <summary>
        /// Builds a driver-based connection string from connParams, including the decoded Pass, and
        /// returns what dbConnect reports. A non-empty LastError is shown even when dbConnect
        /// returned true. Exceptions are shown and give false, and Close runs in finally on every
        /// path.
        /// </summary>
        private bool TestConnection() {
            NorleRio.SqlConn conn = new NorleRio.SqlConn();

            bool bReturn = false;

            try {
                 conn.ConnectionData = string.Format("Driver={0};Server={1};UID={2};PWD={3};Database={4}", 
                     connParams.Driver, connParams.Host, connParams.User, connParams.Pass, connParams.DataBase);
                 
                 bReturn = conn.dbConnect();
                 if (conn.LastError != string.Empty)
                     DispStatus(string.Format("Conn Error: {0}", conn.LastError));
            } catch (Exception ex) {
                DispStatus(ex.Message);
            } finally {
                conn.Close();
            }

            return bReturn;
        }

        /// <summary>
        /// Kills every process whose name matches; GetProcessesByName expects the name without the
        /// .exe extension, and no match does nothing.
        /// </summary>
        private void KillService(string serviceName) {
            foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName(serviceName)) {
                p.Kill();
            }
        }
        
        /// <summary>
        /// Looks for EASECard among installed services first, so a missing service gives false
        /// instead of an exception from the controller. An already stopped service returns true
        /// without calling Stop.
        /// </summary>
        private bool StopService() {
            bool bReturn = false;
            
            ServiceController[] services = ServiceController.GetServices();
            ServiceController controller;
            int tries;
            
            foreach (ServiceController service in services) {
                if (service.ServiceName == "EASECard") {
                    controller = new ServiceController("EASECard");
                    if (controller.Status != ServiceControllerStatus.Stopped) {
                        controller.Stop();
                        // With tries = 20 the pre-decrement allows at most 19 one-second waits,
                        // about 19 s, during which the UI thread is blocked because this runs from
                        // the timer tick.
                        tries = 20;
                        while ((controller.Status != ServiceControllerStatus.Stopped) && (--tries > 0)) {
                            Thread.Sleep(1000);
                            // Refresh is required, because Status is cached and would otherwise
                            // never change inside the loop.
                            controller.Refresh();
                        }
                    }

                    // True only if the service reached Stopped within the wait; a stop still
                    // pending counts as failure.
                    bReturn = (controller.Status == ServiceControllerStatus.Stopped);
                    break;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Mirrors StopService for the Running state, with the same 19 s cap and a true result when
        /// the service already runs.
        /// </summary>
        private bool StartService() {
            bool bReturn = false;
            
            ServiceController[] services = ServiceController.GetServices();
            ServiceController controller;
            int tries;
            
            foreach (ServiceController service in services) {
                if (service.ServiceName == "EASECard") {
                    controller = new ServiceController("EASECard");
                    if (controller.Status != ServiceControllerStatus.Running) {
                        controller.Start();
                        tries = 20;
                        while ((controller.Status != ServiceControllerStatus.Running) && (--tries > 0)) {
                            Thread.Sleep(1000);
                            controller.Refresh();
                        }
                    }
                    
                    bReturn = (controller.Status == ServiceControllerStatus.Running);
                    break;
                }
            }

            return bReturn;
        }

        private void button1_Click(object sender, EventArgs e) {
        }

        private void tmrMain_Tick(object sender, EventArgs e) {
            // The timer is stopped while a step runs so slow pings or service waits cannot stack
            // up ticks. The finally block re-enables it even after an exception, so the next step
            // starts one 5000 ms interval after this one ends.
            tmrMain.Enabled = false;

            try {
                switch (state) {
                    case 0:
                        // Step 0 repeats every tick until the host answers, and each failed ping
                        // calls StopService again, which returns at once if the service is already
                        // stopped.
                        if (PingHost(connParams.Host, 700)) {
                            this.DispStatus("Ping ok, try to connect");
                            state++;
                        } else {
                            this.DispStatus("Ping failed, stopping service");
                            if (!StopService())
                                lstStatus.Items.Add("Failed to stop service");
                            else
                                stopped = true;
                        }
                        break;
                    case 1:
                        // A failed connection drops back to step 0, so the host is pinged again
                        // before the next attempt.
                        if (TestConnection()) {
                            this.DispStatus("Connection ok, start service");
                            state++;
                        } else {
                            this.DispStatus("Connection failed, try pinging again");
                            state = 0;
                        }
                        break;
                    case 2:
                        // On failure state stays 2, so the start is retried on the next tick.
                        if (StartService()) {
                            stopped = false;
                            this.DispStatus("Service started");
                            state++;
                        } else {
                            this.DispStatus("Service failed to start, retrying");
                        }
                        break;
                    case 3:
                        // Step 3 is the steady state. Only a failed ping leaves it, returning to
                        // step 0, whose next failed ping stops the service.
                        if (PingHost(connParams.Host, 700)) {
                            this.DispStatus("Ping ok");
                        } else {
                            state = 0;
                        }
                    break;
                }
            } catch (Exception ex) {
                // An exception from any step is logged and state is left as it was, so the same
                // step runs again on the next tick.
                DispStatus(string.Format("Timer Excp: {0}", ex.Message));
            } finally {
                tmrMain.Enabled = true;
            }
        }

    }

    /// <summary>
    /// Plain holder filled by GetParams; a field stays null when its registry read did not run.
    /// </summary>
    public class ConnParams
    {
        public string DSNName, Host, DataBase, User, Pass, Driver, Options;
    }
}
