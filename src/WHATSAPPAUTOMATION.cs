/*
 * Sends WhatsApp messages to customers and admins by driving WhatsApp Web in Chrome through
 * Selenium. initializewhatsapp reads settings from an ini file and picks delay ranges for the
 * configured speed. It keeps a persistent Chrome profile that it wipes after a set number of days,
 * starts Chrome, and waits for the chat list to appear when a fresh login is expected; this fills
 * the static driver and wait that every Send method depends on, so it must succeed before any
 * send. Each Send method asks SQL Server stored procedures for a URL prefix and, in some cases, a
 * message template, fills placeholders, opens the prefix plus the mobile number, checks the page
 * for an invalid-number notice, then types text or uploads a file and sends it, pausing random
 * intervals between steps. Send methods report their outcome as strings; con, cmd, url, smstext
 * and the browser are static and shared, so calls have to run one at a time.
 */
using System;
using System.IO;
using System.Media;
using System.Net;
using System.Net.NetworkInformation;
using System.Data;
using System.Data.SqlClient;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;
using SeleniumExtras.WaitHelpers;
using System.Threading;
using System.Linq;

namespace ZaldaVia
{
    /// <summary>
    /// Static holder for one Chrome session and its settings. There is no instance state, so the
    /// whole process shares one browser, one WebDriverWait, one current SQL connection and one set
    /// of delay ranges.
    /// </summary>
    class WHATSAPPAUTOMATION
    {
        /// <summary>
        /// Used only to obtain a connection string: each Send method calls CreateConnection and
        /// copies SqlCon.ConnectionString into a new SqlConnection that it stores in con.
        /// </summary>
        static DataLAccess dlac = new DataLAccess();
        /// <summary>
        /// Replaced at the start of each Send method and closed in its finally block. Because it is
        /// static, a second call running at the same time would replace the connection the first
        /// call is still using.
        /// </summary>
        static SqlConnection con;
        /// <summary>
        /// Holds the last stored-procedure command. The methods that fetch a template reassign it
        /// for a second procedure on the same connection and read that command's output parameter
        /// afterwards.
        /// </summary>
        static SqlCommand cmd;
        /// <summary>
        /// Filled message text, shared across calls; each template-based method overwrites it
        /// before typing it, so it never carries a value from one send into the next on a normal
        /// path.
        /// </summary>
        static string smstext = "";
        /// <summary>
        /// Navigation target, built as the prefix returned by CALLSMSAPI followed directly by the
        /// mobile number; overwritten on every send.
        /// </summary>
        static string url = "";
        /// <summary>
        /// Set by initializewhatsapp. Until then it is null, and a Send method called first throws
        /// inside its own try and returns a failure string rather than propagating the exception.
        /// </summary>
        static IWebDriver driver;
        /// <summary>
        /// Created together with the driver, with a 90 or 120 second timeout, and reused by every
        /// later wait.Until lookup in the Send methods. WebDriverWait ignores NotFoundException by
        /// default, so a FindElement that misses is retried until the element appears or the
        /// timeout expires, which then raises WebDriverTimeoutException.
        /// </summary>
        static WebDriverWait wait;
        /// <summary>
        /// Selects the delay profile in the switch: "Fast" and "Slow" match exactly and
        /// case-sensitively, and any other value, including an empty one, takes the default ranges.
        /// </summary>
        static string speedtype = "Average";
        /// <summary>
        /// Value substituted for {Firm} by SendBulkSms; the other template-filling methods use
        /// their firm argument instead.
        /// </summary>
        static string firmname = "";
        /// <summary>
        /// Passed to By.XPath wherever it is used, so despite the class-style default, the value
        /// configured in the ini has to be an XPath expression for the chat compose box.
        /// </summary>
        static string cssselector = "._1UWac._1LbR4";
        /// <summary>
        /// Caption box shown beside an attachment preview; the Image+Text, Pdf+Text and fallback
        /// branches type the message here instead of in the chat compose box.
        /// </summary>
        static string csscaption = "//div[@contenteditable='true' and (@data-tab='10' or contains(@class,'copyable-text'))]";
        /// <summary>
        /// Attach menu button; clicking it is the first step of every attachment flow, and the
        /// document or image entry only becomes clickable after it.
        /// </summary>
        static string cssattach = "//span[@data-icon = 'plus']";
        static string cssinputdocbtn = "//span[@data-icon='attach-document']";
        /// <summary>
        /// File input for documents. Handing it a path through SendKeys sets the file to upload
        /// without any file dialog appearing.
        /// </summary>
        static string cssinputdoc = "//input[@accept='*']";
        static string cssinputimgbtn = "//span[@data-icon='attach-document']";
        /// <summary>
        /// File input for images and video, matched on its accept attribute; used by the Video,
        /// Image and captioned image branches.
        /// </summary>
        static string cssinputimg = @"//input[@accept='image/*,video/mp4,video/3gpp,video/quicktime']";
        static string cssimgpreview = "//div[contains(@class,'image-preview')]";
        /// <summary>
        /// Send button in the attachment preview. Text-only sends press Enter in the compose box
        /// instead of clicking this.
        /// </summary>
        static string csssend = "//span[@data-icon = 'send']";
        /// <summary>
        /// Its visibility is taken as the sign that login has finished and the chat list has
        /// loaded; initializewhatsapp waits for it only when a fresh login is expected.
        /// </summary>
        static string csschat = "//span[@data-icon='chat']";


