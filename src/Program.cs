/*
 * Reads a feature flag from SQL Server and exits if WhatsApp automation is off. Otherwise it hides
 * its console window, initializes the automation, and then keeps sending queued messages from a
 * database table in timed batches, writing each outcome back to its row. One static connection
 * opened in Main serves the feature check, every batch query and update, and is closed in
 * Shutdown. The timer fires once per start and Timer_Elapsed restarts it when a batch ends, so
 * each batch begins two minutes after the previous one finished. Main blocks on the cancellation
 * token until Shutdown cancels it.
 */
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
        /// <summary>
        /// Opened once in Main and used for every query in the process, including batches that run
        /// on a thread-pool thread through Task.Run; Shutdown closes and disposes it.
        /// </summary>
        static SqlConnection conn;
        static System.Timers.Timer timer;
        /// <summary>
        /// Main waits on this token's wait handle, and only Shutdown cancels it, so cancellation is
        /// what ends the blocking wait.
        /// </summary>
        static CancellationTokenSource cts;

        /// <summary>
        /// Passed to ShowWindow to hide the console window while the process keeps running in the
        /// background.
        /// </summary>
        const int SW_HIDE = 0;
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
       
        private static DataLAccess dlac = new DataLAccess();

        static void Main(string[] args)
        {
            Console.Title = "WhatsApp Automation Console";
            // CreateConnection has to run before SqlCon is read on the next line, because the
            // connection string is copied from it.
            dlac.CreateConnection();
            conn = new SqlConnection(dlac.SqlCon.ConnectionString);

            // The feature check below needs an open connection, so it is opened before anything
            // else uses it.
            conn.Open();

            // 🔴 CHECK ACTIVE CONDITION
            if (!IsWhatsAppAutomationActive(conn))
            {
                // Log and exit
                Log("WhatsApp Automation is NOT active. Exiting application.");
                // Neither the CancelKeyPress nor the ProcessExit handler is registered yet, so
                // this exit path does not go through Shutdown and closes the connection itself.
                conn.Close();

                // close console cleanly
                Environment.Exit(0);
            }


            var handle = GetConsoleWindow();
            ShowWindow(handle, SW_HIDE);

            Log("Starting WhatsApp Console App...");
           

            cts = new CancellationTokenSource();

            // Catch Ctrl+C, Ctrl+Break, or process exit
            Console.CancelKeyPress += (s, e) =>
            {
                // Setting Cancel stops Ctrl+C from killing the process at once, so Shutdown can
                // clean up and then call Environment.Exit itself.
                e.Cancel = true; // prevent immediate abort
                Shutdown();
            };

            // Also raised by the Environment.Exit inside Shutdown; by then the token is cancelled,
            // so the second Shutdown call returns at its guard.
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                Shutdown();
            };

            // Run async initialization
            Task.Run(() => InitializeAsync(cts.Token));

            // Block main thread until shutdown
            cts.Token.WaitHandle.WaitOne();

        }


        /// <summary>
        /// Returns true only when a row exists for the module and its Active value converts to
        /// true; with no row the feature counts as inactive, and with several rows only the first
        /// is read.
        /// </summary>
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

                return Convert.ToBoolean(dt.Rows[0]["Active"]);
            }
        }


        /// <summary>
        /// The connectivity check waits ten seconds once and then continues whether or not the
        /// connection came back. If initialization throws, the timer is never created, so no batch
        /// runs; Shutdown's null-conditional calls allow for that.
        /// </summary>
        static async Task InitializeAsync(CancellationToken token)
        {
            try
            {
                // Check internet connectivity
                if (!WHATSAPPAUTOMATION.CheckInternetConnection())
                {
                    Log("⚠ Internet not available. Waiting...");
                    await Task.Delay(10000, token); // wait 10 sec
                }

                // Initialize WhatsApp in a safe background thread
                string initResult = await Task.Run(() => WHATSAPPAUTOMATION.initializewhatsapp(), token);
                Log(initResult);

                // Start timer after WhatsApp is open
                timer = new System.Timers.Timer(120000); // 2 minutes
                timer.Elapsed += Timer_Elapsed;
                // With AutoReset false the timer fires only once per Start. For example, a batch
                // that takes 30 s is followed by the next batch about 150 s after the first one
                // began, not 120 s.
                timer.AutoReset = false;
                timer.Start();

                Log("WhatsApp Console initialized successfully.");
            }
            catch (Exception ex)
            {
                Log("Initialization error: " + ex);
            }
        }

        /// <summary>
        /// Skips an Elapsed call that arrives while a batch is still running; it is a plain field,
        /// not a lock.
        /// </summary>
        static bool isWorking = false;

        /// <summary>
        /// This handler is async void, so any exception escaping it could not be observed by a
        /// caller; the catch below logs every error instead.
        /// </summary>
        private static async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isWorking) return;
            isWorking = true;

            try
            {
                timer.Stop();
                WHATSAPPAUTOMATION.initializewhatsappspeed();
                DateTime batchStart = DateTime.Now;

                // The batch runs on a pool thread, and the handler resumes afterwards to log the
                // elapsed time and re-arm the timer.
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
                // The timer is restarted in finally, so a failed batch still schedules the next
                // one.
                timer.Start();
            }
        }

        /// <summary>
        /// Sends every queued row whose Status is 'Pending', in Id order, through the Send method
        /// of its SendType, and writes the answer back to the row: 'Sent' for "Success", else
        /// 'Failed'. Rows queued meanwhile wait for the next batch.
        /// </summary>
        internal static void ProcessPendingMessages()
        {
            DataTable dt = new DataTable();
            using (SqlDataAdapter da = new SqlDataAdapter(
                "SELECT * FROM APOS_WhatsAppQueue WHERE Status = @Status ORDER BY Id", conn))
            {
                da.SelectCommand.Parameters.AddWithValue("@Status", "Pending");
                da.Fill(dt);
            }

            // Each row is updated straight after its own send. If the loop stops part way through,
            // rows it has not reached stay Pending and are picked up by the next batch.
            foreach (DataRow row in dt.Rows)
            {
                string result = SendQueuedMessage(row);

                using (SqlCommand cmd = new SqlCommand(
                    "UPDATE APOS_WhatsAppQueue SET Status = @Status, Result = @Result, SentOn = GETDATE() WHERE Id = @Id", conn))
                {
                    // Only the exact string "Success" counts as Sent. For example, "Unknown
                    // SendType: Fax" marks the row Failed and stores that text in Result.
                    cmd.Parameters.AddWithValue("@Status", result == "Success" ? "Sent" : "Failed");
                    cmd.Parameters.AddWithValue("@Result", result);
                    cmd.Parameters.AddWithValue("@Id", row["Id"]);
                    cmd.ExecuteNonQuery();
                }

                Log($"Message {row["Id"]} ({row["SendType"]}): {result}");
            }
        }

        /// <summary>
        /// Calls the Send method of the row's SendType with the row's columns; a NULL column is
        /// passed as "".
        /// </summary>
        static string SendQueuedMessage(DataRow row)
        {
            // Each column named here must exist in the queue table's SELECT * result, or the
            // DataRow indexer throws and the rest of the batch stops.
            string Col(string name) => row[name] == DBNull.Value ? "" : row[name].ToString();

            // ImagePath and PdfPath are read only by the cases that pass them.
            string mobNo = Col("MobileNo"), custName = Col("CustName"), refNo = Col("RefNo");
            string oldAmount = Col("OldAmount"), amount = Col("Amount"), detail = Col("Detail");
            string smsText = Col("SMSText"), fileType = Col("FileType"), msgType = Col("MessageType"), firm = Col("Firm");

            // Matching is exact and case-sensitive. A NULL SendType becomes "", falls to default
            // and is stored as "Unknown SendType: ".
            switch (Col("SendType"))
            {
                case "Bulk": return WHATSAPPAUTOMATION.SendBulkSms(mobNo, custName, smsText, Col("ImagePath"), Col("PdfPath"), fileType, msgType, firm);
                case "ServiceReminder": return WHATSAPPAUTOMATION.SendBulkServiceReminderSms(mobNo, custName, detail, smsText, fileType, msgType, firm);
                case "MembershipReminder": return WHATSAPPAUTOMATION.SendBulkMembershipReminderSms(mobNo, custName, detail, smsText, fileType, msgType, firm);
                case "SuppCustBal": return WHATSAPPAUTOMATION.SendSuppCustBalSms(refNo, custName, mobNo, amount, smsText, msgType, firm, detail);
                case "Bill": return WHATSAPPAUTOMATION.SendBillSms(mobNo, custName, refNo, amount, smsText, fileType, msgType, firm);
                case "BillAdmin": return WHATSAPPAUTOMATION.SendBillAmtAdminSms(mobNo, custName, refNo, amount, smsText, fileType, msgType, firm);
                case "ProBill": return WHATSAPPAUTOMATION.SendProBillSms(mobNo, Col("PdfPath"), fileType, msgType, firm);
                case "BillModifyAdmin": return WHATSAPPAUTOMATION.SendBMAmtAdminSms(mobNo, custName, refNo, oldAmount, amount, smsText, fileType, msgType, firm);
                case "BillCancelAdmin": return WHATSAPPAUTOMATION.SendBCAmtAdminSms(mobNo, custName, refNo, oldAmount, amount, smsText, fileType, msgType, firm);
                case "Job": return WHATSAPPAUTOMATION.SendJobSms(mobNo, custName, refNo, amount, smsText, fileType, msgType, firm);
                case "JobAdmin": return WHATSAPPAUTOMATION.SendJobAmtAdminSms(mobNo, custName, refNo, amount, smsText, fileType, msgType, firm);
                case "JobModifyAdmin": return WHATSAPPAUTOMATION.SendJobMAmtAdminSms(mobNo, custName, refNo, oldAmount, amount, smsText, fileType, msgType, firm);
                case "JobCancelAdmin": return WHATSAPPAUTOMATION.SendJobCAmtAdminSms(mobNo, custName, refNo, oldAmount, amount, smsText, fileType, msgType, firm);
                case "JobRefPoint": return WHATSAPPAUTOMATION.SendJobRefPntSms(mobNo, smsText, fileType, msgType, firm);
                case "JobPoint": return WHATSAPPAUTOMATION.SendJobPntSms(mobNo, smsText, fileType, msgType, firm);
                case "JobPackage": return WHATSAPPAUTOMATION.SendJobPckgSms(mobNo, smsText, fileType, msgType, firm);
                case "Appoint": return WHATSAPPAUTOMATION.SendAppointSms(mobNo, custName, refNo, amount, smsText, fileType, msgType, firm);
                case "AppointAdmin": return WHATSAPPAUTOMATION.SendAppointAmtAdminSms(mobNo, custName, refNo, amount, smsText, fileType, msgType, firm);
                case "AppointModifyAdmin": return WHATSAPPAUTOMATION.SendAppointMAmtAdminSms(mobNo, custName, refNo, oldAmount, amount, smsText, fileType, msgType, firm);
                case "AppointCancelAdmin": return WHATSAPPAUTOMATION.SendAppointCAmtAdminSms(mobNo, custName, refNo, oldAmount, amount, smsText, fileType, msgType, firm);
                case "AppointPackage": return WHATSAPPAUTOMATION.SendAppointPckgSms(mobNo, smsText, fileType, msgType, firm);
                case "AppointRefPoint": return WHATSAPPAUTOMATION.SendAppointRefPntSms(mobNo, smsText, fileType, msgType, firm);
                case "AppointPoint": return WHATSAPPAUTOMATION.SendAppointPntSms(mobNo, smsText, fileType, msgType, firm);
                default: return "Unknown SendType: " + Col("SendType");
            }
        }

        /// <summary>
        /// Cancels cts only once cleanup is done, since that releases Main's wait and ends the
        /// process; a later call, such as the one from the ProcessExit that the exit raises,
        /// returns at the guard before repeating cleanup or exiting.
        /// </summary>
        static void Shutdown()
        {
            // The token doubles as a "shutdown already ran" flag because cts.Cancel is the last
            // step before exiting.
            if (cts.IsCancellationRequested) return; // prevent double cleanup

            Log("System shutdown detected. Cleaning up...");

            // A single catch covers all steps, so if one throws, the steps after it are skipped,
            // but logging and exiting still go ahead.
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
            // Cancelling releases Main's WaitOne, and Environment.Exit then ends the process even
            // if other threads are still busy.
            cts.Cancel();
            Environment.Exit(0);
        }
        /// <summary>
        /// Appends one line per call, with a 24-hour local timestamp, to a fixed file path. Any I/O
        /// error, such as a missing directory, is swallowed, so logging never interrupts the caller
        /// but the line is lost.
        /// </summary>
        static void Log(string text)
        {
            try
            {
                System.IO.File.AppendAllText("C:\\SLNREPORTS\\WAPPLOG.txt",
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {text}\r\n");
            }
            catch { }
        }
    }
}
