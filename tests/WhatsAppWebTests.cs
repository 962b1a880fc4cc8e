/*
 * Checks how initializewhatsapp handles the WhatsAppSession profile and its session_created.txt
 * marker, and how it picks a chromedriver folder. Each test gets a new instance. The constructor
 * ensures the servers are running and the default ini is in place, and Dispose closes the browser
 * after every test.
 */
using System;
using System.IO;
using Xunit;

namespace ZaldaVia.Tests
{
    [Collection("run folder")]
    public class WhatsAppWebTests : IDisposable
    {
        static string Profile => Path.Combine(RunFolder.Path, "WhatsAppSession");
        static string Marker => Path.Combine(Profile, "session_created.txt");

        public WhatsAppWebTests()
        {
            RunFolder.WhatsAppWeb();
            RunFolder.WriteIni();
        }

        public void Dispose() => WHATSAPPAUTOMATION.disposewhatsapp();

        /// <summary>
        /// The marker holds a time that DateTime.Parse reads. Being under three minutes old shows
        /// it was written during this test.
        /// </summary>
        static void AssertMarkedJustNow() =>
            Assert.True(DateTime.Now - DateTime.Parse(File.ReadAllText(Marker)) < TimeSpan.FromMinutes(3));

        [Fact]
        public void ANewProfileSignsInAndIsMarked()
        {
            if (Directory.Exists(Profile))
                Directory.Delete(Profile, true);

            Assert.Equal("SUCCESS", WHATSAPPAUTOMATION.initializewhatsapp());
            AssertMarkedJustNow();
            // Local Storage under Default shows that the browser really used this profile.
            Assert.True(Directory.Exists(Path.Combine(Profile, "Default", "Local Storage")));
        }

        [Fact]
        public void AProfileOlderThanItsSessionDaysIsWiped()
        {
            Directory.CreateDirectory(Profile);
            string stale = Path.Combine(Profile, "stale.txt");
            File.WriteAllText(stale, "from the old session");
            // Four and a half days back is expected to be past the session length, so the folder
            // is wiped, stale.txt with it, and the marker is rewritten.
            File.WriteAllText(Marker, DateTime.Now.AddDays(-4.5).ToString("yyyy-MM-dd HH:mm:ss"));

            Assert.Equal("SUCCESS", WHATSAPPAUTOMATION.initializewhatsapp());
            Assert.False(File.Exists(stale));
            AssertMarkedJustNow();
        }

        [Fact]
        public void ABadMarkerOrDriverFolderFailsBeforeAnyBrowserStarts()
        {
            Directory.CreateDirectory(Profile);
            File.WriteAllText(Marker, "not a date");
            // The error comes back as the returned text, not as a thrown exception.
            Assert.StartsWith("Error initializing WhatsApp: System.FormatException", WHATSAPPAUTOMATION.initializewhatsapp());

            // With the marker removed, the second call gets past the profile check and on to the
            // driver path.
            File.Delete(Marker);
            string driverLog = Path.Combine(RunFolder.Path, "DriverErrorLog.txt");
            File.Delete(driverLog);
            // This ini change lasts until the next test's constructor rewrites the default ini.
            RunFolder.WriteIni(("WASDRIVERPATH", "no-such-folder"));
            Assert.StartsWith("Error initializing WhatsApp: System.IO.DirectoryNotFoundException", WHATSAPPAUTOMATION.initializewhatsapp());
            Assert.Contains("ChromeDriver base path not found: no-such-folder", File.ReadAllText(driverLog));
        }

        [Fact]
        public void TheNewestDriverFolderIsTaken()
        {
            // A folder with an older version number and no driver in it. Success means the folder
            // that WhatsAppWeb made from chromedriver --version was chosen.
            string older = Path.Combine(RunFolder.Path, "chromedriver", "99.0.4844.51");
            Directory.CreateDirectory(older);
            try
            {
                Assert.Equal("SUCCESS", WHATSAPPAUTOMATION.initializewhatsapp());
            }
            finally
            {
                // Non-recursive delete, which works because the folder was left empty.
                Directory.Delete(older);
            }
        }
    }
}
