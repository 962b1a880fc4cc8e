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
            try
            {
                using (var run = new ProgramRun())
                    Assert.True(run.WaitForLog("Starting WhatsApp Console App...", 60), run.Log);

                RunFolder.Execute("UPDATE APOS_ActiveFeature SET Active = 0 WHERE " + Module);
                AssertExitsAsInactive();

                RunFolder.Execute("DELETE FROM APOS_ActiveFeature WHERE " + Module);
                AssertExitsAsInactive();
            }
            finally
            {
                RunFolder.Execute("DELETE FROM APOS_ActiveFeature WHERE " + Module
                    + "; INSERT INTO APOS_ActiveFeature (Module_Name, Active) VALUES ('WhatsApp Automation', 1)");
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
