/*
 * Shows a wait screen while a worker thread downloads a DLL, checks its SHA-256 against
 * configuration and creates an object from it. Main then calls that object's Execute method with
 * "On". The worker and Main share the instance field and ResponseEvent, which the worker signals
 * when it finishes, whether it succeeded or failed. ShowWaitScreen and HideWaitScreen instead run
 * a modal wait screen on its own thread and close it from any thread.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace NewInsManager_On
{
    internal static class Program
    {
        /// <summary>
        /// Stays null if the download, the hash check or the load fails, or if the type is not
        /// found, and Main treats null as failure.
        /// </summary>
        private static object instance = null;

        private static ScreenWait _waitScreen = null;
        private static Thread _waitScreenThread = null;
        private static ManualResetEvent ResponseEvent { get; set; }

        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            ResponseEvent = new ManualResetEvent(false);

            ResponseEvent.Reset();

            _waitScreen = new ScreenWait();
            _waitScreen.Show();

            Thread thread = new Thread(LoadDll);
            thread.Start();

            Stopwatch waited = Stopwatch.StartNew();
            // Waits in 50 ms steps and pumps messages so the wait screen keeps painting. After
            // 60000 ms the loop ends even without a signal.
            while (!ResponseEvent.WaitOne(50, false) && waited.ElapsedMilliseconds < 60000)
            {
                Application.DoEvents();
            }
            _waitScreen.Close();


            if (instance == null)
            {
                MessageBox.Show("DLL 로드에 실패하였습니다.\nOffline 버전을 이용해주세요.");
                return;
            }

            MethodInfo method = instance.GetType().GetMethod("Execute");
            // If the loaded type has no public Execute method, the null-conditional call skips the
            // invocation without any error.
            method?.Invoke(instance, new object[] { "On" });
        }

        private static void LoadDll()
        {
            try
            {
                string url = ConfigurationManager.AppSettings["DllUrl"];
                byte[] dllByteData;

                using (WebClient client = new WebClient())
                {
                    dllByteData = client.DownloadData(url);
                }

                using (SHA256 sha256 = SHA256.Create())
                {
                    // The hash becomes uppercase hex with the dashes removed, so it matches a
                    // DllSha256 setting in either case.
                    string hash = BitConverter.ToString(sha256.ComputeHash(dllByteData)).Replace("-", "");
                    if (!hash.Equals(ConfigurationManager.AppSettings["DllSha256"], StringComparison.OrdinalIgnoreCase))
                    {
                        // Throwing here means Assembly.Load never sees bytes that fail the check.
                        throw new CryptographicException("NewInsManager.dll의 SHA-256이 DllSha256 설정과 다릅니다.");
                    }
                }

                instance = Assembly.Load(dllByteData).CreateInstance("NewInsManager.InsManagerProvider");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            finally
            {
                // Setting the event in finally ends Main's wait on both success and failure.
                ResponseEvent.Set();
            }
        }

        public delegate void CloseWaitScreen();

        public static void ShowWaitScreen()
        {
            try
            {
                _waitScreenThread = new Thread(ShowWaitScreenThreadProc);
                // The thread is marked background so an open wait screen cannot keep the process
                // alive. It is STA so the form can run its own modal loop.
                _waitScreenThread.IsBackground = true;
                _waitScreenThread.SetApartmentState(ApartmentState.STA);
                _waitScreenThread.Start();
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        public static void ShowWaitScreenThreadProc()
        {
            try
            {
                Application.OleRequired();
                _waitScreen = new ScreenWait();
                _waitScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        public static void HideWaitScreen()
        {
            try
            {
                Thread.Sleep(50);
                ScreenWait closingWaitScreen = _waitScreen;
                // The field is cleared before closing, so a second call finds null and does
                // nothing.
                _waitScreen = null;

                if (closingWaitScreen != null)
                {
                    if (closingWaitScreen.InvokeRequired)
                    {
                        // Exit is marshalled to the thread that owns the form.
                        closingWaitScreen.Invoke(new CloseWaitScreen(closingWaitScreen.Exit));
                    }
                    else
                    {
                        closingWaitScreen.Exit();
                    }
                }

                if (_waitScreenThread != null && _waitScreenThread.IsAlive)
                {
                    _waitScreenThread.Interrupt();
                    _waitScreenThread.Join(10);
                    // The thread reference is dropped even if the 10 ms Join times out.
                    _waitScreenThread = null;
                }
            }catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
    }
}