        /// <summary>
        /// Profile age limit in days. A profile whose session_created.txt stamp is at least this
        /// old is deleted on the next initializewhatsapp, forcing a new login.
        /// </summary>
        static int profileSsn = 4;
        /// <summary>
        /// All delays are in milliseconds, each drawn from its Min..Max pair by GetRandom. These
        /// defaults make every pair equal, so each pause is fixed until a speed profile is loaded.
        /// The small range separates clicks and keystrokes, the plain range follows page loads and
        /// file selection, the long range follows opening a chat URL, and the afterall range
        /// follows the final send of most file flows.
        /// </summary>
        static int waittimesmallMin = 3500;
        static int waittimesmallMax = 3500;
        static int waittimeMin = 1000;
        static int waittimeMax = 1000;
        static int waittimelongMin = 5000;
        static int waittimelongMax = 5000;
        static int waittimeafterallMin = 3000;
        static int waittimeafterallMax = 3000;
        /// <summary>
        /// Chrome user-data directory. It holds the stored login and the session_created.txt stamp,
        /// and it is deleted whole when the session expires.
        /// </summary>
        static string profilePath = @"C:\WhatsAppSession";
        /// <summary>
        /// Root folder holding versioned ChromeDriver subfolders; GetLatestChromeDriverFolder
        /// searches it for the newest one.
        /// </summary>
        static string driverbasepath = @"C:\SLNREPORTS";
        /// <summary>
        /// Single generator for all delays. GetRandom locks on it because System.Random is not safe
        /// for concurrent use.
        /// </summary>
        private static readonly Random _rand = new Random();

