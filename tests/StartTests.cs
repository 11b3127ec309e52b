/*
 * Covers how the terminal starts and how it reads its settings. A first Main run on a bare folder
 * creates the database and stores the licence key. The tests also cover how ini values are clamped
 * and parsed, how tConfiguration rows map onto Program's fields, how language files pair texts,
 * and how UpdateSetting rewrites the ini. Each test points Program's static paths at its own
 * folder before acting.
 */
using System.Collections.Generic;
using System.IO;
using DosiBase;
using DosiBase.Local;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartCreatesTheDatabaseStoresTheKeyAndStopsAtTheLicenceCheck()
        {
            string folder = Terminal.NewFolder();
            // LocalKey is empty, so Main has to ask for a key; RunMain answers that dialog and
            // records the text of each message box.
            File.WriteAllText(Path.Combine(folder, "DosiBase.ini"), "EPDCom=" + Path.Combine(folder, "dosimeter.json") + "\nHttpListenerPort=8802\nLocalKey=\n");

            List<string> first = Terminal.RunMain(folder, "KEY-1234");

            Assert.Equal(new[] { "Database '" + Program.dbFile + "' has been created!", "key dialog", "License key Invalid" }, first);
            Assert.Contains("LocalKey=KEY-1234", File.ReadAllLines(Program.FileIni));
            Assert.Equal(15, Terminal.Rows("SELECT * FROM tConfiguration").Count);
            Assert.Equal(new[] { "0" }, Terminal.Rows("SELECT COUNT(*) FROM tThresholds"));
            // The ini has no DigitsAfterDecimal line, so the expected value of 2 is what a new
            // terminal gets without that line.
            Assert.Equal("Test", Program.TerminalName);
            Assert.Equal("2", Program.DigitsAfterDecimal);

            List<string> second = Terminal.RunMain(folder, "NOT-ASKED");

            // The key stored by the first run means no dialog opens, so only the licence message
            // remains.
            Assert.Equal(new[] { "License key Invalid" }, second);
        }

        /// <summary>
        /// Digits are clamped to the range 0 to 10: 12 becomes 10, -3 becomes 0 and unreadable text
        /// gives 2. "TRUE" and "True" both count as true, while "yes" counts as false.
        /// </summary>
        [Theory]
        [InlineData("12", "TRUE", "10", true)]
        [InlineData("-3", "True", "0", true)]
        [InlineData("abc", "yes", "2", false)]
        public void IniSettingsAreClampedAndParsed(string digits, string useCoefficients, string expectedDigits, bool expectedUseCoefficients)
        {
            string folder = Terminal.NewFolder();
            Terminal.PointProgramAt(folder);
            File.WriteAllLines(Program.FileIni, new[] { "# comment", "EPDCom=COM3", "HttpListenerPort=8802", "DigitsAfterDecimal=" + digits, "UseCoefficients=" + useCoefficients });

            // ReadSettings is not public, so it is reached through reflection.
            Terminal.Call(typeof(Program), "ReadSettings");

            Assert.Equal("COM3", Program.EPDCom);
            Assert.Equal(expectedDigits, Program.DigitsAfterDecimal);
            Assert.Equal(expectedUseCoefficients, Program.UseCoefficients);
            Assert.Equal("default", Program.Unit);
            Assert.Matches(@"^http://[0-9.]+:8802/$", Program.HttpListenerAddress);
        }

        [Fact]
        public void DatabaseSettingsAreReadUnderTheNamesTheTableHolds()
        {
            var terminal = new Terminal();

            // Each Configure writes the row and then reads the table again. Uppercase "T" turns a
            // flag on and lowercase "t" does not; a timeout that is not a number gives 5.
            terminal.Configure("ClearDoseWhenReturn", "T");
            terminal.Configure("TimeSyncOnIssue", "T");
            terminal.Configure("ConnectionTimeout", "soon");
            terminal.Configure("AutomaticIssueDeissue", "t");
            terminal.Configure("ServerIP", "127.0.0.1:9");

            Assert.True(Program.ClearEPDOnDeissue);
            Assert.True(Program.WriteRealTimeClock);
            Assert.Equal(5, Program.ConnectionTimeout);
            Assert.False(Program.AutomaticIssueDeissue);
            Assert.Equal("http://127.0.0.1:9/", Program.HttpListenerAddress2);
        }

        [Fact]
        public void LanguageFilePairsTranslateTexts()
        {
            var terminal = new Terminal();
            // The folder path needs its trailing slash because the language name is appended to
            // it.
            Program.LanguageFolder = terminal.Folder + "/";
            // After the comment line, the lines pair up as text then translation. The matching
            // ignores case and the spaces around a line, and a final text with no partner stays as
            // it is.
            File.WriteAllLines(Path.Combine(terminal.Folder, "XX"), new[] { "# test language", "Lang test text", "Translated text", "  lang test other ", "Other translated", "Lang test last" });

            terminal.Configure("Language", "XX");

            Assert.Equal("Translated text", Program.Translate("LANG TEST TEXT"));
            Assert.Equal("Other translated", Program.Translate("Lang test other"));
            Assert.Equal("Lang test last", Program.Translate("Lang test last"));
            Assert.Equal("Lang test unknown", Program.Translate("Lang test unknown"));
        }

        [Fact]
        public void UpdateSettingReplacesTheLineThatIsReadOrAppendsOne()
        {
            string folder = Terminal.NewFolder();
            Terminal.PointProgramAt(folder);
            File.WriteAllLines(Program.FileIni, new[] { "# LocalKey=old", "LocalKey = old", "Unit=mSv" });

            // The third argument controls appending. HttpListenerPort is missing and is appended,
            // EPDCom is missing and is not. The spaced LocalKey line is rewritten, but the
            // commented one is left alone.
            WriteIniFile.UpdateSetting("LocalKey", "NEW", true);
            WriteIniFile.UpdateSetting("EPDCom", "COM4", false);
            WriteIniFile.UpdateSetting("HttpListenerPort", "8802", true);

            Assert.Equal(new[] { "# LocalKey=old", "LocalKey=NEW", "Unit=mSv", "HttpListenerPort=8802" }, File.ReadAllLines(Program.FileIni));
        }
    }
}
