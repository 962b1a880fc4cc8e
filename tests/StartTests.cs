using System.Diagnostics;
using Xunit;

namespace ZaldaVia.Tests
{
    [Collection("run folder")]
    public class StartTests
    {
        const string Module = "Module_Name = 'WhatsApp Automation'";

        [Fact]
        public void StartGoesOnOnlyWhileTheModuleIsActive()
        {
            RunFolder.Sql();
            try
            {
                using (var run = new ProgramRun())
                    Assert.True(run.WaitForLog("Starting WhatsApp Console App...", 60), run.Log);

                RunFolder.Execute("DELETE FROM APOS_ActiveFeature WHERE " + Module);
                AssertExitsAsInactive();

                // Turned off in the kept database file while the stand-in is stopped, the module is
                // still off when stubs/start starts the stand-in on that file.
                RunFolder.Execute("INSERT INTO APOS_ActiveFeature (Module_Name, Active) VALUES ('WhatsApp Automation', 1)");
                RunFolder.StopSql();
                Process.Start("sqlite3", $"'{RunFolder.Path}/APOS.sqlite' \"UPDATE APOS_ActiveFeature SET Active = 0 WHERE {Module}\"").WaitForExit();
                AssertExitsAsInactive();
            }
            finally
            {
                // The next RunFolder.Sql() makes a new database, with the module active.
                RunFolder.StopSql();
            }
        }

        static void AssertExitsAsInactive()
        {
            using (var run = new ProgramRun())
            {
                Assert.Equal(0, run.WaitForExit(60));
                Assert.Contains("WhatsApp Automation is NOT active. Exiting application.", run.Log);
                Assert.DoesNotContain("Starting WhatsApp Console App...", run.Log);
            }
        }
    }
}
