/*
 * Checks that the speed preset loads from the default ini, and that a non-numeric WASPROFILESSN
 * throws FormatException.
 */
using System;
using Xunit;

namespace ZaldaVia.Tests
{
    [Collection("run folder")]
    public class SpeedTests
    {
        [Fact]
        public void SpeedPresetIsReadFromTheIniAndABadProfileAgeThrows()
        {
            RunFolder.WriteIni();
            Assert.Equal("NET SPEED SET SUCCESSFULLY", WHATSAPPAUTOMATION.initializewhatsappspeed());

            RunFolder.WriteIni(("WASPROFILESSN", "four"));
            try
            {
                Assert.Throws<FormatException>(() => WHATSAPPAUTOMATION.initializewhatsappspeed());
            }
            finally
            {
                // Restores the default ini even on failure, for the tests that follow.
                RunFolder.WriteIni();
            }
        }
    }
}
