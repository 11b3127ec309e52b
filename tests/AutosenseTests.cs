/*
 * Exercises the Autosense screen end to end, with its autosense loop running. Each test builds a
 * fresh Terminal, may start the TerminalServer program and change configuration, and lays a
 * dosimeter file for the reader. It then works the screen inside OnScreen, polling with PumpUntil
 * until labels or panels reach the expected state, since the loop runs on its own thread. After
 * the screen closes, it checks the database rows, the dosimeter file and the command lines the
 * server printed. Server checks depend on the server program printing each command as "CMD {json}"
 * and on the answers it builds from its wearers file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DosiBase;
using DosiBase.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.Terminal;

namespace Tests
{
    /// <summary>
    /// The main screen's jobs, with its autosense loop running as Program.Main starts it.
    /// </summary>
    public class AutosenseTests
    {
        /// <summary>
        /// Looks a control up by its field name on the form, so a renamed designer field breaks
        /// these tests at run time, not at compile time.
        /// </summary>
        private static Label Label(Autosense form, string name) => Get<Label>(form, name);

        /// <summary>
        /// WinForms gives Visible as true only when the control and all its parents are shown, so a
        /// hidden parent panel also reads as not shown.
        /// </summary>
        private static bool Shows(Autosense form, string control) => Get<Control>(form, control).Visible;

        [Fact]
        public void AutosenseAsksForADosimeterFindsOneAndNoticesItTakenAway()
        {
            var terminal = new Terminal();

            // The closure runs while the form is up; every assertion that needs the live screen
            // must stay inside it.
            terminal.OnScreen(form =>
            {
                PumpUntil(() => Label(form, "lStatus").Text == "Please, locate dosimeter... " && Shows(form, "panelEPD"));

                // A dosimeter that is not issued makes the loop start an issue, which hides
                // panelEPD.
                terminal.LayDosimeter("Mk3GammaEpd", false);
                PumpUntil(() => Label(form, "lStatus").Text.StartsWith("Issuing dosimeter: 310245"));
                Assert.False(Shows(form, "panelEPD"));

                // Deleting the dosimeter file is how the tests take the dosimeter off the reader;
                // the status must fall back to asking for one.
                File.Delete(terminal.Dosimeter);
                PumpUntil(() => Label(form, "lStatus").Text == "Please, locate dosimeter... ");
            });

            // The find is also written to tLog, so it can still be checked after the screen has
            // closed.
            Assert.Contains("Found dosimeter 310245", Rows("SELECT value FROM tLog"));
        }

        [Fact]
        public void ReturnDeissuesStoresShowsAndReportsTheDoses()
        {
            var terminal = new Terminal();
            // The server is stopped only after OnScreen returns, so that it can answer the Deissue
            // sent during the return.
            var server = terminal.StartServer();
            terminal.Configure("ProfileReadOnDeIssue", "T");
            terminal.Configure("ClearDoseWhenReturn", "T");
            terminal.Configure("GetEPDCalibrationDUEDate", "T");
            terminal.LayDosimeter("Mk3BetaGammaEpd", true);

            string printed = Printed(() => terminal.OnScreen(form =>
            {
                PumpUntil(() => Label(form, "lStatus").Text == "Take your dosimeter");

                Assert.Equal("(mSv)", Label(form, "lblUnitDose").Text);
                Assert.Equal("(mSv)/h", Label(form, "lblUnitDosePeak").Text);
                // Expected values are formatted with the current culture's N3, so the test holds
                // whatever decimal separator the machine uses (12.750 under en-US).
                Assert.Equal(12.75m.ToString("N3"), Label(form, "lDose1Result1").Text);
                Assert.Equal(3.4m.ToString("N3"), Label(form, "lDose1Result2").Text);
                Assert.Equal(14.1m.ToString("N3"), Label(form, "lDose2Result1").Text);
                Assert.Equal("310245", Label(form, "lResultDosimeter").Text);
                // The server answers "an unknown wearer" because its card-per-dosimeter map is
                // filled only by Issue2, and this dosimeter was laid as already issued, so no
                // Issue2 reached this server run; 12.75 is the Dose1 value the terminal sent.
                Assert.Equal("an unknown wearer returned dosimeter 310245 with Hp(10) 12.75", Label(form, "IMessageBox").Text);
            }));
            server.Stop();

            JObject dosimeter = terminal.ReadDosimeter();
            Assert.False((bool)dosimeter["Issued"]);
            Assert.False((bool)dosimeter["On"]);
            // The dose is zero in the file because ClearDoseWhenReturn is set to T above.
            Assert.Equal(0, (float)dosimeter["Channels"]["Default"]["Dose"]);
            // Concatenating with '' makes SQLite give the status as text; each row reads as its
            // columns joined by "|".
            Assert.Equal(new[] { "310245|D|11" }, Rows("SELECT Did, Status || '', IssueCount FROM tEPDsIssue"));
            // Rounding to two places keeps a float Hp07 value from failing the exact comparison
            // with 14.1.
            Assert.Equal(new[] { "1|12.75|14.1" }, Rows("SELECT DIid, Hp10Dose, round(Hp07Dose, 2) FROM tEPDsDoses"));
            Assert.Equal(new[] { "1|1|6.5" }, Rows("SELECT DIid, Id, Value FROM tProfileDose"));
            Assert.Equal(new[] { "1|2|Rate warning" }, Rows("SELECT DIid, Id, EventDecoded FROM tDoseProfileEvent"));
            // The 5 is the RelaySeconds that the server puts in its Deissue answer, taken from its
            // wearers file.
            Assert.Contains("Relay 5", Rows("SELECT value FROM tLog"));
            Assert.Contains("Deissue {", printed);
            Assert.Contains("\"EPDType\":\"TruDoseMk3-BG\"", printed);
            // The due date reaches the Deissue data only because GetEPDCalibrationDUEDate is set
            // to T above.
            Assert.Contains("\"CalibrationDUEDate\":\"2027.03.14\"", printed);
        }

        [Fact]
        public void AReturnWhoseDosesCannotBeReadStoresNothingAndTheTerminalGoesOn()
        {
            var terminal = new Terminal();
            terminal.LayDosimeter("Mk3BetaGammaEpd", true);
            JObject dosimeter = terminal.ReadDosimeter();
            // Clearing the default channel leaves no doses to read, so the return has to fail.
            dosimeter["Channels"]["Default"] = null;
            File.WriteAllText(terminal.Dosimeter, dosimeter.ToString());

            terminal.OnScreen(form =>
            {
                PumpUntil(() => Rows("SELECT value FROM tLog").Contains("Error Doses could not be read from dosimeter 310245"));
                // A failed read must leave the dosimeter issued and add no tEPDsIssue row.
                Assert.True((bool)terminal.ReadDosimeter()["Issued"]);
                File.Delete(terminal.Dosimeter);
                PumpUntil(() => Label(form, "lStatus").Text == "Please, locate dosimeter... ");
            });

            Assert.Empty(Rows("SELECT * FROM tEPDsIssue"));
        }

        [Fact]
        public void IssueWritesTheChosenTaskStoresAndReportsItAndCancelIsReported()
        {
            var terminal = new Terminal();
            var server = terminal.StartServer();
            AddTask();
            terminal.LayDosimeter("Mk3BetaGammaEpd", false);

            string printed = Printed(() => terminal.OnScreen(form =>
            {
                // The ID card step ends here under Mono; Issue1's answer would set these fields.
                PumpUntil(() => Label(form, "lStatus").Text.StartsWith("Issuing dosimeter: 310245"));
                // These fields are set by hand, in place of the Issue1 answer, before the issue
                // panel is shown.
                Set(form, "ComValue", "0004512345");
                Set(form, "WearerName", "Jane Roe");
                Set(form, "WearerPrimaryID", "1001");
                Set(form, "WearerID2", "Maintenance");
                Set(form, "WearerID3", "Unit 2");
                Call(form, "FillThreshold", "RB-01,0");
                // Shows the issue panel directly; the list must then hold the placeholder "-" and
                // the task that AddTask put in.
                Autosense.SetPanel(Get<Panel>(form, "panelIssue"), 'I');
                ListView tasks = Get<ListView>(form, "lvDeviceAlarmThreshold");
                Assert.Equal(new[] { "-", "Reactor building" }, tasks.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Selecting the task and clearing the placeholder makes OK issue with that task.
                tasks.Items[0].Selected = false;
                tasks.Items[1].Selected = true;

                Call(form, "bOK_Click", null, EventArgs.Empty);

                Assert.Equal("Take your dosimeter", Label(form, "lStatus").Text);
                // The server builds this name from its wearers file for the card sent with Issue2;
                // a card that is not there would read as "ID card 0004512345".
                Assert.Equal("Dosimeter 310245 issued to Jane Roe", Label(form, "IMessageBox").Text);

                Call(form, "bCancel_Click", null, EventArgs.Empty);
                Assert.Equal("Issuing of the dosimeter has been cancelled", Label(form, "lStatus").Text);
            }));
            server.Stop();

            JObject dosimeter = terminal.ReadDosimeter();
            Assert.True((bool)dosimeter["Issued"]);
            Assert.Equal("Jane Roe", (string)dosimeter["WearerIds"]["Name"]);
            Assert.Equal("Reactor building", (string)dosimeter["TaskIds"]["TaskName"]);
            Assert.Equal(2f, (float)dosimeter["AlarmThresholds"]["Two"][0]["Value"]);
            // Cid comes from WearerPrimaryID 1001 and the threshold id from the RB-01 given to
            // FillThreshold, which shows that both were stored.
            Assert.Equal(new[] { "1001|310245|I|RB-01" }, Rows("SELECT Cid, Did, Status || '', EPDDeviceThresholdId || '' FROM tEPDsIssue"));
            Assert.Contains("Issue2 {", printed);
            // Cancel is reported as a command whose Operation is IssueCancel; the server prints it
            // but answers with an empty object.
            Assert.Contains("\"Operation\":\"IssueCancel\"", printed);
        }

        [Theory]
        [InlineData(true, "bIssue_Click", "Dosimeter is already issued")]
        [InlineData(false, "bDeIssue_Click", "Dosimeter is not issued")]
        public void ManualModeRefusesTheWrongOperation(bool issued, string pick, string refusal)
        {
            var terminal = new Terminal();
            // With automatic issue off, the loop offers panelSelectOperation instead of issuing or
            // returning on its own.
            terminal.Configure("AutomaticIssueDeissue", "F");
            terminal.LayDosimeter("Mk3BetaGammaEpd", issued);

            terminal.OnScreen(form =>
            {
                PumpUntil(() => Shows(form, "panelSelectOperation"));
                Call(form, pick, null, EventArgs.Empty);
                PumpUntil(() => Label(form, "lStatus").Text == refusal);
            });

            // A refused operation must leave both the dosimeter's Issued flag and the issue table
            // unchanged.
            Assert.Equal(issued, (bool)terminal.ReadDosimeter()["Issued"]);
            Assert.Empty(Rows("SELECT * FROM tEPDsIssue"));
        }

        [Fact]
        public void RemoteCommandsReachTheTablesTheSettingsAndTheScreen()
        {
            var terminal = new Terminal();

            terminal.OnScreen(form =>
            {
                // Posts a single form field to the terminal's own listener and gives back the text
                // it answers.
                Func<string, string, string> post = (field, value) => PostToListener(new Dictionary<string, string> { [field] = value });

                Assert.Contains("TerminalName", JArray.Parse(post("GetTableData", "tConfiguration")).Select(row => (string)row["Name"]));
                // An unknown table answers the command name followed by =-1.
                Assert.Equal("GetTableData=-1", post("GetTableData", "tNothing"));
                Assert.Equal("tLog Deleted", post("DeleteTableData", "tLog"));
                // The listener refuses to delete tConfiguration with the same =-1 answer.
                Assert.Equal("DeleteTableData=-1", post("DeleteTableData", "tConfiguration"));

                PostToListener(new Dictionary<string, string>
                {
                    ["PostTable"] = "tConfiguration",
                    ["PostTableData"] = "[{\"RefID\":11,\"Name\":\"TerminalName\",\"Type\":\"T\",\"Value\":\"Gate 7+\"},{\"RefID\":16,\"Name\":\"PIN\",\"Type\":\"T\",\"Value\":\"99\"}]"
                });
                // Only the two posted rows remain, so PostTable replaces the table's contents, and
                // the new values also reach Program's settings.
                Assert.Equal(new[] { "TerminalName|Gate 7+", "PIN|99" }, Rows("SELECT Name, Value FROM tConfiguration"));
                Assert.Equal("Gate 7+", Program.TerminalName);
                Assert.Equal("99", Program.PIN);
                // Malformed JSON gives PostTable=-1, and the row count after it shows the table
                // kept the two rows posted before.
                Assert.Equal("PostTable=-1", PostToListener(new Dictionary<string, string> { ["PostTable"] = "tConfiguration", ["PostTableData"] = "[{\"Name\":" }));
                Assert.Equal(2, Rows("SELECT * FROM tConfiguration").Count);

                post("Status", "Disable");
                PumpUntil(() => Shows(form, "panelDisabled") && Label(form, "lStatus").Text == "Terminal is disabled");
                post("Status", "Enable");
                PumpUntil(() => !Shows(form, "panelDisabled"));

                // The relay time shows up in tLog as "Relay 3" after the screen closes.
                post("Relay", "3");
                PostToListener(new Dictionary<string, string> { ["TimeSync"] = "1", ["year"] = "2026", ["month"] = "12", ["day"] = "13", ["hour"] = "10", ["minute"] = "20", ["second"] = "30" });
                // Between them, the TimeSync with full date fields and the one without must leave
                // both the success line and the error line in tLog.
                Assert.Equal("Ok", post("TimeSync", "1"));

                // While the reader is empty, each pass of the loop clears the message box.
                terminal.LayDosimeter("Mk3BetaGammaEpd", false);
                PumpUntil(() => Label(form, "lStatus").Text.StartsWith("Issuing dosimeter: 310245"));
                post("Message", "Hello there");
                Assert.Equal("Hello there", Label(form, "IMessageBox").Text);

                // A value other than restart or off closes the screen without the shutdown command.
                Assert.Equal("Ok", post("Shutdown", "now"));
                // The screen counts as closed only when both the loop thread and the HTTP listener
                // have stopped.
                PumpUntil(() => !Get<Thread>(form, "_autosenseThread").IsAlive && !Get<HttpListener>(form, "_httpListener").IsListening);
            });

            Assert.Contains("Relay 3", Rows("SELECT value FROM tLog"));
            Assert.Contains("System time updated successfully.", Rows("SELECT value FROM tLog"));
            Assert.Contains("Time syncronisation error", Rows("SELECT value FROM tLog"));
        }

        [Fact]
        public void WithNoServerTheTerminalGoesOfflineUntilTheNextRequestToItsListener()
        {
            var terminal = new Terminal();
            // No server is started, so the terminal's requests during the return fail and it shows
            // itself offline.
            terminal.LayDosimeter("Mk3BetaGammaEpd", true);

            terminal.OnScreen(form =>
            {
                PumpUntil(() => Label(form, "lStatus").Text == "Take your dosimeter");
                PumpUntil(() => Shows(form, "pictureOffline") && !Shows(form, "pictureOnline"));

                // Any request to the terminal's listener brings it back online and logs "Set
                // Online".
                PostToListener(new Dictionary<string, string> { ["Message"] = "Back" });
                PumpUntil(() => Shows(form, "pictureOnline") && !Shows(form, "pictureOffline"));
            });

            Assert.Contains("Set Online", Rows("SELECT value FROM tLog"));
        }

        [Fact]
        public void SignOutNeedsThePin()
        {
            var terminal = new Terminal();
            terminal.Configure("PIN", "4321");

            terminal.OnScreen(form =>
            {
                foreach (string pin in new[] { "1111", "4321" })
                {
                    // Each dialog is answered while the sign-out click runs; the wrong PIN 1111
                    // keeps the form shown and the right one 4321 hides it.
                    AnswerDialogs(dialog =>
                    {
                        Get<TextBox>(dialog, "tbPIN").Text = pin;
                        Get<Button>(dialog, "bOK").PerformClick();
                    }, () => Call(form, "btnSignOut_Click", null, EventArgs.Empty));
                    Assert.Equal(pin == "1111", form.Visible);
                }
            });
        }

        [Fact]
        public void EventsAreLoggedAndShownWithTheClockAndTheVersion()
        {
            var terminal = new Terminal();
            // With ShowLog set to T the log box is shown and gets the same lines that go to tLog.
            terminal.Configure("ShowLog", "T");

            terminal.OnScreen(form =>
            {
                PumpUntil(() => Get<TextBox>(form, "tbLog").Text.Contains("!Program.EpdStack.EpdConnected"));
                Assert.True(Shows(form, "tbLog"));
                Assert.Equal("v.:" + Program.PRODUCT_VERSION, Label(form, "lVersion").Text);
                Assert.Equal("DosiBase Terminal " + Program.PRODUCT_VERSION, form.Text);
                // The clock label must show time as hh:mm:ss, such as 10:20:30.
                PumpUntil(() => System.Text.RegularExpressions.Regex.IsMatch(Label(form, "lTime").Text, @"^\d\d:\d\d:\d\d$"));
            });

            Assert.Contains("!Program.EpdStack.EpdConnected", Rows("SELECT value FROM tLog"));
        }
    }
}