        /// <summary>
        /// Loads settings, resets the profile when it is too old, launches Chrome with that profile
        /// and opens WhatsApp Web. It returns "SUCCESS" or an error string and does not throw. When
        /// a new login is expected, it blocks until the chat icon shows, for at most 120 seconds,
        /// or 90 seconds when profile storage already exists.
        /// </summary>
        public static string initializewhatsapp()
        {
            try
            {
                // The ini path is fixed. Every key below is read from its AJB section and
                // overwrites the matching field default, so the defaults above only matter if this
                // method or initializewhatsappspeed never runs.
                IniFile ini = new IniFile(@"C:\SLNREPORTS\AJB.ini");

                driverbasepath = ini.IniReadValue("AJB", "WASDRIVERPATH");
                cssselector = ini.IniReadValue("AJB", "WACSSSELECTOR");
                csscaption = ini.IniReadValue("AJB", "WASCSSCAPTION");
                cssattach = ini.IniReadValue("AJB", "WACSSATTACH");
                cssinputdocbtn = ini.IniReadValue("AJB", "WACSSINPUTDOCBTN");
                cssinputdoc = ini.IniReadValue("AJB", "WACSSINPUTDOC");
                cssinputimgbtn = ini.IniReadValue("AJB", "WACSSINPUTIMGBTN");
                cssinputimg = ini.IniReadValue("AJB", "WACSSINPUTIMG");
                cssimgpreview = ini.IniReadValue("AJB", "WACSSIMGPREVIEW");
                csssend = ini.IniReadValue("AJB", "WACSSSEND");
                csschat = ini.IniReadValue("AJB", "WACSSCHAT");
                profilePath = ini.IniReadValue("AJB", "WASPROFILEPATH");
                // Convert.ToInt32 throws on text that is not a whole number. That lands in the
                // outer catch and aborts startup before Chrome is launched.
                profileSsn = Convert.ToInt32(ini.IniReadValue("AJB", "WASPROFILESSN"));
                firmname = ini.IniReadValue("AJB", "FIRMNAME");
                speedtype = ini.IniReadValue("AJB", "WASPEEDTYPE");

                // The ranges widen with slowness. Example with Slow: after opening a chat, a send
                // waits long 9000–11000 ms plus plain 5000–6500 ms before reading the page,
                // 14000–17500 ms in all; with Fast the same two pauses total 5000–7000 ms.
                switch (speedtype)
                {
                    case "Fast":
                        waittimesmallMin = 1000;
                        waittimesmallMax = 1500;
                        waittimeMin = 2000;
                        waittimeMax = 3000;
                        waittimelongMin = 3000;
                        waittimelongMax = 4000;
                        waittimeafterallMin = 2000;
                        waittimeafterallMax = 3000;
                        break;
                    case "Slow":
                        waittimesmallMin = 1000;
                        waittimesmallMax = 2500;
                        waittimeMin = 5000;
                        waittimeMax = 6500;
                        waittimelongMin = 9000;
                        waittimelongMax = 11000;
                        waittimeafterallMin = 6500;
                        waittimeafterallMax = 8000;
                        break;
                    default:
                        waittimesmallMin = 1000;
                        waittimesmallMax = 2000;
                        waittimeMin = 3000;
                        waittimeMax = 4500;
                        waittimelongMin = 5000;
                        waittimelongMax = 6500;
                        waittimeafterallMin = 3000;
                        waittimeafterallMax = 4000;
                        break;
                }

                // These are process-wide ServicePointManager settings. They apply to .NET's own
                // HTTP stack in this process, such as the WebClient in CheckInternetConnection,
                // not to traffic sent by the Chrome browser process.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Ssl3
                  | SecurityProtocolType.Tls
                  | SecurityProtocolType.Tls11
                  | SecurityProtocolType.Tls12;

                // The stamp file lives inside the profile folder, so wiping the profile also
                // deletes it, and it has to be written again afterwards.
                string sessionFile = Path.Combine(profilePath, "session_created.txt");

                // The folder is created first so that the stamp file can be written on a first
                // run, when nothing exists yet.
                if (!Directory.Exists(profilePath))
                {
                    Directory.CreateDirectory(profilePath);
                }

                // Becomes true when a fresh QR login is expected: on a first run with no stamp, or
                // right after an expired profile is wiped.
                bool shouldResetSession = false;

                if (File.Exists(sessionFile))
                {
                    // The stamp is written as yyyy-MM-dd HH:mm:ss by this method. Text that
                    // DateTime.Parse cannot read throws into the outer catch, so a damaged stamp
                    // file stops startup until it is removed or fixed.
                    DateTime sessionCreated =
                        DateTime.Parse(File.ReadAllText(sessionFile));

                    // Example with profileSsn 4: a stamp 4.5 days old gives TotalDays 4.5, which
                    // is at least 4, so the profile is wiped; a stamp 3.9 days old keeps it.
                    if ((DateTime.Now - sessionCreated).TotalDays >= profileSsn)
                    {
                        try
                        {
                            // The recursive delete removes the stored login together with the old
                            // stamp. If any file in the folder is locked, the delete throws and
                            // the method returns the message below without launching Chrome.
                            Directory.Delete(profilePath, true);
                            Directory.CreateDirectory(profilePath);
                            shouldResetSession = true;

                            // A new stamp is written at once into the recreated folder; it is
                            // written again after the login wait below succeeds.
                            File.WriteAllText(
                                sessionFile,
                                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is returned here, while the outer catch
                            // returns the full exception text including the stack trace.
                            return "Error resetting old session: " + ex.Message;
                        }
                    }
                }
                else
                {
                    // First run: there is no stamp yet, so one is written and a login wait is
                    // requested.
                    File.WriteAllText(
                        sessionFile,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    shouldResetSession = true;
                }

                // Chrome keeps site storage under Default\Local Storage inside the user-data
                // directory. Because the profile directory is forced to "Default" below, the
                // presence of this folder is treated as evidence of an earlier login, and it
                // decides the timeout and whether to wait for login.
                bool hasStoredSessionState = Directory.Exists(
                    Path.Combine(profilePath, "Default", "Local Storage"));

                // This is set in the process environment before the driver service and driver are
                // created. The driver binary itself comes from the folder that
                // GetLatestChromeDriverFolder picks.
                Environment.SetEnvironmentVariable("SE_DISABLE_DRIVER_MANAGEMENT", "1");

                // GetLatestChromeDriverFolder throws if the base path is missing. It logs the
                // exception first, then rethrows, and this method's outer catch turns it into an
                // error string.
                var chromeDriverStartupService =
                    ChromeDriverService.CreateDefaultService(GetLatestChromeDriverFolder());

                chromeDriverStartupService.HideCommandPromptWindow = true;
                chromeDriverStartupService.SuppressInitialDiagnosticInformation = true;

                ChromeOptions options = new ChromeOptions();

                // Persistent profile
                options.AddArgument("--user-data-dir=" + profilePath);
                // This must stay "Default" because the stored-session check above looks under
                // profilePath\Default.
                options.AddArgument("--profile-directory=Default");

                // UI / stability options
                options.AddArgument("--disable-notifications");
                options.AddArgument("--no-sandbox");
                options.AddArgument("--disable-gpu");
                options.AddArgument("--disable-dev-shm-usage");
                // Chrome opens its DevTools endpoint on this fixed port, so only one browser
                // started this way can bind it at a time.
                options.AddArgument("--remote-debugging-port=9222");

                // Extra Chrome features
                options.AddExcludedArgument("enable-automation");
                options.AddAdditionalOption("useAutomationExtension", false);

                // Launch Chrome
                driver = new ChromeDriver(
                    chromeDriverStartupService,
                    options
                );

                // The timeout is chosen once here and used by every later wait.Until call: 90 s
                // when profile storage exists, and 120 s when a QR scan is likely to be needed.
                wait = new WebDriverWait(
                    driver,
                    TimeSpan.FromSeconds(hasStoredSessionState ? 90 : 120)
                );

                driver.Navigate().GoToUrl("https://web.whatsapp.com/");

                // Waiting for the chat icon means waiting for the user to finish logging in. If
                // the wait times out, the exception becomes the returned error string and the
                // launched Chrome stays open.
                if (shouldResetSession || !hasStoredSessionState)
                {
                    wait.Until(ExpectedConditions.ElementIsVisible(
                        By.XPath(csschat)));

                    // The stamp is rewritten after a confirmed login, so the profile's age counts
                    // from when the session became usable rather than from when the folder was
                    // created.
                    File.WriteAllText(
                        sessionFile,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }

                return "SUCCESS";
            }
            catch (Exception ex)
            {
                // ToString includes the exception type and stack trace, not only the message.
                return "Error initializing WhatsApp: " + ex.ToString();
            }
        }


        /// <summary>
        /// Returns the driver folder with the highest version in its name, or the base path itself
        /// when there are no subfolders. On failure it logs and rethrows.
        /// </summary>
        static string GetLatestChromeDriverFolder()
        {
            try
            {
                if (!Directory.Exists(driverbasepath))
                    throw new DirectoryNotFoundException(
                        "ChromeDriver base path not found: " + driverbasepath);

                // Folder names are ordered as versions, so "10.0" is picked over "9.0"; a name
                // that is no version sorts below every version.
                string driverRoot =
                    Directory.GetDirectories(driverbasepath)
                             .OrderByDescending(f => Version.TryParse(Path.GetFileName(f), out Version v) ? v : new Version())
                             .FirstOrDefault()
                    ?? driverbasepath;

                if (!Directory.Exists(driverRoot))
                    throw new Exception(
                        "No valid ChromeDriver folder found under: " + driverbasepath);

                return driverRoot;
            }
            catch (Exception ex)
            {
                File.AppendAllText(
                    "DriverErrorLog.txt",
                    $"[{DateTime.Now}] {ex}\r\n"
                );

                throw;
            }
        }

        /// <summary>
        /// Quit closes the browser and stops chromedriver, and Dispose releases the driver object.
        /// The static field still refers to the quit driver, so initializewhatsapp must run again
        /// before any further send.
        /// </summary>
        public static string disposewhatsapp()
        {
            try
            {
                driver?.Quit();
                driver?.Dispose();

                return "SUCCESS";
            }
            catch (Exception ex)
            {
                return "Error disposing WhatsApp: " + ex.ToString();
            }
        }

        /// <summary>
        /// Reloads the same ini keys and delay ranges as initializewhatsapp without touching the
        /// browser or the profile. It has no try block, so an ini read failure or a bad
        /// WASPROFILESSN value propagates to the caller. The selectors and delays it sets take
        /// effect on the next send, and the paths take effect on the next initializewhatsapp.
        /// </summary>
        public static string initializewhatsappspeed()
        {
            IniFile ini = new IniFile(@"C:\SLNREPORTS\AJB.ini");

            driverbasepath = ini.IniReadValue("AJB", "WASDRIVERPATH");
            cssselector = ini.IniReadValue("AJB", "WACSSSELECTOR");
            csscaption = ini.IniReadValue("AJB", "WASCSSCAPTION");
            cssattach = ini.IniReadValue("AJB", "WACSSATTACH");
            cssinputdocbtn = ini.IniReadValue("AJB", "WACSSINPUTDOCBTN");
            cssinputdoc = ini.IniReadValue("AJB", "WACSSINPUTDOC");
            cssinputimgbtn = ini.IniReadValue("AJB", "WACSSINPUTIMGBTN");
            cssinputimg = ini.IniReadValue("AJB", "WACSSINPUTIMG");
            cssimgpreview = ini.IniReadValue("AJB", "WACSSIMGPREVIEW");
            csssend = ini.IniReadValue("AJB", "WACSSSEND");
            csschat = ini.IniReadValue("AJB", "WACSSCHAT");
            profilePath = ini.IniReadValue("AJB", "WASPROFILEPATH");
            profileSsn = Convert.ToInt32(ini.IniReadValue("AJB", "WASPROFILESSN"));
            firmname = ini.IniReadValue("AJB", "FIRMNAME");
            speedtype = ini.IniReadValue("AJB", "WASPEEDTYPE");

            // This table duplicates the one in initializewhatsapp; when a range changes, both
            // switches have to be edited together or the two entry points will disagree.
            switch (speedtype)
            {
                case "Fast":
                    waittimesmallMin = 1000;
                    waittimesmallMax = 1500;
                    waittimeMin = 2000;
                    waittimeMax = 3000;
                    waittimelongMin = 3000;
                    waittimelongMax = 4000;
                    waittimeafterallMin = 2000;
                    waittimeafterallMax = 3000;
                    break;
                case "Slow":
                    waittimesmallMin = 1000;
                    waittimesmallMax = 2500;
                    waittimeMin = 5000;
                    waittimeMax = 6500;
                    waittimelongMin = 9000;
                    waittimelongMax = 11000;
                    waittimeafterallMin = 6500;
                    waittimeafterallMax = 8000;
                    break;
                default:
                    waittimesmallMin = 1000;
                    waittimesmallMax = 2000;
                    waittimeMin = 3000;
                    waittimeMax = 4500;
                    waittimelongMin = 5000;
                    waittimelongMax = 6500;
                    waittimeafterallMin = 3000;
                    waittimeafterallMax = 4000;
                    break;
            }


            return "NET SPEED SET SUCCESSFULLY";
        }

        /// <summary>
        /// Returns a value inclusive at both ends: Random.Next excludes its upper bound, hence max
        /// + 1. Example: (1000, 1500) yields any value from 1000 to 1500, and equal bounds such as
        /// (3500, 3500) yield 3500. Random.Next throws if min exceeds max + 1.
        /// </summary>
        private static int GetRandom(int min, int max)
        {
            lock (_rand) // thread-safe
            {
                return _rand.Next(min, max + 1);
            }
        }

        /// <summary>
        /// Sends one message or attachment to mobno, with the kind chosen by filetype. The URL
        /// prefix comes from CALLSMSAPI with the caller's message type and API type "SMS WhatsApp";
        /// the text is smsg with {CustomerName} and {Firm} filled. Returns "Success", "Invalid
        /// Number", "MOBILE NO. NOT FOUND OR SOMETHING ELSE", or "Failed " followed by the full
        /// exception text.
        /// </summary>
        public static string SendBulkSms(string mobno, string custname, string smsg, string imagepath, string pdfpath, string filetype, string passdefmsgtype, string firm)
        {
            string result = "";


            try
            {
                // CreateConnection runs only so that SqlCon is ready; a separate SqlConnection is
                // then built from its connection string and kept in the static con.
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS WhatsApp");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                // The output parameter is declared at 1050 characters, and the procedure writes
                // the URL prefix into it.
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                // The connection is opened only for the procedure call and closed straight after,
                // so it is not held open through the slow browser steps; the finally block closes
                // it again if an exception interrupts this sequence.
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                // A NULL output comes back as DBNull, whose ToString is an empty string, which
                // leaves url as just the mobile number after the next step.
                url = cmd.Parameters["@SMSAPI"].Value.ToString();

                // The empty-number check comes after the database call, so a blank number still
                // costs one procedure round trip before it is rejected.
                if (!string.IsNullOrEmpty(mobno))
                {
                    // The number is appended as given, with no separator or encoding, so the
                    // stored prefix must end exactly where the number belongs and the number must
                    // already be in the form that URL expects.
                    url = url + mobno;

                    driver.Navigate().GoToUrl(url);
                    // Two pauses run before the page is read. Example with the default profile:
                    // 5000–6500 ms, then 3000–4500 ms, 8000–11000 ms in all. The page source is
                    // read once, after these pauses.
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    // The match is an exact, case-sensitive substring search on the English
                    // wording of the notice; on a match nothing is typed and the method returns at
                    // once.
                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // filetype is compared with case-sensitive string Equals, so "text" does not
                    // match "Text" and falls through to the final else branch, which tries an
                    // image/video upload.
                    if (filetype.Equals("Text"))
                    {
                        //Wait until the element is available
                        var element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                        //Click on the element
                        element.Click();
                        // The text typed next fills {CustomerName} with custname and {Firm} with
                        // the ini firm name. string.Replace with a null custname removes the
                        // placeholder, while a null smsg throws and the method returns "Failed "
                        // with the exception.
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        //Type the message
                        element.SendKeys(smsg.Replace("{CustomerName}", custname).Replace("{Firm}", firmname));
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        //Press SEND
                        element.SendKeys(OpenQA.Selenium.Keys.Enter);
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        result = "Success";
                        return result;
                    }
                    else if (filetype.Equals("Pdf"))
                    {
                        // Document flow: open the attach menu, choose the document entry, hand the
                        // path to the file input, then click send in the preview. Each lookup
                        // waits up to the shared timeout before failing.
                        var element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(cssinputdocbtn)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        element = wait.Until(d => d.FindElement(By.XPath(cssinputdoc)));
                        // pdfpath must be a full local path readable by the Chrome process,
                        // because the upload starts from this SendKeys.
                        element.SendKeys(pdfpath);
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                        element.Click();
                        // This is the last pause before returning; the next call navigates this
                        // tab away from the chat.
                        Thread.Sleep(GetRandom(waittimeafterallMin, waittimeafterallMax));

                        result = "Success";
                        return result;
                    }
                    else if (filetype.Equals("Video"))
                    {
                        // Video uses the image/video menu entry and input, and takes its file path
                        // from pdfpath, not imagepath.
                        var element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimgbtn)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimg)));
                        element.SendKeys(pdfpath);
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimeafterallMin, waittimeafterallMax));

                        result = "Success";
                        return result;
                    }

