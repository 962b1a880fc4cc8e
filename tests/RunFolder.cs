using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldaVia.Tests
{
    /// <summary>
    /// The tests run in a run folder of their own, laid out as stubs/start lays out run/:
    /// C:\SLNREPORTS\AJB.ini is C:/SLNREPORTS/AJB.ini below it under MONO_IOMAP=all.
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
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wa-tests-" + Guid.NewGuid().ToString("N"));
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
    }
}
