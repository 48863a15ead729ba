/*
 * Gives every test an empty private home folder and a way to answer modal dialogs. The static
 * constructor points XDG_CONFIG_HOME at a folder unique to the run before the first test object
 * exists. Each test's constructor deletes and recreates that folder, so certificates, settings and
 * documents from one test don't reach the next. Parallel execution is off because all tests share
 * the folder and the process environment. Dispose stops the dialog timer and fails the test if a
 * dialog appeared without a handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Points the certificate stores and settings at a folder of the test run (XDG_CONFIG_HOME) and
    /// empties it before each test.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        private Timer timer;
        private Action<Form> next;
        private string unexpected;
        /// <summary>
        /// The Guid gives each run its own folder under the temp path. Home is static, so all test
        /// classes of one run share it.
        /// </summary>
        protected static readonly string Home = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly string Dir = Path.Combine(Home, "docs");

        static TestBase()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        }

        protected TestBase()
        {
            // Deleting the whole home removes the stores, config and documents the previous test
            // left behind.
            if (Directory.Exists(Home)) Directory.Delete(Home, true);
            Directory.CreateDirectory(Dir);
        }

        protected static string ConfigFile
        {
            // Tests write settings here before opening EncryptForm, so the form reads them when it
            // starts.
            get { return Application.UserAppDataPath + "\\oc-cfg.xml"; }
        }

        internal static string Data(string name)
        {
            // Test data is read from a data folder next to the test assembly.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        protected static X509Certificate2 Cert(string name)
        {
            return new X509Certificate2(Data(name + ".cer"));
        }

        protected static void AddCert(StoreName name, string cert)
        {
            X509Store store = new X509Store(name, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(Cert(cert));
            store.Close();
        }

        /// <summary>
        /// Puts alice's certificate with its private key into the My store.
        /// </summary>
        protected static void AddAliceKey()
        {
            // certmgr imports the PFX with its private key into My. Its output is read to the end
            // before waiting, so a full output pipe can't stall the process.
            ProcessStartInfo psi = new ProcessStartInfo("certmgr", "-add -c -p test My " + Data("alice.pfx"));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process p = Process.Start(psi);
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
        }

        protected static int StoreCount(StoreName name)
        {
            X509Store store = new X509Store(name, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Count;
        }

        /// <summary>
        /// Hands the next modal dialog (message box, address book update, about) to handle, which must close it;
        /// any further dialog is closed and fails the test.
        /// </summary>
        protected void OnDialog(Action<Form> handle)
        {
            // One Windows Forms timer per test polls every 100 ms on the UI thread, so it keeps
            // ticking inside a modal dialog's message loop. It takes the first modal form, then
            // uses and clears the pending handler, so a handler serves one dialog only. Without a
            // handler, the dialog is closed and its type name is kept for Dispose to report.
            next = handle;
            if (timer == null)
            {
                timer = new Timer();
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f.Modal)
                        {
                            Action<Form> current = next ?? delegate (Form other) { unexpected = other.GetType().Name; other.Close(); };
                            next = null;
                            current(f);
                            return;
                        }
                    }
                };
                timer.Start();
            }
        }

        public void Dispose()
        {
            if (timer != null) timer.Dispose();
            Assert.True(unexpected == null, "unexpected dialog " + unexpected);
        }

        protected static Control Find(Control form, string name)
        {
            // Searches all nested controls and takes the first match. An unknown name throws
            // IndexOutOfRangeException.
            return form.Controls.Find(name, true)[0];
        }
    }
}