                    else if (filetype.Equals("Image"))
                    {
                        // Image takes its path from imagepath, and its closing pause uses the
                        // plain range rather than the afterall range used by the other file
                        // branches.
                        var element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimgbtn)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimg)));
                        element.SendKeys(imagepath);
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        result = "Success";
                        return result;
                    }

                    else if (filetype.Equals("Image+Text"))
                    {
                        // Image+Text: after the file is chosen, the message goes into the
                        // preview's caption box, not the chat compose box, and is sent with the
                        // image when send is clicked.
                        var element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimgbtn)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimg)));
                        element.SendKeys(imagepath);
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        // The click focuses the caption box before typing; the placeholders are
                        // filled the same way as in the Text branch.
                        element = wait.Until(d => d.FindElement(By.XPath(csscaption)));
                        element.Click();
                        element.SendKeys(smsg.Replace("{CustomerName}", custname).Replace("{Firm}", firmname));
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimeafterallMin, waittimeafterallMax));

                        result = "Success";
                        return result;
                    }

                    else if (filetype.Equals("Pdf+Text"))
                    {
                        // Pdf+Text runs the document flow and then types the caption the same way
                        // as Image+Text.
                        var element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(cssinputdocbtn)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        element = wait.Until(d => d.FindElement(By.XPath(cssinputdoc)));
                        element.SendKeys(pdfpath);
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        element = wait.Until(d => d.FindElement(By.XPath(csscaption)));
                        element.Click();
                        element.SendKeys(smsg.Replace("{CustomerName}", custname).Replace("{Firm}", firmname));
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimeafterallMin, waittimeafterallMax));

                        result = "Success";
                        return result;
                    }

                    else
                    {
                        // Any other filetype value, including misspelled or differently cased
                        // ones, runs the image/video upload with pdfpath and adds a caption.
                        var element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimgbtn)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        element = wait.Until(d => d.FindElement(By.XPath(cssinputimg)));
                        element.SendKeys(pdfpath);
                        Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                        element = wait.Until(d => d.FindElement(By.XPath(csscaption)));
                        element.Click();
                        element.SendKeys(smsg.Replace("{CustomerName}", custname).Replace("{Firm}", firmname));
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                        element.Click();
                        Thread.Sleep(GetRandom(waittimeafterallMin, waittimeafterallMax));

                        result = "Success";
                        return result;
                    }
                }
                else
                {
                    // Returned when mobno is null or empty; the database was still queried, but no
                    // page is opened.
                    result = "MOBILE NO. NOT FOUND OR SOMETHING ELSE";
                    return result;
                }
            }
            catch (SqlException ex)
            {
                ex.ToString();
                // SqlException and every other exception are handled alike here: "Failed " is
                // followed by the full exception text, whereas most other Send methods return
                // plain "Failed".
                result = "Failed " + ex.ToString();
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed " + ex.ToString();
                return result;
            }
            finally
            {
                // Closing an already closed SqlConnection does nothing, so this only matters when
                // an exception left the connection open.
                con?.Close();
            }

        }

        /// <summary>
        /// Text-only variant for service reminders. It fills {ServiceNameNext}, {CustomerName} and
        /// {Firm} (from the firm argument) into smsg. Only filetype "Text" sends; any other value
        /// still opens the chat and then returns "MOBILE NO. NOT FOUND OR SOMETHING ELSE". Failures
        /// return plain "Failed", without details.
        /// </summary>
        public static string SendBulkServiceReminderSms(string mobno, string custname, string servicename, string smsg, string filetype, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS WhatsApp");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                url = cmd.Parameters["@SMSAPI"].Value.ToString();

                // The template is filled before the number check, so a null smsg throws here even
                // when the number is empty. Replacement runs in order, so a value that contains a
                // later placeholder is itself replaced: a servicename containing "{Firm}" ends up
                // with the firm name.
                smstext = smsg.Replace("{ServiceNameNext}", servicename).Replace("{CustomerName}", custname).Replace("{Firm}", firm);

                if (!string.IsNullOrEmpty(mobno))
                {
                    url = url + mobno;

                    // These are the same page-load pauses and invalid-number check as SendBulkSms,
                    // using the prefix for API type "SMS WhatsApp".
                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // A non-Text filetype skips this block and reaches the shared return below
                    // without any send attempt.
                    if (filetype.Equals("Text"))
                    {
                        //Wait until the element is available
                        var element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                        //Click on the element
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        //Type the message
                        element.SendKeys(smstext);
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        //Press SEND
                        element.SendKeys(OpenQA.Selenium.Keys.Enter);
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        result = "Success";
                        return result;
                    }
                }

                // Reached both for an empty number and for any filetype other than "Text", so the
                // message does not tell the two cases apart.
                result = "MOBILE NO. NOT FOUND OR SOMETHING ELSE";
                return result;

            }
            catch (SqlException ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Same flow as the service reminder, with {MembershipExpiryDate} filled from
        /// memshipexpirydate exactly as given, so the caller decides how the date is formatted.
        /// </summary>
        public static string SendBulkMembershipReminderSms(string mobno, string custname, string memshipexpirydate, string smsg, string filetype, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS WhatsApp");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                url = cmd.Parameters["@SMSAPI"].Value.ToString();

                // Example: "Hi {CustomerName}, membership ends {MembershipExpiryDate}" with
                // custname "Asha" and memshipexpirydate "31-12" becomes "Hi Asha, membership ends
                // 31-12".
                smstext = smsg.Replace("{MembershipExpiryDate}", memshipexpirydate).Replace("{CustomerName}", custname).Replace("{Firm}", firm);

                if (!string.IsNullOrEmpty(mobno))
                {
                    url = url + mobno;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // As in the service reminder, only "Text" sends; other values fall through to
                    // the shared "MOBILE NO. NOT FOUND OR SOMETHING ELSE" return.
                    if (filetype.Equals("Text"))
                    {
                        //Wait until the element is available
                        var element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                        //Click on the element
                        element.Click();
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        //Type the message
                        element.SendKeys(smstext);
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                        //Press SEND
                        element.SendKeys(OpenQA.Selenium.Keys.Enter);
                        Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                        result = "Success";
                        return result;
                    }
                }

                // Reached for an empty number or a non-Text filetype, after the chat page may
                // already have been opened.
                result = "MOBILE NO. NOT FOUND OR SOMETHING ELSE";
                return result;


            }
            catch (SqlException ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Sends a balance text to a supplier or customer. It has no empty-number guard and no
        /// filetype switch: after the invalid-number check, it types into the compose box and
        /// presses Enter.
        /// </summary>
        public static string SendSuppCustBalSms(string sccode, string scname, string mobno, string remamount, string smsg, string passdefmsgtype, string firm, string session)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS WhatsApp");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                url = cmd.Parameters["@SMSAPI"].Value.ToString();

                // Both {SuppName} and {CustName} receive scname, and {Amount} takes remamount as
                // text, with no number formatting.
                smstext = smsg.Replace("{SuppName}", scname).Replace("{CustName}", scname).Replace("{Amount}", remamount).Replace("{Firm}", firm);

                // With an empty or null mobno, the URL is just the prefix, and the later
                // compose-box lookup runs against whatever page that opens.
                url = url + mobno;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                //Wait until the element is available
                var element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                //Click on the element
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                //Type the message
                element.SendKeys(smstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                //Press SEND
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                result = "Success";
                return result;
            }
            catch (SqlException ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }

        }

        /// <summary>
        /// Makes two procedure calls: CALLSMSTEXT returns the active template for the firm and type
        /// "SMS Bill Amount", then CALLSMSAPI returns the URL prefix for the same type. The text
        /// sent is this database template, not an argument. Returns "Failed" before opening any
        /// page when the template or the number is empty.
        /// </summary>
        public static string SendBillSms(string mobNo, string custName, string billNo, string amount, string smsg, string filetype, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Bill Amount");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                // The template output is declared at 520 characters.
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                // Both checks come before the second procedure call, so an empty template or
                // number costs only one round trip.
                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(mobNo))
                {
                    // An empty or null custName becomes "Customer". Example: "Dear {CustomerName},
                    // bill {Bill/Job/AppointNo} of {Bill/Job/AppointAmount}" with custName "",
                    // billNo "B12" and amount "500" becomes "Dear Customer, bill B12 of 500".
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", billNo)
                    .Replace("{Bill/Job/AppointAmount}", amount).Replace("{Firm}", firm);

                    // The static con, closed after the first call, is reopened here for the second
                    // command; a SqlConnection can be opened again after Close.
                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Bill Amount");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    // The prefix here is looked up by "SMS Bill Amount", so bill messages can use
                    // a different chat URL than the bulk methods' "SMS WhatsApp" one.
                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + mobNo;

                    // From here the flow matches the Text branch of SendBulkSms: pauses,
                    // invalid-number check, type, Enter.
                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // cssselector locates the chat compose box; Enter sends whatever was typed.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // There is a single catch, so SQL errors and browser errors both return plain
                // "Failed".
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Admin copy of the bill message: the same steps, with type "SMS Bill Amount(Admin)" for
        /// both procedures, sent to admMobno instead of the customer's number.
        /// </summary>
        public static string SendBillAmtAdminSms(string admMobno, string custName, string billNo, string amount, string smsg, string filetype, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Bill Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                // The admin number is checked together with the template; an empty admMobno
                // returns "Failed" without a second procedure call or any navigation.
                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admMobno))
                {
                    // Same placeholders and "Customer" fallback as SendBillSms, so one template
                    // format serves both the customer and admin copies.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", billNo)
                    .Replace("{Bill/Job/AppointAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Bill Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    // The admin number is appended directly, with the same no-separator rule as
                    // the customer methods.
                    url = url + admMobno;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // The typing sequence is identical to SendBillSms: click, small pause, type,
                    // small pause, Enter, small pause.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Sends a single PDF without a caption through the document attach flow, using the prefix
        /// for API type "SMS WhatsApp". An empty number returns "Failed" after the database call.
        /// </summary>
        public static string SendProBillSms(string mobNo, string pdfpath, string filetype, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS WhatsApp");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // Unlike the text-only admin methods, this needs no template, so the number is the
                // only check.
                if (!string.IsNullOrEmpty(mobNo))
                {
                    url = url + mobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssattach)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element = wait.Until(d => d.FindElement(By.XPath(cssinputdocbtn)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));

                    element = wait.Until(d => d.FindElement(By.XPath(cssinputdoc)));
                    element.SendKeys(pdfpath);
                    // The long range follows file selection here, longer than the plain pause
                    // SendBulkSms's Pdf branch uses; with the default profile, that is 5000–6500
                    // ms instead of 3000–4500 ms.
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));

                    element = wait.Until(d => d.FindElement(By.XPath(csssend)));
                    element.Click();

                    // The afterall pause follows the send click before returning.
                    Thread.Sleep(GetRandom(waittimeafterallMin, waittimeafterallMax));

                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Bill-modify admin message with type "SMS Bill Modify Amount(Admin)". It fills the old
        /// and new amounts from oldbillamt and gamt.
        /// </summary>
        public static string SendBMAmtAdminSms(string admMobNo, string custName, string admbillno, string oldbillamt, string gamt, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Bill Modify Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admMobNo))
                {
                    // Example: "changed {Bill/Job/AppointOldAmount} to
                    // {Bill/Job/AppointNewAmount}" with oldbillamt "800" and gamt "750" becomes
                    // "changed 800 to 750".
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", admbillno)
                    .Replace("{Bill/Job/AppointOldAmount}", oldbillamt)
                    .Replace("{Bill/Job/AppointNewAmount}", gamt).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Bill Modify Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    // The prefix comes from the modify-specific API type, not the plain bill type.
                    url = url + admMobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Bill-cancel admin message with type "SMS Bill Cancel Amount(Admin)";
        /// {Bill/Job/AppointCancelAmount} takes gamt.
        /// </summary>
        public static string SendBCAmtAdminSms(string admMobNo, string custName, string admbillno, string oldbillamt, string gamt, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Bill Cancel Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admMobNo))
                {
                    // Only the cancel amount is filled, so a template that also contains
                    // {Bill/Job/AppointOldAmount} keeps that placeholder as literal text in the
                    // sent message.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", admbillno)
                    .Replace("{Bill/Job/AppointCancelAmount}", gamt).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Bill Cancel Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    // The prefix comes from the cancel-specific API type.
                    url = url + admMobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Job-amount message to the customer, with type "SMS Job Amount" for both procedures;
        /// invoiceNo fills {Bill/Job/AppointNo}. It has separate SqlException and Exception
        /// catches, and both return plain "Failed".
        /// </summary>
        public static string SendJobSms(string mobNo, string custName, string invoiceNo, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Job Amount");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(mobNo))
                {
                    // Jobs share the Bill/Job/Appoint placeholder names with bills and
                    // appointments, so one template can be written for any of them.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Job Amount");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    // The prefix for "SMS Job Amount" is appended with the customer's number.
                    url = url + mobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as SendBillSms.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (SqlException ex)
            {
                // The SqlException branch gives the same result as the general one below.
                ex.ToString();
                result = "Failed";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Admin copy of the job-amount message, with type "SMS Job Amount(Admin)", sent to
        /// admMobNo.
        /// </summary>
        public static string SendJobAmtAdminSms(string admMobNo, string custName, string invoiceNo, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Job Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admMobNo))
                {
                    // Same placeholders and "Customer" fallback as SendJobSms.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Job Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + admMobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as SendJobSms.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Job-modify admin message with type "SMS Job Modify Amount(Admin)", filling old and new
        /// amounts from oldbillamt and amount.
        /// </summary>
        public static string SendJobMAmtAdminSms(string admMobNo, string custName, string invoiceNo, string oldbillamt, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Job Modify Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admMobNo))
                {
                    // The placeholder set matches SendBMAmtAdminSms, with the new amount taken
                    // from amount.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointOldAmount}", oldbillamt)
                    .Replace("{Bill/Job/AppointNewAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Job Modify Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + admMobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Job-cancel admin message with type "SMS Job Cancel Amount(Admin)"; amount fills
        /// {Bill/Job/AppointCancelAmount}.
        /// </summary>
        public static string SendJobCAmtAdminSms(string admmobno, string custName, string invoiceNo, string oldbillamt, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Job Cancel Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admmobno))
                {
                    // As in SendBCAmtAdminSms, only the cancel amount is filled, so an old-amount
                    // placeholder would stay literal.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointCancelAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Job Cancel Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + admmobno;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// The caller passes the final text, so no placeholders are filled here.
        /// </summary>
        public static string SendJobRefPntSms(string mobNo, string passsmstext, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                // Only the URL prefix is fetched, for "SMS Job Reference Point"; there is no
                // template procedure call.
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS Job Reference Point");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // This group has no empty-number check, so an empty mobNo still opens the bare
                // prefix and continues to the compose-box lookup.
                url = url + mobNo;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                // passsmstext is typed unchanged, so any placeholder left in it is sent literally.
                element.SendKeys(passsmstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                result = "Success";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Sends caller-supplied job-points text with API type "SMS Job Point"; the steps are the
        /// same as SendJobRefPntSms, and the text is typed unchanged.
        /// </summary>
        public static string SendJobPntSms(string mobNo, string passsmstext, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS Job Point");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // There is no empty-number guard; the number is appended as given.
                url = url + mobNo;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                // The caller owns the wording, so any placeholders must already be filled.
                element.SendKeys(passsmstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                result = "Success";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Package-amount message for jobs, using API type "SMS Package Total/Ser/Bal Amount" and
        /// caller-supplied text.
        /// </summary>
        public static string SendJobPckgSms(string mobNo, string passsmstext, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS Package Total/Ser/Bal Amount");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // There is no empty-number guard; the number is appended as given.
                url = url + mobNo;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                // The text is typed unchanged, just as in the other caller-text methods.
                element.SendKeys(passsmstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                result = "Success";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Appointment-amount message to the customer, with type "SMS Appoint Amount" for both
        /// procedures; it uses the same two-procedure flow as SendBillSms, with invoiceNo as the
        /// appointment number.
        /// </summary>
        public static string SendAppointSms(string mobNo, string custName, string invoiceNo, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Appoint Amount");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(mobNo))
                {
                    // Same Bill/Job/Appoint placeholders and "Customer" fallback as the bill and
                    // job methods.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Appoint Amount");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + mobNo;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as SendBillSms.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Admin copy of the appointment-amount message, with type "SMS Appoint Amount(Admin)",
        /// sent to admmobno.
        /// </summary>
        public static string SendAppointAmtAdminSms(string admmobno, string custName, string invoiceNo, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Appoint Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admmobno))
                {
                    // Same placeholders as SendAppointSms.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Appoint Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + admmobno;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Appointment-modify admin message with type "SMS Appoint Modify Amount(Admin)", filling
        /// old and new amounts from oldbillamt and amount.
        /// </summary>
        public static string SendAppointMAmtAdminSms(string admmobno, string custName, string invoiceNo, string oldbillamt, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Appoint Modify Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admmobno))
                {
                    // Example: with oldbillamt "1200" and amount "1000",
                    // "{Bill/Job/AppointOldAmount} -> {Bill/Job/AppointNewAmount}" becomes "1200
                    // -> 1000".
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointOldAmount}", oldbillamt)
                    .Replace("{Bill/Job/AppointNewAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Appoint Modify Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + admmobno;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Appointment-cancel admin message with type "SMS Appoint Cancel Amount(Admin)"; amount
        /// fills the cancel placeholder.
        /// </summary>
        public static string SendAppointCAmtAdminSms(string admmobno, string custName, string invoiceNo, string oldbillamt, string amount, string smsg, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSTEXT", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@SMSType", "SMS Appoint Cancel Amount(Admin)");
                cmd.Parameters.AddWithValue("@SMSStatus", "Active");
                cmd.Parameters.AddWithValue("@SMSFirm", firm);
                cmd.Parameters.Add("@SMSText", SqlDbType.VarChar, 520);
                cmd.Parameters["@SMSText"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                smstext = cmd.Parameters["@SMSText"].Value.ToString();

                if (!string.IsNullOrEmpty(smstext) && !string.IsNullOrEmpty(admmobno))
                {
                    // Only the cancel amount is placed; oldbillamt does not appear in the filled
                    // text.
                    smstext = smstext.Replace("{CustomerName}", string.IsNullOrEmpty(custName) ? "Customer" : custName)
                    .Replace("{Bill/Job/AppointNo}", invoiceNo)
                    .Replace("{Bill/Job/AppointCancelAmount}", amount).Replace("{Firm}", firm);

                    cmd = new SqlCommand("CALLSMSAPI", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                    cmd.Parameters.AddWithValue("@APIType", "SMS Appoint Cancel Amount(Admin)");
                    cmd.Parameters.AddWithValue("@IsEnabled", "1");
                    cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                    cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();

                    url = cmd.Parameters["@SMSAPI"].Value.ToString();
                    url = url + admmobno;

                    driver.Navigate().GoToUrl(url);
                    Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                    string pagesrc = driver.PageSource;
                    Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                    if (pagesrc.Contains("Phone number shared via url is invalid"))
                    {
                        result = "Invalid Number";
                        return result;
                    }

                    // Same compose-box typing and Enter as the other admin methods.
                    IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                    element.Click();
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(smstext);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    element.SendKeys(OpenQA.Selenium.Keys.Enter);
                    Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                    result = "Success";
                    return result;
                }
                else
                {
                    result = "Failed";
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Like SendJobPckgSms, it sends the text exactly as given.
        /// </summary>
        public static string SendAppointPckgSms(string mobNo, string passsmstext, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                // Uses the same API type as SendJobPckgSms, so both methods read one stored
                // prefix, and changing that database row affects both.
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS Package Total/Ser/Bal Amount");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // There is no empty-number guard; the number is appended as given.
                url = url + mobNo;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(passsmstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                result = "Success";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Sends caller-supplied appointment reference-point text with API type "SMS Appoint
        /// Reference Point"; the steps are the same as SendJobRefPntSms.
        /// </summary>
        public static string SendAppointRefPntSms(string mobNo, string passsmstext, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS Appoint Reference Point");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // There is no empty-number guard; the number is appended as given.
                url = url + mobNo;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                // The text is typed unchanged, so placeholders must already be filled by the
                // caller.
                element.SendKeys(passsmstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                result = "Success";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Sends caller-supplied appointment-points text with API type "SMS Appoint Point"; the
        /// steps are the same as SendJobPntSms.
        /// </summary>
        public static string SendAppointPntSms(string mobNo, string passsmstext, string fileType, string passdefmsgtype, string firm)
        {
            string result = "";

            try
            {
                dlac.CreateConnection();
                con = new SqlConnection(dlac.SqlCon.ConnectionString);
                cmd = new SqlCommand("CALLSMSAPI", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MessageType", passdefmsgtype);
                cmd.Parameters.AddWithValue("@APIType", "SMS Appoint Point");
                cmd.Parameters.AddWithValue("@IsEnabled", "1");
                cmd.Parameters.Add("@SMSAPI", SqlDbType.VarChar, 1050);
                cmd.Parameters["@SMSAPI"].Direction = ParameterDirection.Output;
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                url = cmd.Parameters["@SMSAPI"].Value.ToString();
                // There is no empty-number guard; the number is appended as given.
                url = url + mobNo;

                driver.Navigate().GoToUrl(url);
                Thread.Sleep(GetRandom(waittimelongMin, waittimelongMax));
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));
                string pagesrc = driver.PageSource;
                Thread.Sleep(GetRandom(waittimeMin, waittimeMax));

                if (pagesrc.Contains("Phone number shared via url is invalid"))
                {
                    result = "Invalid Number";
                    return result;
                }

                IWebElement element = wait.Until(d => d.FindElement(By.XPath(cssselector)));
                element.Click();
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                // The text is typed unchanged, just as in the other caller-text methods.
                element.SendKeys(passsmstext);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                element.SendKeys(OpenQA.Selenium.Keys.Enter);
                Thread.Sleep(GetRandom(waittimesmallMin, waittimesmallMax));
                result = "Success";
                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "Failed";
                return result;
            }
            finally
            {
                con?.Close();
            }
        }

        /// <summary>
        /// Returns true when an HTTP request to the fixed site opens a response stream, and false
        /// on any exception, such as a DNS failure, a refused connection or an error status. The
        /// stream is disposed at once and its body is never read.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                using (client.OpenRead("http://www.google.com"))
                { return true; }
            }
            catch { return false; }
        }
    }
}
