using SeleniumExtras.WaitHelpers;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace ZaldaVia
{
    partial class Program
    {
        static SqlConnection conn;
        static System.Timers.Timer timer;
        static CancellationTokenSource cts;

        const int SW_HIDE = 0;
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
       
        private static DataLAccess dlac;

        static void Main(string[] args)
        {
            Console.Title = "WhatsApp Automation Console";
            dlac.CreateConnection();
            conn = new SqlConnection(dlac.SqlCon.ConnectionString);

            conn.Open();

            // 🔴 CHECK ACTIVE CONDITION
            if (!IsWhatsAppAutomationActive(conn))
            {
                // Log and exit
                Log("WhatsApp Automation is NOT active. Exiting application.");
                conn.Close();

                // close console cleanly
                Environment.Exit(0);
            }


            // Hide only after the active check, so a run that exits early never hides the console.
            var handle = GetConsoleWindow();
            ShowWindow(handle, SW_HIDE); // <-- hide immediately at startup

            Log("Starting WhatsApp Console App...");
           

            cts = new CancellationTokenSource();

            // Catch Ctrl+C, Ctrl+Break, or process exit
            Console.CancelKeyPress += (s, e) =>
            {
                // Cancelling the default abort lets Shutdown run, which should release the
                // blocking wait at the end of Main.
                e.Cancel = true; // prevent immediate abort
                Shutdown();
            };

            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                Shutdown();
            };

            // Run async initialization
            Task.Run(() => InitializeAsync(cts.Token));

            // Block main thread until shutdown
            cts.Token.WaitHandle.WaitOne();

        }


        static bool IsWhatsAppAutomationActive(SqlConnection con)
        {
            using (SqlDataAdapter da = new SqlDataAdapter(@"
        SELECT Active 
        FROM APOS_ActiveFeature 
        WHERE Module_Name = 'WhatsApp Automation'", con))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);

                if (dt.Rows.Count == 0)
                    return false;

                // Only the first matching row counts; no row means the feature is off.
                return Convert.ToBoolean(dt.Rows[0]["Active"]);
            }
        }


        static async Task InitializeAsync(CancellationToken token)
        {
            try
            {
                // Check internet connectivity
                if (!WHATSAPPAUTOMATION.CheckInternetConnection())
                {
                    Log("⚠ Internet not available. Waiting...");
                    // Waits only once for 10 seconds and then continues, even if the connection is
                    // still down.
                    await Task.Delay(10000, token); // wait 10 sec
                }

                // Initialize WhatsApp in a safe background thread
                string initResult = await Task.Run(() => WHATSAPPAUTOMATION.initializewhatsapp(), token);
                Log(initResult);

                // Start timer after WhatsApp is open
                timer = new System.Timers.Timer(120000); // 2 minutes
                timer.Elapsed += Timer_Elapsed;
                // One-shot timer: Timer_Elapsed restarts it itself, so batches never run in
                // parallel.
                timer.AutoReset = false;
                timer.Start();

                Log("WhatsApp Console initialized successfully.");
            }
            catch (Exception ex)
            {
                // A failed initialization never starts the timer, so no messages are sent until
                // the job restarts.
                Log("Initialization error: " + ex);
            }
        }

        static bool isWorking = false;

        private static async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A guard that drops a tick already in progress; with AutoReset false and the timer
            // only restarted in finally, ticks should not overlap anyway.
            if (isWorking) return;
            isWorking = true;

            try
            {
                // Stop before the batch so the two-minute interval counts from when this batch
                // ends, not from when it began.
                timer.Stop();
                WHATSAPPAUTOMATION.initializewhatsappspeed();
                DateTime batchStart = DateTime.Now;

                await Task.Run(() => ProcessPendingMessages());

                TimeSpan batchTime = DateTime.Now - batchStart;
                Log($"Batch completed in {batchTime.TotalSeconds:N1} sec.");
            }
            catch (Exception ex)
            {
                Log("Timer error: " + ex);
            }
            finally
            {
                isWorking = false;
                // Restart even after an error, otherwise one failed batch would stop all later
                // sends.
                timer.Start();
            }
        }
    }
}
