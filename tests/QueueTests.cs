/*
 * Checks how queued rows of APOS_WhatsAppQueue are handled, one row per message, against one
 * signed-in browser that the Browser fixture opens once for the class. Each test collects rows
 * with Queue and then calls Process once. Process inserts the rows, runs
 * Program.ProcessPendingMessages over a fresh open connection, and answers two lists. The first
 * holds the Status and Result of the rows with a larger Id than before. The second holds the
 * messages WhatsApp Web kept after the count taken beforehand. Tests compare both lists in
 * insertion order, with the sent phone prefixed by "91".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ZaldaVia.Tests
{
    /// <summary>One signed-in browser for all the queue tests.</summary>
    public sealed class Browser : IDisposable
    {
        public Browser()
        {
            // The order matters: WhatsAppWeb starts the database and the web server and makes the
            // chromedriver folder, and WriteIni restores the default ini, both before
            // initializewhatsapp signs in.
            RunFolder.WhatsAppWeb();
            RunFolder.WriteIni();
            Assert.Equal("SUCCESS", WHATSAPPAUTOMATION.initializewhatsapp());
        }

        /// <summary>
        /// xUnit calls this once, after the last test of the class.
        /// </summary>
        public void Dispose() => WHATSAPPAUTOMATION.disposewhatsapp();
    }

    /// <summary>
    /// Classes in the "run folder" collection run one after another, because they share the run
    /// folder, the ini, the database and the browser profile.
    /// </summary>
    [Collection("run folder")]
    public class QueueTests : IClassFixture<Browser>
    {
        const string Firm = "Zalda Via Salon", Customer = "9876543210", Admin = "9800000001";
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty list.
        /// </summary>
        readonly List<(string, object)[]> queued = new List<(string, object)[]>();

        /// <summary>
        /// Arguments left out stay null and reach the database as DBNull through RunFolder.Execute;
        /// firm defaults to Firm.
        /// </summary>
        void Queue(string sendType, string mobile, string name = null, string refNo = null, string oldAmount = null,
            string amount = null, string detail = null, string text = null, string image = null, string pdf = null,
            string fileType = null, string firm = Firm)
        {
            queued.Add(new (string, object)[] { ("SendType", sendType), ("MobileNo", mobile), ("CustName", name),
                ("RefNo", refNo), ("OldAmount", oldAmount), ("Amount", amount), ("Detail", detail), ("SMSText", text),
                ("ImagePath", image), ("PdfPath", pdf), ("FileType", fileType), ("Firm", firm) });
        }

        /// <summary>
        /// Inserts the queued rows, runs ProcessPendingMessages on an open connection as Main does,
        /// and answers the rows' Status and Result and the messages that WhatsApp Web kept.
        /// </summary>
        (List<(string status, string result)> rows, List<Dictionary<string, object>> sent) Process()
        {
            // COALESCE gives 0 on an empty table. If the largest Id is 40, only rows 41 and up are
            // read back as this call's rows.
            long last = Convert.ToInt64(RunFolder.Execute("SELECT COALESCE(MAX(Id), 0) FROM APOS_WhatsAppQueue").Rows[0][0]);
            // Earlier messages stay in the file, so Skip(before) leaves only the ones sent by this
            // call.
            int before = RunFolder.Messages().Count;
            foreach (var row in queued)
                RunFolder.Queue(row);

            using (var con = RunFolder.Connect())
            {
                // Sets the private static field conn to the open connection through reflection
                // before the call; the using block closes the connection afterwards.
                typeof(Program).GetField("conn", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, con);
                Program.ProcessPendingMessages();
            }

            // ORDER BY Id puts the results in the same order as the list in queued.
            var rows = RunFolder.Execute("SELECT Status, Result FROM APOS_WhatsAppQueue WHERE Id > @Id ORDER BY Id", ("@Id", last));
            return (rows.Rows.Cast<System.Data.DataRow>().Select(r => ((string)r["Status"], (string)r["Result"])).ToList(),
                RunFolder.Messages().Skip(before).ToList());
        }

        static string MakeFile(string name, int size)
        {
            string path = Path.Combine(RunFolder.Path, name);
            // Byte i is i mod 256: at i = 300 the byte is 44. The file length equals size, which
            // the video test checks.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        static void AssertSent(Dictionary<string, object> sent, string phone, string kind, string text, string file = null)
        {
            // One tuple comparison reports all four fields at once when any of them differs; file
            // is the bare name, and null for plain text.
            Assert.Equal(("91" + phone, kind, text, file), ((string)sent["phone"], (string)sent["kind"], (string)sent["text"], (string)sent["file"]));
        }

        [Fact]
        public void BulkMessagesGoOutInEveryFileType()
        {
            string pdf = MakeFile("offer.pdf", 1200), image = MakeFile("offer.png", 800), video = MakeFile("offer.mp4", 3000), gif = MakeFile("offer.gif", 500);
            const string text = "Hi {CustomerName}, {Firm} has an offer";
            Queue("Bulk", Customer, "Asha", text: text, fileType: "Text");
            Queue("Bulk", Customer, "Asha", pdf: pdf, fileType: "Pdf");
            Queue("Bulk", Customer, "Asha", image: image, fileType: "Image");
            // Video and Gif rows carry their file in PdfPath, while Image rows use ImagePath.
            Queue("Bulk", Customer, "Asha", pdf: video, fileType: "Video");
            Queue("Bulk", Customer, "Asha", text: text, image: image, fileType: "Image+Text");
            Queue("Bulk", Customer, "Asha", text: text, pdf: pdf, fileType: "Pdf+Text");
            Queue("Bulk", Customer, "Asha", text: text, pdf: gif, fileType: "Gif");
            // An empty MobileNo is expected to fail, so only seven of the eight rows send
            // anything.
            Queue("Bulk", "", "Asha", text: text, fileType: "Text");

            var (rows, sent) = Process();

            // Seven ("Sent", "Success") pairs, followed by the failed row and its Result text.
            Assert.Equal(Enumerable.Repeat(("Sent", "Success"), 7).Append(("Failed", "MOBILE NO. NOT FOUND OR SOMETHING ELSE")), rows);
            Assert.Equal(7, sent.Count);
            // {CustomerName} is filled from CustName and {Firm} from Firm.
            const string filled = "Hi Asha, Zalda Via Salon has an offer";
            AssertSent(sent[0], Customer, "text", filled);
            // A file without text goes with an empty caption.
            AssertSent(sent[1], Customer, "document", "", "offer.pdf");
            AssertSent(sent[2], Customer, "media", "", "offer.png");
            AssertSent(sent[3], Customer, "media", "", "offer.mp4");
            AssertSent(sent[4], Customer, "media", filled, "offer.png");
            AssertSent(sent[5], Customer, "document", filled, "offer.pdf");
            AssertSent(sent[6], Customer, "media", filled, "offer.gif");
            // The video's size is 3000, the full length written by MakeFile.
            Assert.Equal(3000, Convert.ToInt32(sent[3]["size"]));
        }

        [Fact]
        public void RemindersFillTheirPlaceholders()
        {
            // Detail fills the type's own placeholder: {ServiceNameNext} here and
            // {MembershipExpiryDate} in the next row.
            Queue("ServiceReminder", Customer, "Asha", detail: "Hair Spa", text: "Dear {CustomerName}, your {ServiceNameNext} is due. {Firm}", fileType: "Text");
            Queue("MembershipReminder", Customer, "Asha", detail: "31-01-2027", text: "Dear {CustomerName}, your membership ends on {MembershipExpiryDate}. {Firm}", fileType: "Text");

            var (rows, sent) = Process();

            Assert.All(rows, r => Assert.Equal(("Sent", "Success"), r));
            AssertSent(sent[0], Customer, "text", "Dear Asha, your Hair Spa is due. Zalda Via Salon");
            AssertSent(sent[1], Customer, "text", "Dear Asha, your membership ends on 31-01-2027. Zalda Via Salon");
        }

        [Fact]
        public void SupplierAndCustomerBalancesAreSent()
        {
            // Both {SuppName} and {CustName} come from CustName; RefNo and Detail do not appear in
            // the expected text.
            Queue("SuppCustBal", Customer, "Ravi Traders", refNo: "S001", amount: "2500", detail: "2026-27",
                text: "Dear {SuppName} ({CustName}), your balance is Rs. {Amount}. {Firm}");

            var (rows, sent) = Process();

            Assert.Equal(("Sent", "Success"), Assert.Single(rows));
            AssertSent(Assert.Single(sent), Customer, "text", "Dear Ravi Traders (Ravi Traders), your balance is Rs. 2500. Zalda Via Salon");
        }

        [Fact]
        public void NoticesFillTheTemplatesOfTheirType()
        {
            var expected = new List<(string phone, string text)>();
            foreach (var (kind, noun, no) in new[] { ("Bill", "bill", "B-101"), ("Job", "job", "J-7"), ("Appoint", "appointment", "A-3") })
            {
                // Positionally, no is RefNo. In the Modify and Cancel rows, "1500" is OldAmount
                // and "1800" is Amount.
                Queue(kind, Customer, "Asha", no, amount: "1500");
                expected.Add((Customer, $"Dear Asha, your {noun} {no} comes to Rs. 1500. Thank you, {Firm}"));
                Queue(kind + "Admin", Admin, "", no, amount: "1500");
                // An Admin row with an empty CustName is expected to read "Customer".
                expected.Add((Admin, $"{kind} {no} for Customer: Rs. 1500. {Firm}"));
                Queue(kind + "ModifyAdmin", Admin, "Asha", no, "1500", "1800");
                expected.Add((Admin, $"{kind} {no} for Asha modified from Rs. 1500 to Rs. 1800. {Firm}"));
                Queue(kind + "CancelAdmin", Admin, "Asha", no, "1500", "1800");
                // A cancel notice shows Amount (1800), not OldAmount.
                expected.Add((Admin, $"{kind} {no} for Asha cancelled: Rs. 1800. {Firm}"));
            }
            // This firm has no templates, so the row fails and sends nothing; expected stays at
            // twelve.
            Queue("Bill", Customer, "Asha", "B-102", amount: "900", firm: "A Firm Without Templates");

            var (rows, sent) = Process();

            // Three kinds times four rows gives 12 successes, then the templateless row with
            // Result "Failed".
            Assert.Equal(Enumerable.Repeat(("Sent", "Success"), 12).Append(("Failed", "Failed")), rows);
            Assert.Equal(expected.Count, sent.Count);
            for (int i = 0; i < expected.Count; i++)
                AssertSent(sent[i], expected[i].phone, "text", expected[i].text);
        }

        [Fact]
        public void TheProFormaBillGoesAsADocument()
        {
            // No CustName or text: the PDF alone goes as a document.
            Queue("ProBill", Customer, pdf: MakeFile("proforma-B-103.pdf", 2048), fileType: "Pdf");

            var (rows, sent) = Process();

            Assert.Equal(("Sent", "Success"), Assert.Single(rows));
            AssertSent(Assert.Single(sent), Customer, "document", "", "proforma-B-103.pdf");
        }

        [Fact]
        public void ReadyTextsAreSentAsGiven()
        {
            var kinds = new[] { "JobRefPoint", "JobPoint", "JobPackage", "AppointPackage", "AppointRefPoint", "AppointPoint" };
            foreach (string kind in kinds)
                Queue(kind, Customer, text: kind + ": 120 points for {CustomerName}");
            // Clears WHATSAPPAUTOMATION's private static con. The texts are still expected to go
            // out exactly as queued, with {CustomerName} left unfilled.
            typeof(WHATSAPPAUTOMATION).GetField("con", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            var (rows, sent) = Process();

            Assert.All(rows, r => Assert.Equal(("Sent", "Success"), r));
            Assert.Equal(kinds.Select(k => k + ": 120 points for {CustomerName}"), sent.Select(m => (string)m["text"]));
        }

        [Fact]
        public void AnInvalidNumberOrUnknownTypeFails()
        {
            // "12" is too short to be taken as a number.
            Queue("Bill", "12", "Asha", "B-105", amount: "300");
            Queue("Fax", Customer, "Asha", text: "Hello");

            var (rows, sent) = Process();

            Assert.Equal(new[] { ("Failed", "Invalid Number"), ("Failed", "Unknown SendType: Fax") }, rows);
            // Neither failing row sends a message.
            Assert.Empty(sent);
        }
    }
}
