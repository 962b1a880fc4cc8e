/*
 * Runs the built program as a user starts it and sends it Ctrl+C at the end. Two rows are queued
 * before the start, and a third once the first message line shows in the log, so that it falls
 * into a second batch. After Ctrl+C, the test checks the exit code, the whole log in order, the
 * three texts sent, the Status of the new rows, and that no chromedriver or browser with the
 * session profile remains.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace ZaldaVia.Tests
{
    [Collection("run folder")]
    public class RunningProgramTests
    {
        [Fact]
        public void ItSendsTheQueueEveryTwoMinutesAndStopsCleanlyOnCtrlC()
        {
            RunFolder.WhatsAppWeb();
            // The largest Id before queuing; only rows above it are counted at the end.
            long last = Convert.ToInt64(RunFolder.Execute("SELECT COALESCE(MAX(Id), 0) FROM APOS_WhatsAppQueue").Rows[0][0]);
            int before = RunFolder.Messages().Count;
            RunFolder.Queue(("SendType", "Bill"), ("MobileNo", "9876543210"), ("CustName", "Asha"), ("RefNo", "B-201"), ("Amount", "1500"), ("Firm", "Zalda Via Salon"));
            RunFolder.Queue(("SendType", "Bulk"), ("MobileNo", "9876543211"), ("CustName", "Ravi"), ("SMSText", "Hello {CustomerName}"), ("FileType", "Text"));

            using (var run = new ProgramRun())
            {
                // Up to 240 seconds for the first batch to send a message.
                Assert.True(run.WaitForLog(" - Message ", 240), run.Log);
                RunFolder.Queue(("SendType", "Bulk"), ("MobileNo", "9876543212"), ("CustName", "Mira"), ("SMSText", "Later, {CustomerName}"), ("FileType", "Text"));
                // times = 2 means "Batch completed" must appear at least twice, once for the first
                // batch and once for the one holding Mira's row.
                Assert.True(run.WaitForLog("Batch completed", 240, 2), run.Log);

                run.CtrlC();
                Assert.Equal(0, run.WaitForExit(60));
                // Anchored by $ at the end, so nothing may follow the cleanup line; lines end in
                // \r\n.
                Assert.Matches(@"Internet not available. Waiting...\r\n.* - SUCCESS\r\n.* - WhatsApp Console initialized successfully.\r\n"
                    + @".* - Message \d+ \(Bill\): Success\r\n.* - Message \d+ \(Bulk\): Success\r\n.* - Batch completed in [\d.]+ sec.\r\n"
                    + @".* - Message \d+ \(Bulk\): Success\r\n.* - Batch completed in [\d.]+ sec.\r\n"
                    + @".* - System shutdown detected. Cleaning up...\r\n.* - Cleanup done. Exiting.\r\n$", run.Log);
            }

            Assert.Equal(new[] { "Dear Asha, your bill B-201 comes to Rs. 1500. Thank you, Zalda Via Salon", "Hello Ravi", "Later, Mira" },
                RunFolder.Messages().Skip(before).Select(m => (string)m["text"]));
            Assert.Equal(3, Convert.ToInt32(RunFolder.Execute("SELECT COUNT(*) FROM APOS_WhatsAppQueue WHERE Id > @Id AND Status = 'Sent'", ("@Id", last)).Rows[0][0]));
            // pgrep prints nothing when no process matches.
            var browsers = Process.Start(new ProcessStartInfo("pgrep", "-f \"chromedriver|user-data-dir=WhatsAppSession\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Equal("", browsers.StandardOutput.ReadToEnd());
        }
    }
}
