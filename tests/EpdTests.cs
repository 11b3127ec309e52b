/*
 * Checks the dosimeter side of the terminal against the sample dosimeter file that Terminal lays
 * into a fresh folder. The tests read a task's thresholds from the database, then de-issue, issue
 * and disconnect a dosimeter, and make a reader port fail. Each test builds its own Terminal,
 * which points Program at a copied database and sets Program.EpdStack on that folder's dosimeter
 * file, so the tests share only Program's static state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DosiBase;
using DosiBase.Classes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class EpdTests
    {
        [Fact]
        public void TaskThresholdsAreReadByCode()
        {
            new Terminal();

            // AddTask inserts the values 1 to 16 in column order, so each threshold property must
            // come back with the number of its own column; two swapped columns would break the
            // array check below.
            tEPDsDeviceThresholds task = Terminal.AddTask();

            Assert.Equal(7, task.Id);
            Assert.Equal("Reactor building", task.Name);
            Assert.Equal(1, task.Priority);
            Assert.Equal("N", task.Type);
            Assert.Equal(new double?[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }, new[]
            {
                task.Hp10DoseAlarm, task.Hp07DoseAlarm, task.Hp10GDoseAlarm, task.Hp10NDoseAlarm, task.Hp10DoseWarning, task.Hp07DoseWarning,
                task.Hp10GDoseWarning, task.Hp10NDoseWarning, task.Hp10RateAlarm, task.Hp07RateAlarm, task.Hp10GRateAlarm, task.Hp10NRateAlarm,
                task.Hp10RateWarning, task.Hp07RateWarning, task.Hp10GRateWarning, task.Hp10NRateWarning
            });
            Assert.Equal(120, task.StayTime);
            // No row has the code "0", so the lookup gives null instead of a task.
            Assert.Null(EPDDeviceThreshold.ReadEpdDeviceThreshold("0"));
        }

        [Fact]
        public void DeIssueGivesTheDosesAndLeavesTheDosimeterReturnedAndOff()
        {
            var terminal = new Terminal();
            // Passing true sets both Issued and On in the copied sample, so the dosimeter starts
            // out as one that is being worn.
            terminal.LayDosimeter("Mk3BetaGammaEpd", true);
            var epd = new EPD(terminal.Dosimeter);
            epd.InitDevice();

            EPDValues values = epd.DeIssue();

            Assert.Equal(310245u, epd.DeviceID);
            // Doses are rounded to two decimals before they are compared, so small differences
            // past the second decimal do not fail the check.
            Assert.Equal(new[] { 12.75m, 14.1m, 0m }, new[] { values.Dose1, values.Dose2, values.Dose3 }.Select(d => decimal.Round(d, 2)));
            Assert.Equal(3.4m, decimal.Round(values.Dose1Peak, 2));
            Assert.Equal(new System.DateTime(2026, 12, 10, 9, 41, 15), values.Dose2PeakTimeUTC);
            // The third channel has a zero dose, and its peak time comes back as the fixed
            // earliest time checked here.
            Assert.Equal(new System.DateTime(1753, 1, 1), values.Dose3PeakTimeUTC);
            JObject dosimeter = terminal.ReadDosimeter();
            Assert.False((bool)dosimeter["Issued"]);
            Assert.False((bool)dosimeter["On"]);

            // Removing the file takes the dosimeter off the reader, so a second de-issue has no
            // device to read and throws.
            File.Delete(terminal.Dosimeter);
            Assert.Throws<EpdReaderException>(() => epd.DeIssue());
        }

        /// <summary>
        /// The dosimeter type decides the code that EPDType reports and the channels that get
        /// thresholds: three for the neutron type and two for the beta-gamma type.
        /// </summary>
        [Theory]
        [InlineData("Mk3NeutronEpd", "TruDoseMk3-N", new[] { "Default", "Three", "Four" })]
        [InlineData("Mk3BetaGammaEpd", "TruDoseMk3-BG", new[] { "Two", "Default" })]
        public void IssueWritesWearerTaskAndThresholdsAndLeavesTheDosimeterIssuedAndOn(string type, string code, string[] channels)
        {
            var terminal = new Terminal();
            terminal.LayDosimeter(type, false);
            var epd = new EPD(terminal.Dosimeter);
            epd.InitDevice();

            epd.Issue("1001", "Maintenance", "Unit 2", "Jane Roe", Terminal.AddTask());

            Assert.Equal(code, epd.EPDType);
            JObject dosimeter = terminal.ReadDosimeter();
            Assert.True((bool)dosimeter["Issued"]);
            Assert.True((bool)dosimeter["On"]);
            Assert.Equal(12, (int)dosimeter["IssueCount"]);
            Assert.Equal(new Dictionary<string, string> { ["Primary"] = "1001", ["Secondary"] = "Maintenance", ["Tertiary"] = "Unit 2", ["Name"] = "Jane Roe" },
                         dosimeter["WearerIds"].ToObject<Dictionary<string, string>>());
            Assert.Equal(new Dictionary<string, string> { ["TaskName"] = "Reactor building", ["TaskId"] = "7" }, dosimeter["TaskIds"].ToObject<Dictionary<string, string>>());
            Assert.Equal(channels.OrderBy(c => c), dosimeter["AlarmThresholds"].ToObject<Dictionary<string, JArray>>().Keys.OrderBy(c => c));
            // The Default channel takes the task's Hp10 values in the order dose alarm, dose
            // warning, rate alarm and rate warning, which AddTask sets to 1, 5, 9 and 13.
            Assert.Equal(new[] { 1f, 5f, 9f, 13f }, dosimeter["AlarmThresholds"]["Default"].Select(t => (float)t["Value"]));
            Assert.Equal(0, (float)dosimeter["Channels"]["Default"]["Dose"]);
            Assert.Equal(18, (int)dosimeter["EventLog"].Last["EventId"]);
        }

        [Fact]
        public void TakingTheDosimeterAwayDisconnectsIt()
        {
            var terminal = new Terminal();
            terminal.LayDosimeter("Mk3BetaGammaEpd", false);
            var epd = new EPD(terminal.Dosimeter);
            epd.InitDevice();
            // InitDevice marks the shared stack as connected; the Terminal constructor built that
            // stack on this same file.
            Assert.True(Program.EpdStack.EpdConnected);

            File.Delete(terminal.Dosimeter);
            // After the file is gone, a status read is enough to mark the stack as disconnected.
            epd.GetStatus();

            Assert.False(Program.EpdStack.EpdConnected);
            var error = Assert.Throws<EpdReaderException>(() => epd.InitDevice());
            Assert.StartsWith("EPD not found!", error.Message);
            // With the stack present, a new EPD on the missing file does not throw and reports
            // device ID 0.
            Assert.Equal(0u, new EPD(terminal.Dosimeter).DeviceID);
            Assert.False(Program.EpdStack.EpdConnected);
        }

        [Fact]
        public void AReaderPortThatIsMissingGivesEpdReaderException()
        {
            var terminal = new Terminal();
            // With no stack, the EPD constructor has to open its own reader port, here on a path
            // whose folder does not exist. It fails and leaves the stack null.
            Program.EpdStack = null;

            var error = Assert.Throws<EpdReaderException>(() => new EPD(Path.Combine(terminal.Folder, "missing", "dosimeter.json")));

            Assert.StartsWith("EPD adapter could not be found.", error.Message);
            Assert.Null(Program.EpdStack);
        }
    }
}
