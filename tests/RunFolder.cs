using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldaVia.Tests
{
    /// <summary>
    /// The tests work in the run folder run/ that stubs/start lays out: C:\SLNREPORTS\AJB.ini is
    /// run/C:/SLNREPORTS/AJB.ini under MONO_IOMAP=all. The stand-ins they need are started here
    /// when nothing answers yet, and stopped when the tests end.
    /// </summary>
    public static class RunFolder
    {
        public static readonly string Repo = FindRepo();
        public static readonly string Path = Create();
        public static string Ini => System.IO.Path.Combine(Path, "C:", "SLNREPORTS", "AJB.ini");
        public static string Log => System.IO.Path.Combine(Path, "C:", "SLNREPORTS", "WAPPLOG.txt");

        static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(dir, "WhatsAppAutomation.csproj")))
                dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        static string Create()
        {
            string path = System.IO.Path.Combine(Repo, "run");
            Directory.CreateDirectory(System.IO.Path.Combine(path, "C:", "SLNREPORTS"));
            Directory.SetCurrentDirectory(path);
            return path;
        }

        /// <summary>Writes the repo's AJB.ini into the run folder, with the given keys changed.</summary>
        public static void WriteIni(params (string key, string value)[] changes)
        {
            var lines = File.ReadAllLines(System.IO.Path.Combine(Repo, "AJB.ini")).Select(line =>
            {
                foreach (var (key, value) in changes)
                    if (line.StartsWith(key + "="))
                        return key + "=" + value;
                return line;
            });
            Directory.SetCurrentDirectory(Path);
            File.WriteAllLines(Ini, lines);
        }

        static bool Answers(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Runs a command of the repo in the background, its output in run/NAME.log.</summary>
        static void Background(string name, string command, int port)
        {
            var process = Process.Start(new ProcessStartInfo("bash",
                $"-c \"exec {command} >'{Path}/{name}.log' 2>&1\"") { UseShellExecute = false, WorkingDirectory = Repo });
            EventHandler stop = (s, e) => { try { process.Kill(); } catch { } };
            AppDomain.CurrentDomain.DomainUnload += stop;
            AppDomain.CurrentDomain.ProcessExit += stop;
            for (int i = 0; i < 100 && !Answers(port); i++)
                Thread.Sleep(200);
            Assert.True(Answers(port), name + " did not start: " + File.ReadAllText($"{Path}/{name}.log"));
        }

        /// <summary>The SQL Server stand-in on a new database made from the schema.</summary>
        public static void Sql()
        {
            if (Answers(1433))
                return;
            File.Delete(System.IO.Path.Combine(Path, "APOS.sqlite"));
            Background("sqlserver", "python3 stubs/sqlserver/sqlserver.py run/APOS.sqlite sql/WhatsAppAutomation.sql", 1433);
        }

        /// <summary>
        /// Stops the SQL Server stand-in, and drops the pooled connections to it; its database
        /// file run/APOS.sqlite is kept.
        /// </summary>
        public static void StopSql()
        {
            Process.Start("pkill", "-f stubs/sqlserver/sqlserver.py").WaitForExit();
            SqlConnection.ClearAllPools();
            for (int i = 0; i < 50 && Answers(1433); i++)
                Thread.Sleep(200);
        }

        /// <summary>
        /// The WhatsApp Web stand-in, and the chromedriver folder of WASDRIVERPATH, as stubs/start
        /// lays them out.
        /// </summary>
        public static void WhatsAppWeb()
        {
            Sql();
            var version = Process.Start(new ProcessStartInfo("chromedriver", "--version") { UseShellExecute = false, RedirectStandardOutput = true });
            string folder = System.IO.Path.Combine(Path, "chromedriver", version.StandardOutput.ReadToEnd().Split(' ')[1]);
            Directory.CreateDirectory(folder);
            Process.Start("ln", $"-sf /usr/bin/chromedriver '{folder}/chromedriver'").WaitForExit();
            if (!Answers(443))
                Background("whatsapp-web", "stubs/whatsapp-web/serve run", 443);
        }

        /// <summary>The messages that the WhatsApp Web stand-in has kept, oldest first.</summary>
        public static List<Dictionary<string, object>> Messages()
        {
            string file = System.IO.Path.Combine(Path, "whatsapp-web", "messages.jsonl");
            var json = new JavaScriptSerializer();
            return (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                .Select(line => json.Deserialize<Dictionary<string, object>>(line)).ToList();
        }

        public static SqlConnection Connect()
        {
            Sql();
            var con = new SqlConnection(ConfigurationManager.ConnectionStrings["SqlCon"].ConnectionString);
            con.Open();
            return con;
        }

        /// <summary>Queues a message as the point-of-sale system does.</summary>
        public static void Queue(params (string column, object value)[] values) =>
            Execute($"INSERT INTO APOS_WhatsAppQueue ({string.Join(", ", values.Select(v => v.column))}) "
                + $"VALUES ({string.Join(", ", values.Select(v => "@" + v.column))})", values.Select(v => ("@" + v.column, v.value)).ToArray());

        /// <summary>Runs SQL on the shop database through the program's own connection string.</summary>
        public static DataTable Execute(string sql, params (string name, object value)[] parameters)
        {
            using (var con = Connect())
            using (var da = new SqlDataAdapter(sql, con))
            {
                foreach (var (name, value) in parameters)
                    da.SelectCommand.Parameters.AddWithValue(name, value ?? DBNull.Value);
                var dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }
    }

    /// <summary>
    /// The built program started by stubs/start on a terminal of its own (script), as a user
    /// starts it; disposing it presses Ctrl+C if it still runs.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        readonly Process process;

        public ProgramRun()
        {
            File.Delete(RunFolder.Log);
            process = Process.Start(new ProcessStartInfo("bash",
                $"-c \"exec script -qfec stubs/start /dev/null >'{RunFolder.Path}/start.log' 2>&1 </dev/null\"") { UseShellExecute = false, WorkingDirectory = RunFolder.Repo });
        }

        public string Log => File.Exists(RunFolder.Log) ? File.ReadAllText(RunFolder.Log) : "";

        public bool WaitForLog(string text, int seconds, int times = 1)
        {
            Func<bool> seen = () => Log.Split(new[] { text }, StringSplitOptions.None).Length > times;
            for (int i = 0; i < seconds * 5 && !seen(); i++)
                Thread.Sleep(200);
            return seen();
        }

        public int? WaitForExit(int seconds) => process.WaitForExit(seconds * 1000) ? process.ExitCode : (int?)null;

        /// <summary>Ctrl+C: SIGINT to the program, which runs on the terminal of script.</summary>
        public void CtrlC() => Process.Start("pkill", "-INT -f \"^mono .*WhatsAppAutomation.exe\"").WaitForExit();

        public void Dispose()
        {
            if (process.HasExited)
                return;
            CtrlC();
            if (WaitForExit(60) == null)
                process.Kill();
        }
    }
}
