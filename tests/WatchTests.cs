/*
 * Drives the CCWatch main form through its timer ticks and checks the status lines it lists and
 * the service state it leaves. Settings come from the registry under REG_KEY, which a test may
 * change for a single run. The card service is the EASECard file in a folder that each test
 * instance sets through SERVICES_DIR, and Start and Stop rewrite its text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CCWatch;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs frmMain as Program.Main creates it, on the settings that MONO_REGISTRY_PATH points at
    /// (a copy of the shipped ones), with the card service as a file in SERVICES_DIR.
    /// </summary>
    public class WatchTests
    {
        const string REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\Modern Access Systems\\Ease\\";
        private readonly string services = LibraryTests.NewFolder();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own services folder,
        /// set before any form reads it.
        /// </summary>
        public WatchTests() {
            Environment.SetEnvironmentVariable("SERVICES_DIR", services);
        }

        private string Service {
            get { return File.ReadAllText(Path.Combine(services, "EASECard")); }
            set { File.WriteAllText(Path.Combine(services, "EASECard"), value); }
        }

        private static object Member(frmMain form, string name) {
            return typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Shows the form (its Load handler runs), runs the timer's handler ticks times, hands the
        /// form to check and returns the list's lines. A setting given is changed for this run only.
        /// </summary>
        private static List<string> Watch(int ticks, string setting = null, string value = null, Action<frmMain> check = null) {
            // The old value is read first so the finally block can put it back even when the form
            // or an assertion throws.
            object saved = setting == null ? null : Registry.GetValue(REG_KEY, setting, null);
            if (setting != null) Registry.SetValue(REG_KEY, setting, value);
            try {
                using (frmMain form = new frmMain()) {
                    form.Show();
                    // The handler is private, so it is found by reflection and called directly
                    // instead of waiting for the timer to fire.
                    MethodInfo tick = typeof(frmMain).GetMethod("tmrMain_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                    for (int i = 0; i < ticks; i++)
                        tick.Invoke(form, new object[] { null, EventArgs.Empty });
                    if (check != null) check(form);
                    return ((ListBox)Member(form, "lstStatus")).Items.Cast<string>().ToList();
                }
            } finally {
                if (setting != null) Registry.SetValue(REG_KEY, setting, saved);
            }
        }

        [Fact]
        public void CycleStartsTheServiceOnTheShippedSettings() {
            Service = "Stopped";

            // Each of the four ticks adds one line after the Load line: ping, connect, start, then
            // a plain ping once the service runs. The check also confirms that connParams carries
            // the password the login needs.
            List<string> lines = Watch(4, check: form => Assert.Equal("Watch2026", ((ConnParams)Member(form, "connParams")).Pass));

            Assert.Equal(new[] { "Timer started", "Ping ok, try to connect", "Connection ok, start service", "Service started", "Ping ok" }, lines);
            Assert.Equal("Running", Service);
        }

        [Fact]
        public void LostHostStopsTheService() {
            Service = "Running";

            // An empty Host leaves the ping unsent, so the status stays unreachable and the
            // running service is stopped.
            Assert.Equal(new[] { "Timer started", "Ping failed, stopping service" }, Watch(1, "Host", ""));
            Assert.Equal("Stopped", Service);

            File.Delete(Path.Combine(services, "EASECard"));
            // With the service file deleted, the same run ends by reporting that the stop failed.
            Assert.Equal(new[] { "Timer started", "Ping failed, stopping service", "Failed to stop service" }, Watch(1, "Host", ""));
        }

        [Fact]
        public void FailedLoginGoesBackToPinging() {
            Service = "Stopped";

            List<string> lines = Watch(3, "Pass", "wrong");

            Assert.Equal("Ping ok, try to connect", lines[1]);
            Assert.StartsWith("Conn Error: ", lines[2]);
            Assert.Contains("Access denied", lines[2]);
            // After the refused login the form goes back to pinging and does not start the
            // service.
            Assert.Equal(new[] { "Connection failed, try pinging again", "Ping ok, try to connect" }, lines.Skip(3));
            Assert.Equal("Stopped", Service);
        }
    }
}
