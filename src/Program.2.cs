using System;
using System.Data.SqlClient;
using System.Timers;

namespace ZaldaVia
{
    partial class Program
    {
        static DataLAccess dlac = new DataLAccess();
        static bool isWorking = false;

        /// <summary>
        /// Runs at most once: the first call cancels cts, so any later call returns at the guard
        /// before repeating cleanup or exiting.
        /// </summary>
        static void Shutdown()
        {
            if (cts.IsCancellationRequested) return; // prevent double cleanup

            Log("System shutdown detected. Cleaning up...");
            cts.Cancel();

            // One catch covers every step, so a throw in an early step skips the later ones, and
            // the exit still runs.
            try
            {
                timer?.Stop();
                timer?.Dispose();
                WHATSAPPAUTOMATION.disposewhatsapp();
                conn?.Close();
                conn?.Dispose();
            }
            catch { }

            Log("Cleanup done. Exiting.");
            Environment.Exit(0);
        }
        static void Log(string text)
        {
            try
            {
                // A failed write is swallowed, so logging never stops shutdown.
                System.IO.File.AppendAllText("C:\\SLNREPORTS\\WAPPLOG.txt",
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {text}\r\n");
            }
            catch { }
        }
    }
}
