/*
 * Runs a full-screen dosimeter terminal. A worker thread calls Job every 200 ms while `free` is
 * true. Job reads the dosimeter in the reader, decodes its status flags, and either de-issues it
 * or starts an issue. De-issue shows the doses, posts them to the host web service, stores them in
 * SQLite and pulses the relay. Issue reads an ID card from a serial port, asks the host for
 * approval and fills the task list; bOK_Click or bCancel_Click then finishes it on the UI thread.
 * LastEpd keeps a dosimeter left in the reader from being handled twice. An HttpListener loop,
 * started from the constructor, runs host commands and sets Online back to true.
 */
using Dapper;
using DosiBase.Classes;
using DosiBase.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.IO.Ports;
using System.Runtime.InteropServices;
using Timer = System.Timers.Timer;





namespace DosiBase.Forms
{
    public partial class Autosense : Form
    {
        /// <summary>
        /// Newest-first copy of the log shown in tbLog. It is changed only under LogLock and is cut
        /// to LogSize entries after every insert.
        /// </summary>
        List<string> Log = new List<string>();
        readonly object LogLock = new object();
        /// <summary>
        /// Upper bound on kept log lines; when a new line makes 1001 entries, the oldest one is
        /// dropped by the Take in Logging.
        /// </summary>
        int LogSize = 1000;
        /// <summary>
        /// Set by the HTTP "Shutdown" command so that Autosense_FormClosing closes without showing
        /// the PIN dialog.
        /// </summary>
        bool Shutdown;

        /// <summary>
        /// Set by Autosense_FormClosing once closing is confirmed; Autosensing reads it only
        /// between jobs.
        /// </summary>
        bool Exiting;

        /// <summary>
        /// Logging compares each message with this one. A message logged repeatedly, such as the
        /// not-connected line written every 200 ms while the reader is empty, then keeps a single
        /// top line with a fresh time.
        /// </summary>
        string LastLogMessage = "";

        /// <summary>
        /// Device ID of the dosimeter handled most recently; 0 means none. Job runs the issue or
        /// de-issue pass only when the connected ID differs from this, so a dosimeter left in the
        /// reader is processed once. The value is reset to 0 when the dosimeter is gone or its init
        /// fails.
        /// </summary>
        uint LastEpd;

        /// <summary>
        /// Handshake between the worker loop and the handlers: Autosensing calls Job only while
        /// this is true. Job clears it for the duration of one pass, and every exit path of Job, as
        /// well as the two issue buttons, sets it back.
        /// </summary>
        bool free = true;
        private Thread _autosenseThread;
        /// <summary>
        /// Switched by the HTTP "Status" field ("Disable"/"Enable"); while false, each Job pass
        /// shows only the disabled panel.
        /// </summary>
        private bool TerminalEnabled = true;
        /// <summary>
        /// Empty while the choice is pending, "I" or "D" once bIssue_Click or bDeIssue_Click has
        /// run; Job waits on it when automatic issue/de-issue is off.
        /// </summary>
        private string Operation = "";

        /// <summary>
        /// Filled from the "command" form field by both HTTP request handlers, or set to null when
        /// that field is absent.
        /// </summary>
        string SystemStatus = "";

        /// <summary>
        /// Wearer data gathered during Job's issue pass (card value first, host reply over it) and
        /// written to the dosimeter later by bOK_Click.
        /// </summary>
        string WearerName = "";
        string WearerPrimaryID = "";
        string WearerID2 = "";
        string WearerID3 = "";

        /// <summary>
        /// Cleared whenever a host call returns the "0" failure sentinel, after which host calls
        /// are skipped. StartHttpListener sets it true again each time its request loop comes
        /// around.
        /// </summary>
        bool Online = true;

        /// <summary>
        /// Static, because it is written by the static serial DataReceived handler on the port's
        /// own thread; it holds the trimmed text of the last card read.
        /// </summary>
        private static string ComValue;
        /// <summary>
        /// Raised by SerialPort_DataReceived; Job's issue pass polls it in 100 ms steps.
        /// </summary>
        private static bool isValueReceived = false;

        /// <summary>
        /// One-shot timer that switches the relay off; Relay disposes any previous one first, so at
        /// most one is pending.
        /// </summary>
        private Timer timerRelay;

        /// <summary>
        /// Builds the controls first, because the listener and the label updates below use them.
        /// </summary>
        public Autosense()
        {
            InitializeComponent();
            // StartHttpListener is async void and runs synchronously up to its first await, so the
            // listener is already listening when the constructor returns. The rest of its loop
            // resumes on the UI thread's synchronization context, which exists once controls have
            // been created.
            StartHttpListener();
            tbLog.Visible = Program.ShowLog;
            // Shows the configured EPD port next to the translated start-up text, for example
            // "...initializing... COM3".
            lStatus.Text = Program.Translate(lStatus.Text) + " " + Program.EPDCom;
        }
        private void Autosense_Load(object sender, EventArgs e)
        {
            
            // Trim drops the joining space when the version string is empty.
            Text = (Program.PRODUCT_NAME + " " + Program.PRODUCT_VERSION).Trim();
            // Unit labels are filled once at load; a Unit changed later by a configuration import
            // does not update them here.
            UpdateUnits();
            btnSignOut.Text = Program.Translate(btnSignOut.Text);
            CreateHandles(this);
            // The worker is created only after CreateHandles, so its InvokeRequired checks see
            // real window handles. It runs in a single-threaded apartment.
            _autosenseThread = new Thread(Autosensing);
            _autosenseThread.SetApartmentState(ApartmentState.STA);
            _autosenseThread.Start();
            lVersion.Text = "v.:" + Program.PRODUCT_VERSION;
        }

        /// <summary>
        /// Makes the windows of control and all its children on this (the UI) thread, so that the
        /// autosense thread's InvokeRequired holds for hidden panels under Mono too.
        /// </summary>
        private static void CreateHandles(Control control)
        {
            // Reading Handle forces the window to be created on the calling thread; the value
            // itself is not needed.
            IntPtr handle = control.Handle;
            foreach (Control child in control.Controls)
            {
                CreateHandles(child);
            }
        }
        /// <summary>
        /// Body of the worker thread; it never returns except through the Exiting branch. An
        /// exception thrown by Job is logged and free is restored, so the next 200 ms tick simply
        /// tries again. While Job is blocked (waiting for an operation choice or a card), no new
        /// Job starts.
        /// </summary>
        private void Autosensing()
        {
            while (true)
            {
                if (free)
                {
                    // Checked only while free is true; Autosense_FormClosing also aborts this
                    // thread directly, so shutdown does not depend on reaching this point.
                    if (Exiting)
                    {
                        _autosenseThread.Abort();
                        Program.EpdStack.CloseEPD();
                        return;
                    }

                    try
                    {
                        Job();
                    }
                    catch (Exception e)
                    {
                        Logging("Error " + e.Message);
                        // Job may have cleared free before throwing; without this reset the loop
                        // would stop calling Job for good.
                        free = true;
                    }
                }

                // Polling period of the whole terminal, including EPD detection and status
                // pictograms.
                Thread.Sleep(200);
            }

        }

      

        /// <summary>
        /// One pass of the terminal state machine. It updates the online pictogram, honours the
        /// disabled state, opens the EPD and checks the connection. A device ID different from
        /// LastEpd then drives a full issue or de-issue; otherwise the pass ends with free set
        /// again. The issue branch ends with the task panel shown and free set, so the OK/Cancel
        /// handlers complete the issue while later passes skip this dosimeter.
        /// </summary>
        private void Job()
        {
            
            // Stays null unless calibration-due reading is switched on; it is then sent to the
            // host as an empty string.
            DateTime? CalDueDate = null;
            // Exactly one of the two header pictograms is visible, matching Online as it stands at
            // the start of the pass.
            if (Online)
            {
                SetPictogram(pictureOnline, true);
                SetPictogram(pictureOffline, false);
            }
            else
            {
                SetPictogram(pictureOnline, false);
                SetPictogram(pictureOffline, true);
            }

            // Returns without touching free (still true), so every 200 ms pass re-applies this
            // disabled view until the HTTP "Enable" status arrives.
            if (!TerminalEnabled)
            {
                SetStatus(lStatus, Program.Translate("Terminal is disabled"), Color.Gray);
                SetPanel(panelDeissue, '0');
                SetPanel(panelIssue, '0');
                SetPanel(panelSelectOperation, '0');
                SetPanel(panelIDCard, '0');
                SetPanel(panelEPD, '0');
                SetPanel(panelDisabled, '1');
                return;
            }
                

            // From here on every return path sets free back to true; the worker loop starts no new
            // Job until it does.
            free = false;
            EPD EPD;
            try
            {
                // Any failure here ends the pass quietly through the catch below, and the loop
                // retries 200 ms later.
                EPD = new EPD(Program.EPDCom);
                // Runs an early init only when nothing has been handled yet (LastEpd 0) and the
                // device reports a non-zero ID. For example, start-up with device 12345 present
                // gives 12345 != 0 and LastEpd == 0, so InitDevice runs.
                if (EPD.DeviceID != LastEpd && LastEpd == 0)
                {
                    
                    Logging("InitDevice");
                    EPD.InitDevice();
                }
                    
            }
            catch
            {
                free = true;
                return;
            }

            // With no dosimeter in the reader, every panel but the "locate dosimeter" picture is
            // hidden and the message box is cleared.
            if (!Program.EpdStack.EpdConnected)
            {
                SetStatus(lStatus, Program.Translate("Please, locate dosimeter") + "... ", Color.SteelBlue);
                SetStatus(IMessageBox, "");

                SetPanel(panelDeissue, '0');
                SetPanel(panelIssue, '0');
                SetPanel(panelSelectOperation, '0');
                SetPanel(panelIDCard, '0');
                SetPanel(panelDisabled, '0');
                SetPanel(panelEPD, '1');
                Logging("!Program.EpdStack.EpdConnected");

                // Reset so that the next dosimeter placed in the reader, even the same one put
                // back, gets a full pass.
                LastEpd = 0;
                free = true;
                return;
            }

            // Init runs on every pass once connected; a failure resets LastEpd so the device is
            // treated as new next time.
            try
            {
                EPD.InitDevice();
                if(Program.GetEPDCalibrationDUEDate)
                    CalDueDate = EPD.CalDueDate();
            }
            catch
            {
                LastEpd = 0;
                free = true;
                return;
            }

            


            // Only a dosimeter not yet handled since it was put in gets this pass; for the same
            // ID, Job drops through to the final free = true.
            if (EPD.DeviceID != LastEpd)
            {
                SetPanel(panelEPD, '0');
                SetStatus(lStatus, Program.Translate("Found dosimeter") + ": " + EPD.DeviceID.ToString(), Color.SteelBlue);
                LastEpd = EPD.DeviceID;
                // Status, fault and alarm flags plus the event log are read once and used for both
                // the decoded dictionaries and the host message.
                var Status = EPD.GetStatus();
                var EventLog = EPD.ReadEventLog();
                // Defaults to now; it is overwritten by the UTC time of each event with ID 18, so
                // the last such event in log order wins. It becomes the start time for the profile
                // read during de-issue.
                DateTime Time= DateTime.Now; 
                foreach (var Event in EventLog) 
                {
                    
                    if (Event.EventId == 18)
                    {
                        Time = Event.Time.Utc;
                    }
                }
                    

                // The operating flags are kept for the issued/not-issued decision below, not only
                // for reporting.
                Reader3Managed.Common.OperatingStatusFlags OperatingStatus = Status.OperatingStatus;
                Logging("Found dosimeter " + EPD.DeviceID.ToString());

                // Each set flag becomes a name → "1" entry, and flags that are clear are left out.
                // The dictionary is sent to the host as "Status", so a host sees, for example,
                // {"EpdIssued":"1","TelemetryOn":"1"}.
                Dictionary<string, string> StatusDecoded = new Dictionary<string, string>();
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.None) != 0)
                {
                    StatusDecoded.Add("None", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.EpdOn) != 0)
                {
                    StatusDecoded.Add("EpdOn ", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.EpdIssued) != 0)
                {
                    StatusDecoded.Add("EpdIssued", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.DetectorTestRequested) != 0)
                {
                    StatusDecoded.Add("DetectorTestRequested", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.DetectorTestPassed) != 0)
                {
                    StatusDecoded.Add("DetectorTestPassed", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.TelemetryOn) != 0)
                {
                    StatusDecoded.Add("TelemetryOn", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.TelemetryConnected) != 0)
                {
                    StatusDecoded.Add("TelemetryConnected", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.CalibrationDue) != 0)
                {
                    StatusDecoded.Add("CalibrationDue", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.CalibrationInProgress) != 0)
                {
                    StatusDecoded.Add("CalibrationInProgress", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.GainAdjustable) != 0)
                {
                    StatusDecoded.Add("GainAdjustable", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.GainAdjusted) != 0)
                {
                    StatusDecoded.Add("GainAdjusted", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.ReducedRateOverrange) != 0)
                {
                    StatusDecoded.Add("ReducedRateOverrange", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.DoseWriteEnabled) != 0)
                {
                    StatusDecoded.Add("DoseWriteEnabled", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.ClearOnOnEnabled) != 0)
                {
                    StatusDecoded.Add("ClearOnOnEnabled", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.Golden) != 0)
                {
                    StatusDecoded.Add("Golden", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.ProtectedSession) != 0)
                {
                    StatusDecoded.Add("ProtectedSession", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.ResponderEnabled) != 0)
                {
                    StatusDecoded.Add("ResponderEnabled", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.ResponderTriggered) != 0)
                {
                    StatusDecoded.Add("ResponderTriggered", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.AlkalineFitted) != 0)
                {
                    StatusDecoded.Add("AlkalineFitted", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.DeepSleep) != 0)
                {
                    StatusDecoded.Add("DeepSleep", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.CovertMode) != 0)
                {
                    StatusDecoded.Add("CovertMode", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.PulsedModeEnabled) != 0)
                {
                    StatusDecoded.Add("PulsedModeEnabled", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.PulsedModeActive) != 0)
                {
                    StatusDecoded.Add("PulsedModeActive", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.PulsedModeIndustrial) != 0)
                {
                    StatusDecoded.Add("PulsedModeIndustrial", "1");
                }
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.ManufacturerLockoutActive) != 0)
                {
                    StatusDecoded.Add("ManufacturerLockoutActive", "1");
                }







                // Fault flags are decoded the same way and sent to the host as "Fault".
                Reader3Managed.Common.FaultStatusFlags FaultStatus = Status.FaultStatus;

                Dictionary<string, string> FaultDecoded = new Dictionary<string, string>();

                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.None) != 0)
                {
                    FaultDecoded.Add("None", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.NotInitialized) != 0)
                {
                    FaultDecoded.Add("NotInitialized", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.BadThreshold) != 0)
                {
                    FaultDecoded.Add("BadThreshold", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.BadSensitivities) != 0)
                {
                    FaultDecoded.Add("BadSensitivities", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.DetectorTestFail) != 0)
                {
                    FaultDecoded.Add("DetectorTestFail", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.NotCalibrated) != 0)
                {
                    FaultDecoded.Add("NotCalibrated", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.EepromFailure) != 0)
                {
                    FaultDecoded.Add("EepromFailure", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.ErrorLogged) != 0)
                {
                    FaultDecoded.Add("ErrorLogged", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.EpdFaulty) != 0)
                {
                    FaultDecoded.Add("EpdFaulty", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.TimeInvalid) != 0)
                {
                    FaultDecoded.Add("TimeInvalid", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.EarlyCommsTermination) != 0)
                {
                    FaultDecoded.Add("EarlyCommsTermination", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.SounderFailure) != 0)
                {
                    FaultDecoded.Add("SounderFailure", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.ResetWhileIssued) != 0)
                {
                    FaultDecoded.Add("ResetWhileIssued", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.DisabledBySystem) != 0)
                {
                    FaultDecoded.Add("DisabledBySystem", "1");
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.RadioFail) != 0)
                {
                    FaultDecoded.Add("RadioFail", "1"); 
                }
                if ((FaultStatus & Reader3Managed.Common.FaultStatusFlags.BatteryCritical) != 0)
                {
                    FaultDecoded.Add("BatteryCritical", "1");
                }

                // Alarm flags are decoded the same way and sent to the host as "Alarm".
                Reader3Managed.Common.AlarmStatusFlags AlarmStatus = Status.AlarmStatus;
                Dictionary<string, string> AlarmDecoded = new Dictionary<string, string>();
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.None) != 0)
                {
                    AlarmDecoded.Add("None", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.DoseWarning) != 0)
                {
                    AlarmDecoded.Add("DoseWarning", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.DoseAlarm) != 0)
                {
                    AlarmDecoded.Add("DoseAlarm ", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.DoseOverrange) != 0)
                {
                    AlarmDecoded.Add("DoseOverrange ", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.TotalDoseOverrange) != 0)
                {
                    AlarmDecoded.Add("TotalDoseOverrange ", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.RateWarning) != 0)
                {
                    AlarmDecoded.Add("RateWarning", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.RateAlarm) != 0)
                {
                    AlarmDecoded.Add("RateAlarm", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.RateOverrange) != 0)
                {
                    AlarmDecoded.Add("RateOverrange", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.PulseOverrange) != 0)
                {
                    AlarmDecoded.Add("PulseOverrange", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.LatchedRateWarning) != 0)
                {
                    AlarmDecoded.Add("LatchedRateWarning", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.LatchedRateAlarm) != 0)
                {
                    AlarmDecoded.Add("LatchedRateAlarm", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.LatchedRateOverrange) != 0)
                {
                    AlarmDecoded.Add("LatchedRateOverrange", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.LatchedPulseOverrange) != 0)
                {
                    AlarmDecoded.Add("LatchedPulseOverrange", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.StayTimeExceeded) != 0)
                {
                    AlarmDecoded.Add("StayTimeExceeded", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.ReturnForRead) != 0)
                {
                    AlarmDecoded.Add("ReturnForRead", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.AbuseAlarm) != 0)
                {
                    AlarmDecoded.Add("AbuseAlarm", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.LowBattery) != 0)
                {
                    AlarmDecoded.Add("LowBattery", "1");
                }
                if ((AlarmStatus & Reader3Managed.Common.AlarmStatusFlags.TelemetryAlert) != 0)
                {
                    AlarmDecoded.Add("TelemetryAlert", "1");
                }


                // Reset first, so a choice left over from an earlier dosimeter cannot skip the
                // prompt.
                Operation = "";
                if (!Program.AutomaticIssueDeissue)
                {
                    SetStatus(lStatus, Program.Translate("Please, select operation") + "... ", Color.SteelBlue);
                    SetPanel(panelSelectOperation, 'I');
                    // Blocks the worker thread in 100 ms steps with no timeout until a button sets
                    // Operation. free stays false meanwhile, so no other dosimeter is looked at.
                    while (Operation == "")
                    {
                        Thread.Sleep(100);
                    }
                }

                // An issued dosimeter goes down the de-issue path; otherwise the issue path runs.
                if ((OperatingStatus & Reader3Managed.Common.OperatingStatusFlags.EpdIssued) != 0)
                {
                    // Default relay time for a return; a numeric "Relay" field in the host's reply
                    // replaces it.
                    var RelayTime = Program.RelayAfterDeIssue;
                    // In manual mode a "Take" choice on an issued dosimeter is refused. LastEpd
                    // stays set, so this dosimeter is not offered again until it leaves the
                    // reader.
                    if (!Program.AutomaticIssueDeissue && Operation != "D")
                    {
                        SetStatus(lStatus, Program.Translate("Dosimeter is already issued"), Color.Orange);
                        MessageToServer(EPD.DeviceID.ToString(), "Dosimeter is already issued");
                        Operation = "";
                        free = true;
                        return;
                    }

                    Reader3Managed.Common.DoseProfileRecordBase[] rData = null ;
                    var doseRecords = new List<Reader3Managed.Common.DoseProfileDoseRecord>();
                    var eventRecords = new List<Reader3Managed.Common.DoseProfileEventRecord>();
                    // Task and the de-issue dose values are captured before any profile read or
                    // ClearDoses, so clearing later cannot change what is shown, posted or stored.
                    var Task = EPD.GetTask();
                    var values = EPD.DeIssue();

                    // The progress picture is shown only around the profile read, which can take a
                    // while.
                    if (Program.ProfileReadOnDeIssue)
                    {
                        SetPictogram(pictureProgress, true);
                        // Reads records from the Time found in the event log; records are sorted
                        // into the two lists by exact runtime type, so a subclass of either type
                        // would go into neither.
                        rData = EPD.GetProfile(Time);
                        foreach (var rd in rData)
                        {
                            if (rd.GetType() == typeof(Reader3Managed.Common.DoseProfileDoseRecord))
                            {
                                Reader3Managed.Common.DoseProfileDoseRecord doseRecord = (Reader3Managed.Common.DoseProfileDoseRecord)rd;
                                doseRecords.Add(doseRecord);
                            }

                            if (rd.GetType() == typeof(Reader3Managed.Common.DoseProfileEventRecord))
                            {
                                Reader3Managed.Common.DoseProfileEventRecord eventRecord = (Reader3Managed.Common.DoseProfileEventRecord)rd;
                                eventRecords.Add(eventRecord);
                            }
                        }
                        SetPictogram(pictureProgress, false);
                    }

                    // Cleared only after values and profile have been read, so nothing read above
                    // is lost.
                    if (Program.ClearEPDOnDeissue)
                    {
                        EPD.ClearDoses();
                    }
                    // The wearer name comes from the dosimeter itself here, not from the host.
                    SetStatus(lResultDosimeter, EPD.DeviceID.ToString());
                    SetStatus(lResultName, EPD.WearerName);
               
                    // These two type strings get three dose rows: Dose1, Dose3 and Dose4 labelled
                    // Hp10, Hp10G and Hp10N, with the panel 560 high. Every other type gets
                    // Dose1/Dose2 as Hp10/Hp07 with height 450. That height ends exactly at the
                    // third row's top (y 450), which hides it.
                    if (EPD.EPDType == "TruDoseMk2-N" || EPD.EPDType == "TruDoseMk3-N")
                    {
                        SetStatus(lDose1Name, "Hp10");
                        SetStatus(lDose2Name, "Hp10G");
                        SetStatus(lDose3Name, "Hp10N");
                        SetPanel(panelDeissue, 'N');
                        // Each value is divided by Program.UnitCoefficient, then formatted. With a
                        // coefficient of 1000, a raw 2500 becomes 2.5 and then, for a format such
                        // as "0.00", shows as "2.50".
                        SetStatus(lDose1Result1, (values.Dose1 / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose1Result2, (values.Dose1Peak / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose2Result1, (values.Dose3 / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose2Result2, (values.Dose3Peak / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose3Result1, (values.Dose4 / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose3Result2, (values.Dose4Peak / Program.UnitCoefficient).ToString(Program.NumberFormat));
                    }
                    else
                    {
                        SetStatus(lDose1Name, "Hp10");
                        SetStatus(lDose2Name, "Hp07");
                        SetPanel(panelDeissue, 'G');
                        SetStatus(lDose1Result1, (values.Dose1 / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose1Result2, (values.Dose1Peak / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose2Result1, (values.Dose2 / Program.UnitCoefficient).ToString(Program.NumberFormat));
                        SetStatus(lDose2Result2, (values.Dose2Peak / Program.UnitCoefficient).ToString(Program.NumberFormat));
                    }

                    // The host is told only while Online. The local SQLite record below is written
                    // either way.
                    if (Online)
                    {
                        var DataToPost = new Dictionary<string, object>
                        {
                            ["Terminal"] = Program.TerminalName,
                            ["EPDID"] = EPD.DeviceID.ToString(),
                            ["EPDType"] = EPD.EPDType,
                            ["Date"] = DateTime.Now.ToString("s"),
                            ["IssueCount"] = Status.IssueCount,
                            ["FaultCode"] = Status.FaultCode,
                            ["FaultCodeDecoded"] = Status.FaultCodeDecoded,
                            ["Status"] = StatusDecoded,
                            ["Fault"] = FaultDecoded,
                            ["Alarm"] = AlarmDecoded,
                            ["Task"] = Task,
                            ["CalibrationDUEDate"] = CalDueDate?.ToString("yyyy.MM.dd") ?? "",
                            ["ProfileDose"] = doseRecords,
                            ["ProfileEvent"] = eventRecords,
                            ["EPDValues"] = values,
                            ["DoseAlarms"] = Status.DoseAlarms,
                            ["EPDlog"] = EventLog
                        };

                        // The indented JSON has its line breaks and tabs stripped, then travels as
                        // the "Data" string inside the {CMD, Data} body built by
                        // GetAccFromWebService.
                        var json = JsonConvert.SerializeObject(DataToPost, Formatting.Indented);

                        var response = GetAccFromWebService("Deissue", RemoveUnwantedCharacters(json));

                        // "0" is the failure sentinel of GetAccFromWebService, not a host reply.
                        // Any other reply must parse as a JSON object; a parse exception leaves
                        // Job at this point, before the local record and the relay, and
                        // Autosensing logs it.
                        if (response == "0")
                        {
                            Online = false;
                            Logging("Offline");
                        }
                        else
                        {
                            var jsonResult = JObject.Parse(response);
                            // A missing Message gives null, which SetStatus ignores; an empty one
                            // hides the box through its TextChanged handler.
                            SetStatus(IMessageBox, jsonResult["Message"]?.ToString());
                            int relay;
                            // Only an integer "Relay" value overrides the configured time;
                            // anything else keeps the default.
                            if (int.TryParse(jsonResult["Relay"]?.ToString(), out relay))
                            {
                                RelayTime = relay;
                            }

                        }
                    }
                    Logging("Deissued dosimeter " + EPD.DeviceID.ToString());
                    using (SQLiteConnection myConnection = new SQLiteConnection(Program.connectionString))
                    {
                        myConnection.Open();
                        // A de-issue row carries Status "D", an empty card ID, and the local time
                        // as text.
                        string sql = @"
                            INSERT INTO tEPDsIssue (Cid, Did,Status,Time,IssueCount)
                            VALUES (@Cid, @Did,@Status,@Time,@IssueCount) ";
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, myConnection))
                        {
                            cmd.Parameters.AddWithValue("@Cid", "");
                            cmd.Parameters.AddWithValue("@Did", EPD.DeviceID.ToString());
                            cmd.Parameters.AddWithValue("@Status", "D");
                            cmd.Parameters.AddWithValue("@Time", DateTime.Now.ToString());
                            cmd.Parameters.AddWithValue("@IssueCount", Status.IssueCount);
                            cmd.ExecuteNonQuery();
                        }
                        // last_insert_rowid is tied to the connection, so this must run on the
                        // same connection right after the insert. The returned DIid links the dose
                        // and profile rows below to this de-issue.
                        sql = "SELECT last_insert_rowid();";
                        long lastInsertId = -1;

                        using (SQLiteCommand cmd = new SQLiteCommand(sql, myConnection))
                        {
                            lastInsertId = (long)cmd.ExecuteScalar();
                        }
                        // All four dose channels and peaks are stored whatever the dosimeter type,
                        // unlike the screen, which shows two or three.
                        sql = @"
                            INSERT INTO tEPDsDoses (DIid,Hp10Dose, Hp07Dose,  Hp10GDose, Hp10NDose, Hp10DosePeak, Hp07DosePeak, Hp10GDosePeak, Hp10NDosePeak,Hp10DosePeakTimeUTC,Hp07DosePeakTimeUTC,Hp10GDosePeakTimeUTC,Hp10NDosePeakTimeUTC) 
                            VALUES (@DIid,@Hp10Dose, @Hp07Dose, @Hp10GDose, @Hp10NDose, @Hp10DosePeak, @Hp07DosePeak, @Hp10GDosePeak, @Hp10NDosePeak,@Hp10DosePeakTimeUTC,@Hp07DosePeakTimeUTC,@Hp10GDosePeakTimeUTC,@Hp10NDosePeakTimeUTC) ";
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, myConnection))
                        {
                            cmd.Parameters.AddWithValue("@DIid", lastInsertId.ToString());
                            cmd.Parameters.AddWithValue("@Hp10Dose", values.Dose1);
                            cmd.Parameters.AddWithValue("@Hp07Dose", values.Dose2);
                            cmd.Parameters.AddWithValue("@Hp10GDose", values.Dose3);
                            cmd.Parameters.AddWithValue("@Hp10NDose", values.Dose4);
                            cmd.Parameters.AddWithValue("@Hp10DosePeak", values.Dose1Peak);
                            cmd.Parameters.AddWithValue("@Hp07DosePeak", values.Dose2Peak);
                            cmd.Parameters.AddWithValue("@Hp10GDosePeak", values.Dose3Peak);
                            cmd.Parameters.AddWithValue("@Hp10NDosePeak", values.Dose4Peak);
                            cmd.Parameters.AddWithValue("@Hp10DosePeakTimeUTC", values.Dose1PeakTimeUTC);
                            cmd.Parameters.AddWithValue("@Hp07DosePeakTimeUTC", values.Dose2PeakTimeUTC);
                            cmd.Parameters.AddWithValue("@Hp10GDosePeakTimeUTC", values.Dose3PeakTimeUTC);
                            cmd.Parameters.AddWithValue("@Hp10NDosePeakTimeUTC", values.Dose4PeakTimeUTC);
                            cmd.ExecuteNonQuery();
                        }
                        // One insert per profile record, each on its own command with no
                        // surrounding transaction; a failure part way leaves the earlier rows in
                        // place.
                        foreach (var doseRecord in doseRecords)
                        {
                            sql = @"
                                INSERT INTO tProfileDose (DIid,Id, UTC,  Value) 
                                VALUES (@DIid,@Id, @UTC, @Value) ";
                            using (SQLiteCommand cmd = new SQLiteCommand(sql, myConnection))
                            {
                                cmd.Parameters.AddWithValue("@DIid", lastInsertId.ToString());
                                cmd.Parameters.AddWithValue("@Id", doseRecord.Id);
                                cmd.Parameters.AddWithValue("@UTC", doseRecord.TimeStamp.Utc);
                                cmd.Parameters.AddWithValue("@Value", doseRecord.Value);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        foreach (var eventRecord in eventRecords)
                        {
                            sql = @"
                                INSERT INTO tDoseProfileEvent (DIid,Id, UTC,EventDecoded,  Value) 
                                VALUES (@DIid,@Id, @UTC,@EventDecoded, @Value) ";
                            using (SQLiteCommand cmd = new SQLiteCommand(sql, myConnection))
                            {
                                cmd.Parameters.AddWithValue("@DIid", lastInsertId.ToString());
                                cmd.Parameters.AddWithValue("@Id", eventRecord.Id);
                                cmd.Parameters.AddWithValue("@UTC", eventRecord.TimeStamp.Utc);
                                cmd.Parameters.AddWithValue("@EventDecoded", eventRecord.EventDecoded);
                                cmd.Parameters.AddWithValue("@Value", eventRecord.Value);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        myConnection.Close();
                    }

                    // The relay runs from the worker thread; Relay's pictogram update marshals
                    // itself to the UI thread.
                    Relay(RelayTime);
                    SetStatus(lStatus, Program.Translate("Take your dosimeter"), Color.Green);
                    free = true;
                    return;
                }
                else
                {
                    // In manual mode a "Return" choice on a dosimeter that is not issued is
                    // refused, and reported to the host when online.
                    if (!Program.AutomaticIssueDeissue && Operation != "I")
                    {
                        SetStatus(lStatus, Program.Translate("Dosimeter is not issued"), Color.Orange);
                        MessageToServer(EPD.DeviceID.ToString(), "Dosimeter is not issued");
                        Operation = "";
                        free = true;
                        return;
                    }

                    SetStatus(lStatus, Program.Translate("Issuing dosimeter") + ": " + EPD.DeviceID.ToString() + Program.Translate(" Present your ID card... "), Color.SteelBlue);
                    SetPanel(panelIDCard, 'I');
                   
                    // Adjust to match your terminal settings
                    string portName = Program.IDCardCom;
                    // Serial settings for the card reader: 9600 baud, 8 data bits, no parity, 1
                    // stop bit.
                    int baudRate = 9600;
                    Parity parity = Parity.None;
                    int dataBits = 8;
                    StopBits stopBits = StopBits.One;

                    SerialPort serialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits);

                    try
                    {
                        // Counts 100 ms polls. The check fails once the counter exceeds 100, so
                        // the wait gives up on the 102nd poll, after roughly 10 seconds.
                        var timeout = 0;
                        // The statics are cleared before opening, so a card read for an earlier
                        // dosimeter cannot satisfy this wait.
                        ComValue = ""; 
                        isValueReceived = false;
                        serialPort.Open();
                        // Stale bytes in the port buffers are dropped, so only data arriving after
                        // the prompt counts.
                        serialPort.DiscardInBuffer();
                        serialPort.DiscardOutBuffer();

                        // subscribe the  event-driven COM port communication 
                        serialPort.DataReceived += SerialPort_DataReceived;
                        
                          // The handler is attached after Open and after the buffers are
                          // discarded, then this loop waits for it to set isValueReceived.
                          while (!isValueReceived)
                            {
                            if (timeout > 100)
                            {
                                SetStatus(lStatus, Program.Translate("Issuing dosimeter cancelled by timeout"), Color.Orange);
                                MessageToServer(EPD.DeviceID.ToString(), "Issuing dosimeter cancelled by timeout:");
                                // Giving up leaves LastEpd set, so the same dosimeter is not
                                // re-prompted until it leaves the reader; the finally block still
                                // closes the port.
                                free = true;
                                return;
                            }
                            timeout++;
                            Thread.Sleep(100);
                            }
                          
                        
                    }
                    catch (Exception ex)
                    {
                        // Open or I/O failures, for example a missing port name, end the issue
                        // silently apart from the log line.
                        Logging("Error: " + ex.Message);
                        free = true;
                        return;
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the timeout return, so the
                        // port is never left open.
                        serialPort.Close();
                    }

                    

                    Thread.Sleep(100);
                    var DoseProfileTime = DateTime.Now;
                    WearerName = "";
                    // Until the host answers, the card value itself is the wearer's primary ID,
                    // and name and extra IDs are empty. This is what gets written to the dosimeter
                    // when the terminal is offline.
                    WearerPrimaryID = ComValue;
                    WearerID2 = "";
                    WearerID3 = "";
                    // Values null makes FillThreshold fall back to Program.DefaultTask; Allow
                    // starts false, so an online issue needs the host's explicit consent.
                    string Values = null;
                    bool Allow = false;
                    string Message = "";

                    SetPanel(panelIDCard, '0');

                   
                    if (Online)
                    {
                        var DataToPost = new Dictionary<string, object>
                        {
                            ["Terminal"] = Program.TerminalName,
                            ["IDCard"] = ComValue,
                            ["EPDID"] = EPD.DeviceID.ToString(),
                            ["EPDType"] = EPD.EPDType,
                            ["Date"] = DateTime.Now.ToString("s"),
                            ["Status"] = StatusDecoded,
                            ["Fault"] = FaultDecoded,
                            ["Alarm"] = AlarmDecoded,
                            ["CalibrationDUEDate"] = CalDueDate?.ToString("yyyy.MM.dd") ?? "",
                        };

                        var json = JsonConvert.SerializeObject(DataToPost, Formatting.Indented);

                        // "Issue1" is the approval request; "Issue2" is sent later by bOK_Click
                        // once the dosimeter has accepted the issue.
                        var response = GetAccFromWebService("Issue1", RemoveUnwantedCharacters(json));

                        if (response != "0")
                        {
                            var jsonResult = JObject.Parse(response);
                            // Each field replaces its default only when the key is present in the
                            // reply; missing keys keep the values set above.
                            if (jsonResult["WearerName"]?.ToString() != null)
                            {
                                WearerName = jsonResult["WearerName"]?.ToString();
                            }
                            if (jsonResult["WearerPrimaryID"]?.ToString() != null)
                            {
                                WearerPrimaryID = jsonResult["WearerPrimaryID"]?.ToString();
                            }
                            if (jsonResult["WearerID2"]?.ToString() != null)
                            {
                                WearerID2 = jsonResult["WearerID2"]?.ToString();
                            }
                            if (jsonResult["WearerID3"]?.ToString() != null)
                            {
                                WearerID3 = jsonResult["WearerID3"]?.ToString();
                            }

                            if (jsonResult["Message"]?.ToString() != null)
                            {
                                Message = jsonResult["Message"]?.ToString();
                            }
                            if (jsonResult["Tasks"]?.ToString() != null)
                            {
                                Values = jsonResult["Tasks"]?.ToString();
                            }
                            if (jsonResult["RC"]?.ToString() != null)
                            {
                                // Only the exact, case-sensitive string "allow" in "RC" permits
                                // the issue.
                                if (jsonResult["RC"].ToString() == "allow")
                                {
                                    Allow= true;
                                }
                            }
                            if (Message != "")
                            {
                                SetStatus(IMessageBox, Message);
                            }
                        }
                        else
                        {
                            // A failed approval call switches to offline, and the check below then
                            // lets the issue go ahead without host consent.
                            Online = false;
                            Logging("Set OffLine");
                        }

                            

                    }

                    // While online, a reply without RC "allow" stops here. An offline terminal,
                    // including one that just went offline above, skips this check.
                    if (Online && Allow == false)
                    {
                        SetStatus(lStatus, Program.Translate("Issuing dosimeter cancelled by Host") + ": " + EPD.DeviceID.ToString(), Color.Orange);
                        Logging("Issuing dosimeter cancelled by Host: " + EPD.DeviceID.ToString());
                        free = true;
                        return;
                       
                    }
                    


                    // The task list is filled before the panel is shown. Job then reaches free =
                    // true while the panel waits, and bOK_Click or bCancel_Click on the UI thread
                    // completes the issue.
                    FillThreshold(Values);
                    SetPanel(panelIssue, 'I');
                
                    SetStatus(lIssueName, WearerName);
                    SetStatus(lIssueDosimeter, EPD.DeviceID.ToString());
                    SetStatus(lStatus, Program.Translate("Select task"), Color.SteelBlue);
                }
            }

            // Also the normal end for a pass that found the same dosimeter as last time.
            free = true;
        }
        /// <summary>
        /// Writes to the program log first, then updates the in-memory list under the lock. It
        /// pushes a snapshot array to tbLog outside the lock, so the UI thread never waits on
        /// LogLock. It can be called from the worker, the listener and the UI thread.
        /// </summary>
        public void Logging(string Message)
        {
            Program.WriteLog(Message);
            string[] stringsArray;
            lock (LogLock)
            {
                if (Message == LastLogMessage)
                {
                    // A repeated message replaces the newest line with a new time instead of
                    // adding a line.
                    Log[0] = DateTime.Now.ToString(Program.FullDateTimeFormat) + " " + Message;
                }
                else
                {
                    Log.Insert(0, DateTime.Now.ToString(Program.FullDateTimeFormat) + " " + Message);
                }

                // Keeps the newest LogSize entries; since new lines are inserted at index 0, the
                // oldest fall off the end.
                Log = Log.Take(LogSize).ToList();
                stringsArray = Log.ToArray();
            }

            if (stringsArray != null && stringsArray.Length > 0)
            {
                // From a non-UI thread the lines are set through a synchronous Invoke. Any
                // exception from it, such as one raised once the form is gone, ends the call
                // before LastLogMessage is updated.
                if (tbLog.InvokeRequired)
                {
                    try
                    {
                        tbLog.Invoke(new Action<TextBox, string[]>((textboxInstance, stringInstance) =>
                        textboxInstance.Lines = stringInstance
                    ), tbLog, stringsArray);
                    }
                    catch (Exception)
                    {
                        return;
                    }

                }
                else
                {
                    tbLog.Lines = stringsArray;
                }
            }

            LastLogMessage = Message;


        }

        

        /// <summary>
        /// Shows or hides a picture box from any thread; off the UI thread the caller waits until
        /// the UI thread has applied the change.
        /// </summary>
        public static void SetPictogram(PictureBox l, bool Visible)
        {
            if (l.InvokeRequired)
            {


                l.Invoke(new Action<PictureBox, bool>((pictureInstance, visibleInstance) =>
                pictureInstance.Visible = visibleInstance
                    ), l, Visible);
            }
            else
            {
                l.Visible = Visible;
            }
        }


        /// <summary>
        /// Mode '0' hides the panel and any other character shows it. 'N' and 'G' also set the
        /// height to 560 or 450, the three- or two-row de-issue layout. The height is applied only
        /// in the off-UI-thread branch; the 'N' and 'G' calls come from the worker in Job.
        /// </summary>
        public static void SetPanel(Panel l, char Mode)
        {
            int Size = 0;
            bool Visible;
            if (Mode == '0')
            {
                Visible = false;
            }
            else
            {
                Visible = true;
            }
            if (Mode == 'N')
            {
                Size = 560;
            }
            if (Mode == 'G')
            {
                Size = 450;
            }


            if (l.InvokeRequired)
            {

                l.Invoke(new Action<Panel, bool>((panelInstance, visibleInstance) =>
               panelInstance.Visible = visibleInstance
                    ), l, Visible);

                if (Size != 0)
                {
                    l.Invoke(new Action<Panel,int>((panelInstance, heightInstance) =>
                   panelInstance.Height = heightInstance
                        ), l, Size);
                }
            }
            else
            {
                l.Visible = Visible;
               
            }
        }

        /// <summary>
        /// A null Text leaves both text and colour unchanged. Off the UI thread, text and colour
        /// are applied in two separate synchronous Invokes.
        /// </summary>
        public static void SetStatus(Label l, string Text, Color SetColor)
        {
            if (Text == null)
            {
                return;
            }

            if (l.InvokeRequired)
            {

              
                l.Invoke(new Action<Label, string>((labelInstance, stringInstance) =>
                labelInstance.Text = stringInstance
                    ), l, Text);


                l.Invoke(new Action<Label, Color>((labelColorInstance, colorInstance) =>
                labelColorInstance.BackColor = colorInstance
                    ), l, SetColor);
            }
            else
            {
                l.Text = Text;
                l.BackColor = SetColor;
            }


        }

        /// <summary>
        /// A null Text is ignored. Off the UI thread an empty string also hides the label, while a
        /// non-empty one does not show it. For IMessageBox the TextChanged handler sets visibility
        /// on every path.
        /// </summary>
        public static void SetStatus(Label l, string Text)
        {
            if (Text == null)
            {
                return;
            }

            if (l.InvokeRequired)
            {
                l.Invoke(new Action<Label, string>((labelInstance, stringInstance) =>
                {
                    labelInstance.Text = stringInstance;
                    if (stringInstance == "")
                        labelInstance.Visible = false;
                }
            ), l, Text);
            }
            else
            {
                l.Text = Text;
            }


        }

        private void btnSignOut_Click(object sender, EventArgs e)
        {
            // Goes through Autosense_FormClosing, so the PIN dialog still guards the exit.
            Close();
        }

        /// <summary>
        /// Puts the configured unit in brackets for dose labels and adds "/h" for peak labels; for
        /// example "mSv" gives "(mSv)" and "(mSv)/h".
        /// </summary>
        private void UpdateUnits()
        {
            string Unit = "(" + Program.Unit + ")";
            lblUnitDose.Text = Unit;
            lblUnitDose2.Text = Unit;
            lblUnitDose3.Text = Unit;

            lblUnitDosePeak.Text = Unit + "/h";
            lblUnitDosePeak2.Text = Unit + "/h";
            lblUnitDosePeak3.Text = Unit + "/h";
        }



        /// <summary>
        /// A host shutdown skips the PIN dialog; otherwise the close goes ahead only when the
        /// dialog returns OK. Exiting is set before anything is stopped. The EPD stack is closed,
        /// the listener stopped and both threads aborted; the null-conditional calls allow for
        /// listener fields that were never set.
        /// </summary>
        private void Autosense_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (var PINOnExit = new PINOnExit())
            {
                if (Shutdown || PINOnExit.ShowDialog() == DialogResult.OK)
                {
                    Exiting = true;
                    if (Program.EpdStack != null)
                    {
                        Program.EpdStack.CloseEPD();
                    }
                    _httpListener?.Stop();
                    _listenerThread?.Abort();
                    _autosenseThread.Abort();
                }
                else
                {
                    // Cancelling keeps the terminal running; the worker thread and listener stay
                    // untouched.
                    e.Cancel = true;
                }
            }
        }

        private void Autosense_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs only after a confirmed close and releases the program-wide mutex.
            Program.mutex.Close();
        }

        /// <summary>
        /// Runs on a serial port thread, not the worker. The 100 ms pause lets the rest of the
        /// card's text arrive, so ReadExisting returns it in one piece. A read of only whitespace
        /// still raises the flag, with ComValue empty.
        /// </summary>
        private static void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort serialPort = (SerialPort)sender;
            Thread.Sleep(100);
            string temp = serialPort.ReadExisting();
            if (temp != null)
            {
                ComValue = temp.Trim();
                isValueReceived = true;
            }
        }

        private HttpListener _httpListener;
        private Thread _listenerThread;

        /// <summary>
        /// Alternative listener on its own background thread with HTTP Basic authentication.
        /// Authenticated requests from the user name "allowed_user" go to ProcessRequest; other
        /// authenticated users get 403. Unauthenticated requests get 401 with a Basic challenge. An
        /// HttpListenerException, as raised when the listener is stopped, ends the loop; other
        /// errors are written to the console and the loop goes on.
        /// </summary>
        private void StartHttpsListener()
        {
            _httpListener = new HttpListener();
            _httpListener.Prefixes.Add(Program.HttpListenerAddress);

            _httpListener.AuthenticationSchemes = AuthenticationSchemes.Basic; // Enable Basic Auth
            _httpListener.Start();

           

            _listenerThread = new Thread(() =>
            {
                while (_httpListener.IsListening)
                {
                    try
                    {
                        var context = _httpListener.GetContext(); // This will block until a request is received

                        // Authentication process
                        if (context.User?.Identity?.IsAuthenticated == true)
                        {
                            if (context.User.Identity.Name == "allowed_user")
                            {
                                ProcessRequest(context);
                            }
                            else
                            {
                             context.Response.StatusCode = 403;
                                context.Response.Close();
                            }
                        }
                        else
                        {
                            context.Response.StatusCode = 401;
                            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"MyServer\"");
                            context.Response.Close();
                        }
                    }
                    catch (HttpListenerException ex)
                    {
                        Console.WriteLine("Listener stopped: " + ex.Message);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Unexpected error: " + ex.Message);
                    }
                }
            });

            _listenerThread.IsBackground = true;
            _listenerThread.Start();
        }

        /// <summary>
        /// Main host command listener. It handles one request at a time on the UI thread's context;
        /// a POST body is parsed as form fields, and every recognised field in one body is acted on
        /// in turn. The response body is "Ok" unless a command sets something else. GET requests
        /// are answered "Ok" and otherwise ignored.
        /// </summary>
        public async void StartHttpListener()
        {
            _httpListener = new HttpListener();
            _httpListener.Prefixes.Add(Program.HttpListenerAddress);
            _httpListener.Start();

            while (_httpListener.IsListening)
            {
                // Reaching the next request is taken as the host being reachable again, so the
                // terminal leaves offline mode here.
                if (Online == false)
                {
                    Online = true;
                    Logging("Set Online");
                }
                
                HttpListenerContext ctx = null;

                try
                {
                    ctx = await _httpListener.GetContextAsync();
                }
                catch (HttpListenerException ex)
                {
                    // Error code 995 ends the loop. Other listener errors leave ctx null, so that
                    // iteration just waits again.
                    if (ex.ErrorCode == 995)
                    {
                        break;
                    }
                }

                if (ctx != null)
                {
                    // Browser icon requests get 404 and no command processing.
                    if (ctx.Request.Url.AbsolutePath == "/favicon.ico")
                    {
                        ctx.Response.StatusCode = 404;
                        ctx.Response.Close();
                        continue;
                    }

                    string queryString = ctx.Request.Url.Query;

                    string pageData = "Ok";

                    if (ctx.Request.HttpMethod == "POST")
                    {
                        using (var reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding))
                        {
                            string postData = reader.ReadToEnd();
                            var queryParams = ParsePostData(postData);
                            SystemStatus = queryParams.ContainsKey("command") ? queryParams["command"] : null;

                            // The name is checked against a fixed list before GetTableAsJson
                            // concatenates it into SQL; an unknown name returns "GetTableData=-1".
                            if (queryParams.ContainsKey("GetTableData"))
                            {
                                var Table = queryParams["GetTableData"];
                                var Tables = new string[] { "tThresholds", "tEPDsIssue", "tEPDsDoses", "tConfiguration", "tProfileDose", "tDoseProfileEvent", "tLog" };
                                if (Tables.Contains(Table))
                                {

                                    pageData = GetTableAsJson(Table);
                                }
                                else
                                {
                                    pageData = "GetTableData=-1";
                                }
                            }

                            // Same list as the export minus tConfiguration, so configuration
                            // cannot be wiped this way; it can still be replaced through
                            // PostTable.
                            if (queryParams.ContainsKey("DeleteTableData"))
                            {
                                var Table = queryParams["DeleteTableData"];
                                var Tables = new string[] { "tThresholds", "tEPDsIssue", "tEPDsDoses", "tProfileDose", "tDoseProfileEvent", "tLog" };
                                if (Tables.Contains(Table))
                                {

                                    pageData = DeleteTableData(Table);
                                }
                                else
                                {
                                    pageData = "DeleteTableData=-1";
                                }
                            }

                            // Replaces the whole table with the JSON rows in PostTableData, which
                            // must be URL-encoded because ParsePostData drops values containing a
                            // raw '='. Without PostTableData nothing happens. A failed import
                            // answers "PostTable=-1" with the table left as it was.
                            if (queryParams.ContainsKey("PostTable"))
                            {
                                var Table = queryParams["PostTable"];
                                if (queryParams.ContainsKey("PostTableData"))
                                {
                                    var PostTableData = queryParams["PostTableData"];
                                    try
                                    {
                                        ImportFromJson(Table, PostTableData);
                                        if (Table == "tConfiguration")
                                        {
                                            // Importing tConfiguration reloads the settings right
                                            // away, so new values apply without a restart.
                                            Program.ReadSettingsDB();
                                        }
                                        Logging("PostTable" + Table);
                                    }
                                    catch (Exception)
                                    {
                                        pageData = "PostTable=-1";
                                    }

                                }

                            }

                            if (queryParams.ContainsKey("Message"))
                            {
                                var Message = queryParams["Message"];
                                // Called on the UI thread here, so the text is set directly and
                                // TextChanged shows the box.
                                SetStatus(IMessageBox, Message);
                            }

                            if (queryParams.ContainsKey("Relay"))
                            {
                                int seconds;
                                // A missing or non-numeric value becomes 0, which switches the
                                // relay off instead of pulsing it.
                                seconds = int.TryParse(queryParams["Relay"]?.ToString(), out seconds) ? seconds : 0;
                                Relay(seconds);
                            }

                            if (queryParams.ContainsKey("Status"))
                            {
                                // Exact, case-sensitive values; anything else leaves
                                // TerminalEnabled unchanged.
                                if (queryParams["Status"] == "Disable")
                                {
                                    TerminalEnabled = false;

                                }
                                if (queryParams["Status"] == "Enable")
                                {
                                    TerminalEnabled = true;
                                }
                            }

                            if (queryParams.ContainsKey("Shutdown"))
                            {
                                // Set before anything else so that the Close queued below skips
                                // the PIN dialog. "restart" or "off", in any letter case, also
                                // start an immediate OS reboot or power-off; any other value only
                                // closes the screen.
                                Shutdown = true;
                                if (queryParams["Shutdown"].ToLower() == "restart")
                                {
                                    System.Diagnostics.Process.Start("shutdown", "/r /t 0");
                                }
                                if (queryParams["Shutdown"].ToLower() == "off")
                                {
                                    System.Diagnostics.Process.Start("shutdown", "/s /t 0");
                                }
                                // The screen closes after this request is answered.
                                BeginInvoke(new Action(Close));
                            }

                            if (queryParams.ContainsKey("TimeSync"))
                            {
                                // All six fields must be present and parse as integers, otherwise
                                // nothing changes and the failure is logged. SetTime treats the
                                // values as local time.
                                if (queryParams.TryGetValue("year", out var yearStr) && int.TryParse(yearStr, out var year) &&
        queryParams.TryGetValue("month", out var monthStr) && int.TryParse(monthStr, out var month) &&
        queryParams.TryGetValue("day", out var dayStr) && int.TryParse(dayStr, out var day) &&
        queryParams.TryGetValue("hour", out var hourStr) && int.TryParse(hourStr, out var hour) &&
        queryParams.TryGetValue("minute", out var minuteStr) && int.TryParse(minuteStr, out var minute) &&
        queryParams.TryGetValue("second", out var secondStr) && int.TryParse(secondStr, out var second))
                                {
                                    SetTime(year, month, day, hour, minute, second);
                                    Logging("Time syncronised sucessfuly");
                                }
                                else
                                {
                                    Logging("Time syncronisation error" + yearStr);
                                }
                            }

                            if (queryParams.ContainsKey("PCData"))
                            {

                                // Specify the Drive letter (e.g., "C", "D", "E")
                                string driveLetter = "C";

                                // Check if the drive is ready (e.g., it might be a CD/DVD drive without a disc)
                                DriveInfo driveInfo = new DriveInfo(driveLetter);
                                // Sizes are whole mebibytes by integer division; for example
                                // 500107862016 bytes / 1048576 gives 476940. A drive that is not
                                // ready answers "NoData".
                                if (driveInfo.IsReady)
                                {
                                    var driveData = new Dictionary<string, object>
                                    {
                                        ["Drive"] = driveInfo.Name,
                                        ["TotalSpace MB"] = (driveInfo.TotalSize / 1048576).ToString(),
                                        ["Free Space MB"] = (driveInfo.AvailableFreeSpace / 1048576).ToString(),
                                    };

                                    pageData = JsonConvert.SerializeObject(driveData, Formatting.Indented);

                                }
                                else
                                {
                                    pageData = "NoData";
                                }

                               
                            }
                        }
                    }
                    else if (ctx.Request.HttpMethod == "GET")
                    {
                        var getData = ctx.Request.QueryString;
                    }

                    // The length is set before writing, then the stream and response are closed so
                    // the client sees a complete reply.
                    byte[] data = Encoding.UTF8.GetBytes(pageData);
                    ctx.Response.ContentLength64 = data.Length;
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.OutputStream.Close();
                    ctx.Response.Close();
                    ctx = null;


                }
            }

        }

        /// <summary>
        /// Request handler for the authenticated listener. A POST may carry "message", "Thresholds"
        /// and "command" fields and must carry a "Timer" field: the indexer read below throws when
        /// that key is absent. The answer is always "Ok".
        /// </summary>
        private void ProcessRequest(HttpListenerContext context)
        {
            var Thresholds = "";
            string Message = null;
            string pageData = "Ok";
            var request = context.Request;
            var response = context.Response;

            if (request.RawUrl == "/favicon.ico")
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }

            
            if (request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    string postData = reader.ReadToEnd();
                    var queryParams = ParsePostData(postData);
                    SystemStatus = queryParams.ContainsKey("command") ? queryParams["command"] : null;
                    Message = queryParams.ContainsKey("message") ? queryParams["message"] : null;
                    Thresholds = queryParams.ContainsKey("Thresholds") ? queryParams["Thresholds"] : null;
                    int delay;
                    // Seconds for the message timer; a non-numeric value gives 5. The interval is
                    // in milliseconds, so "8" becomes 8000.
                    delay = int.TryParse(queryParams["Timer"]?.ToString(), out delay) ? delay : 5;
                    timerMessage.Interval = (delay * 1000);
                }
            }
            else if (request.HttpMethod == "GET")
            {
                var getData = request.QueryString;
            }



            if (Message != null)
            {
                SetStatus(IMessageBox, Message);
                this.Invoke((MethodInvoker)(() => { IMessageBox.Text = Message; }));
            }

            if (Thresholds != null)
            {
                // Replaces tThresholds entirely; an import failure throws out of this handler.
                ImportFromJson("tThresholds", Thresholds);
            }

            byte[] buffer = Encoding.UTF8.GetBytes(pageData);

            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
            response.OutputStream.Close();
        }

        /// <summary>
        /// Parses form-encoded text into a dictionary. A pair is kept only when it splits into
        /// exactly two parts on '=', so "a=1&amp;b=x=y&amp;c" yields only a → "1". UrlDecode turns
        /// '+' into a space, and a later duplicate key overwrites an earlier one. Empty or
        /// whitespace input gives an empty dictionary.
        /// </summary>
        private Dictionary<string, string> ParsePostData(string postData)
        {
            var result = new Dictionary<string, string>();
            if (!string.IsNullOrWhiteSpace(postData))
            {
                var pairs = postData.Split('&');
                foreach (var pair in pairs)
                {
                    var keyValue = pair.Split('=');
                    if (keyValue.Length == 2)
                    {
                        string key = WebUtility.UrlDecode(keyValue[0]);
                        string value = WebUtility.UrlDecode(keyValue[1]);
                        result[key] = value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces all rows of Table with the JSON array of objects, inside one transaction:
        /// delete first, then one insert per row, and commit only if every insert succeeds. The
        /// column list comes from the first row's keys, so every row must carry the same key set.
        /// An empty array just empties the table. Any failure rolls back, leaving the old rows, is
        /// logged and rethrown.
        /// </summary>
        private void ImportFromJson(string Table, string json)
        {


            var dataList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);

            string deleteQuery = "DELETE FROM " + QuoteIdentifier(Table);

            string insertQuery = GenerateInsertQuery(Table, dataList);

            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        using (var deleteCommand = new SQLiteCommand(deleteQuery, connection, transaction))
                        {
                            deleteCommand.ExecuteNonQuery();
                        }
                        foreach (var row in dataList)
                        {
                            using (var command = new SQLiteCommand(insertQuery, connection, transaction))
                            {
                                foreach (var kvp in row)
                                {
                                    // Each row binds its own keys by name; a JSON null is stored
                                    // as SQL NULL.
                                    command.Parameters.AddWithValue(ParameterName(kvp.Key), kvp.Value ?? DBNull.Value);
                                }
                                command.ExecuteNonQuery(); // Run insert command for each row
                            }
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback in case of error
                        transaction.Rollback();
                        Logging($"Error importing data into " + Table + ": " + ex.Message);
                        // Rethrown so callers can report the failure, for example as
                        // "PostTable=-1".
                        throw new Exception($"Error importing data into " + Table + ": " + ex.Message);
                    }
                }
            }
        }

        // Helper function to generate the SQL insert query dynamically based on JSON data
        private string GenerateInsertQuery(string tableName, List<Dictionary<string, object>> records)
        {
            // Builds a quoted insert from the keys; for example keys Code, Name into tThresholds
            // give INSERT INTO "tThresholds" ("Code", "Name") VALUES (@Code, @Name).
            if (records == null || records.Count == 0)
                return "";

            var keys = records[0].Keys;
            var columns = string.Join(", ", keys.Select(c => QuoteIdentifier(c)));
            var values = string.Join(", ", keys.Select(c => ParameterName(c)));

            return $"INSERT INTO {QuoteIdentifier(tableName)} ({columns}) VALUES ({values})";
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any quote inside, so a"b becomes "a""b";
            // null becomes "".
            return "\"" + (name ?? "").Replace("\"", "\"\"") + "\"";
        }

        private static string ParameterName(string key)
        {
            // Keeps only letters, digits and '_', so "Total Dose" becomes @TotalDose; two keys
            // differing only in dropped characters map to the same parameter.
            return "@" + new string((key ?? "").Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());
        }

        private void IMessageBox_TextChanged(object sender, EventArgs e)
        {
            // The message box is visible exactly when it has text, however the text was set.
            if (IMessageBox.Text == "")
            {
                IMessageBox.Visible = false;
            }
            else
            {
                IMessageBox.Visible = true;
            }
        }

        private void timerMessage_Tick(object sender, EventArgs e)
        {
            // Clearing the text hides the box through TextChanged; stopping makes each timer run
            // fire once.
            IMessageBox.Text = "";
            timerMessage.Stop();
        }

        /// <summary>
        /// Drops tEPDsIssue and creates it again with the columns that Job and bOK_Click insert.
        /// All issue rows are lost and DIid numbering restarts, while rows in tEPDsDoses and the
        /// profile tables keep their old DIid values. The button starts hidden.
        /// </summary>
        private void bRecreateIssueTable_Click(object sender, EventArgs e)
        {
            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                connection.Open();

                string sql_ = @"
                    DROP TABLE tEPDsIssue";

                using (SQLiteCommand cmd = new SQLiteCommand(sql_, connection))
                {
                    cmd.ExecuteNonQuery();
                }
                sql_ = @"
                         CREATE TABLE tEPDsIssue(
	                        DIid integer PRIMARY KEY AUTOINCREMENT,
	                        Cid TEXT NOT NULL,
	                        Did TEXT NOT NULL,
	                        Status INT NOT NULL,
	                        Time TEXT NOT NULL,
                            IssueCount integer NULL,
	                        EPDDeviceThresholdId int NULL)
                        ";
                using (SQLiteCommand cmd = new SQLiteCommand(sql_, connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// GET form of the host call with CMD and Data in the query string. An
        /// HttpRequestException, including a non-success status, returns "0"; other exceptions
        /// reach the caller.
        /// </summary>
        private string GetAccFromWebServiceGET(string CMD, string Data) // JSON
        {
            string url = Program.HttpListenerAddress2 + "?CMD=" + Uri.EscapeDataString(CMD) +
                "&Data=" + Uri.EscapeDataString(Data);

            using (HttpClient client = new HttpClient())
                try
                {
                    HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                    response.EnsureSuccessStatusCode();
                    string jsonResponse = response.Content.ReadAsStringAsync().GetAwaiter().GetResult(); // Read response as string

                    return jsonResponse;
                }
                catch (HttpRequestException ex)
                {
                    Logging("Error: " + ex.Message);
                    return "0";
                }
            
        }

        /// <summary>
        /// Posts {"CMD":..., "Data":...} as JSON to the host and returns the raw reply body. Any
        /// exception, a non-success status included, is logged and turned into "0", which every
        /// caller treats as going offline. The call blocks its thread until the reply arrives;
        /// bOK_Click and bCancel_Click call it from the UI thread.
        /// </summary>
        private string GetAccFromWebService(string CMD, string Data) // JSON
        {
            using (HttpClient client = new HttpClient())
                try
                {
                    // The anonymous type's member names become the JSON property names CMD and
                    // Data.
                    var requestData = new { CMD, Data };
                    string jsonString = JsonConvert.SerializeObject(requestData);

                    // Convert JSON string to StringContent
                    var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = client.PostAsync(Program.HttpListenerAddress2, content).GetAwaiter().GetResult();
                    response.EnsureSuccessStatusCode();
                    string jsonResponse = response.Content.ReadAsStringAsync().GetAwaiter().GetResult(); // Read response as string
                    return jsonResponse;
                }
                catch (Exception ex)
                {
                    Logging("Error: " + ex.Message);
                    return "0";
                }
           
        }

        /// <summary>
        /// Async GET variant that returns only the "Acc" field of the reply, or null when the field
        /// is missing or the request fails.
        /// </summary>
        async Task<string> GetAccFromWebServiceAsync(string CMD, string Data)
        {
            string url = Program.HttpListenerAddress2 + "?CMD=" + Uri.EscapeDataString(CMD) +
                       "&Data=" + Uri.EscapeDataString(Data);

            using (HttpClient client = new HttpClient())
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    string jsonResponse = await response.Content.ReadAsStringAsync();  // Read response as string
                    JObject json = JObject.Parse(jsonResponse);  // Parse JSON string to JObject
                    string Acc = json["Acc"]?.ToString(); // Get value by key

                    return Acc;
                }
                catch (HttpRequestException ex)
                {
                    Logging("Error: " + ex.Message);
                    return null;
                }
        }
        private static async Task<string> SendRequestAsyncHTTPS(string IP, Dictionary<string, string> parameters)
        {
            string url = "https://" + IP + "/";
            string username = "allowed_user"; // Change to your username
            string password = "";             // Change to your password

            using (var handler = new HttpClientHandler())
            {
                using (var client = new HttpClient(handler))
                {
                    // Add Authorization header
                    var byteArray = System.Text.Encoding.UTF8.GetBytes($"{username}:{password}");
                    // Basic credentials are "user:password" in UTF-8, Base64-encoded, and set once
                    // on this client.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    try
                    {
                        // Create form URL-encoded content
                        var content = new FormUrlEncodedContent(parameters);

                        // Send the POST request
                        var response = await client.PostAsync(url, content);

                        // Ensure success and display response
                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            return responseContent;
                        }
                        else
                        {
                            return $"Request failed. Status code: {response.StatusCode}";
                        }
                    }
                    catch (HttpRequestException httpEx)
                    {
                        return $"HTTP Request Error: {httpEx.Message}";
                    }
                    catch (Exception ex)
                    {
                        return $"Unexpected Error: {ex.Message}";
                    }
                }
            }
        }

        string RemoveUnwantedCharacters(string input)
        {
            // Strips tabs, carriage returns and line feeds but keeps the indentation spaces. JSON
            // text escapes these characters inside strings, so only the layout from indented
            // serialization is removed; for example "{\n  \"A\": 1\n}" becomes "{  \"A\": 1}".
            return input
                .Replace("\t", "")  // Remove tabs
                .Replace("\n", "")  // Remove newlines
                .Replace("\r", "")  // Remove carriage returns
                .Trim();  // Remove leading and trailing spaces
        }

        /// <summary>
        /// Fills the task list from a comma-separated list of tThresholds codes. null means
        /// Program.DefaultTask and "" means every task, and a "0" entry adds a "-" choice. Rows
        /// come in Priority order; codes must match exactly, so "0, 5" does not match code 5
        /// because of the space. For example "0,5" against codes 5 and 7 gives "-" then the name
        /// for 5, shows the list, and preselects "-".
        /// </summary>
        private void FillThreshold(string Tasks)
        {
            if (Tasks == null)
            {
                Tasks = Program.DefaultTask;
            }

           

            if (lvDeviceAlarmThreshold.InvokeRequired)
            {
                // Calls itself on the UI thread and returns; Tasks has already been resolved, so
                // the default is not applied twice.
                lvDeviceAlarmThreshold.Invoke(new Action(() => FillThreshold(Tasks)));
                return;
            }

            var whiteList = Tasks.Split(',');
            // Redrawing is held until EndUpdate below, which runs even after a database error
            // because the catch is inside.
            lvDeviceAlarmThreshold.BeginUpdate(); // Prevents redrawing until all items are added
            lvDeviceAlarmThreshold.Items.Clear();
            if (Tasks == "" || whiteList.Contains("0"))
            {
                // Image 0 is the cancel icon; the hidden sub-item "0" is what bOK_Click reads as
                // the code.
                var emptyItem = new ListViewItem("-", 0); // '0' maps to the cancel icon
                emptyItem.SubItems.Add("0"); // Adding a sub-item as 'Data'
                lvDeviceAlarmThreshold.Items.Add(emptyItem);
            }
            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                try
                {
                    connection.Open();

                    string sql = "SELECT Code, Name FROM tThresholds ORDER BY Priority";

                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string id = reader.GetValue(0).ToString();

                                if (Tasks == "" || whiteList.Contains(id))
                                {
                                    // Image 1 is the task icon; sub-item 1 keeps the Code that
                                    // bOK_Click passes on.
                                    var item = new ListViewItem(reader.GetValue(1).ToString(), 1); // '1' maps to the task icon
                                    item.SubItems.Add(reader.GetValue(0).ToString()); // Adding a sub-item as 'Data'
                                    lvDeviceAlarmThreshold.Items.Add(item);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging($"Database read error: {ex.Message}");
                }

            }



            lvDeviceAlarmThreshold.EndUpdate(); // Allows updates to be seen
            // With one item or none there is nothing to choose, so list and caption are hidden and
            // bOK_Click takes the single item, if any, on its own.
            if (lvDeviceAlarmThreshold.Items.Count > 1)
            {

                lvDeviceAlarmThreshold.Visible = true;
                lblDeviceAlarmThreshold.Visible = true;
            }
            else
            {

                lvDeviceAlarmThreshold.Visible = false;
                lblDeviceAlarmThreshold.Visible = false;

            }
            // Preselects the first item, so OK works without touching the list.
            if (lvDeviceAlarmThreshold.Items.Count > 0)
            {
                lvDeviceAlarmThreshold.Items[0].Selected = true;
                lvDeviceAlarmThreshold.Select();
            }

        }

        private void timerTime_Tick(object sender, EventArgs e)
        {
            // Runs each second from the designer timer, on the UI thread.
            lTime.Text = DateTime.Now.ToString("HH:mm:ss");
        }





        private void Autosense_Resize(object sender, EventArgs e)
        {
            // Centres each panel horizontally 140 pixels from the top; for example a width of 1942
            // and a panel of 1161 give x = 971 - 580 = 391.
            panelSelectOperation.Location = new Point(this.Width / 2 - panelSelectOperation.Width / 2, 140);
            pictureProgress.Location = new Point(this.Width / 2 - pictureProgress.Width / 2, 140);
            panelDeissue.Location = new Point(this.Width / 2 - panelDeissue.Width / 2, 140);
            panelIssue.Location = new Point(this.Width / 2 - panelIssue.Width / 2, 140);
            panelEPD.Location = new Point(this.Width / 2 - panelEPD.Width / 2, 140);
            panelIDCard.Location = new Point(this.Width / 2 - panelIDCard.Width / 2, 140);
            panelDisabled.Location = new Point(this.Width / 2 - panelDisabled.Width / 2, 140);
            pictureProgress.Location = new Point(this.Width / 2 - pictureProgress.Width / 2, 140);
            // The message box is centred the same way but sits 710 pixels down, below the panels.
            IMessageBox.Location = new Point(this.Width / 2 - IMessageBox.Width / 2, 710);

        }

        /// <summary>
        /// Completes an issue on the UI thread after Job has left the task panel open. It picks the
        /// threshold, checks the connection, writes the wearer data to the dosimeter and waits for
        /// its acceptance. It then records an "I" row locally, reports "Issue2" to the host when
        /// online, pulses the relay and hides the panel. Every failure hides the panel and resets
        /// free.
        /// </summary>
        private void bOK_Click(object sender, EventArgs e)
        {
        

            var RelayTime = Program.RelayAfterIssue;

            tEPDsDeviceThresholds EPDDeviceThreshold = null;

            // With a real choice shown, OK without a selection does nothing and the panel stays
            // open.
            if (lvDeviceAlarmThreshold.Items.Count > 1)
            {
                if (lvDeviceAlarmThreshold.SelectedItems.Count == 0)
                {
                    return;
                }
                // Sub-item 1 holds the threshold code stored by FillThreshold.
                EPDDeviceThreshold = DosiBase.Classes.EPDDeviceThreshold.ReadEpdDeviceThreshold(lvDeviceAlarmThreshold.SelectedItems[0].SubItems[1].Text);
            }

            // A single item is used without a selection; with no items the threshold stays null.
            if (lvDeviceAlarmThreshold.Items.Count == 1)
            {
                
                EPDDeviceThreshold = DosiBase.Classes.EPDDeviceThreshold.ReadEpdDeviceThreshold(lvDeviceAlarmThreshold.Items[0].SubItems[1].Text);
            }

            


            if (!Program.EpdStack.EpdConnected)
            {
                SetStatus(lStatus, Program.Translate("Dosimeter is not connected!"), Color.Orange);
                free = true;
                // Set directly because this handler already runs on the UI thread.
                panelIssue.Visible = false;
                return;
            }

            EPD EPD = new EPD(Program.EPDCom);
            // A fresh reader object is opened for the write, separate from the one Job used.
            EPD.InitDevice();

            try
            {
                // Uses the wearer fields gathered by Job's issue pass: the card value or the
                // host's replacements.
                EPD.Issue(this.WearerPrimaryID, WearerID2, WearerID3, this.WearerName, EPDDeviceThreshold);
            }
            catch (Exception ex)
            {
                SetStatus(lStatus, Program.Translate("Issuing dosimeter cancelled: Dosimeter is not connected"), Color.Orange);
                Logging("Issuing dosimeter cancelled " + ex.Message);
                free = true;
                panelIssue.Visible = false;
                return;
            }

            // The dosimeter must confirm the issue; otherwise nothing is stored locally or sent to
            // the host.
            if (!EPD.IssueAccept())
            {
                SetStatus(lStatus, Program.Translate("Issuing dosimeter cancelled") + ": " + EPD.DeviceID.ToString(), Color.Orange);
                Logging("Issuing dosimeter cancelled " + EPD.DeviceID.ToString());
                free = true;
                panelIssue.Visible = false;
                return;
            }


            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                connection.Open();
                // An issue row carries the card ID, Status "I" and the chosen threshold code, and
                // leaves IssueCount empty.
                string query = @"
                      INSERT INTO tEPDsIssue (Cid, Did,Status,Time,EPDDeviceThresholdId)
                      VALUES (@Cid, @Did,@Status,@Time,@EPDDeviceThresholdId)";

                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    cmd.Parameters.AddWithValue("@Cid", WearerPrimaryID);
                    cmd.Parameters.AddWithValue("@Did", EPD.DeviceID.ToString());
                    cmd.Parameters.AddWithValue("@Status", "I");
                    cmd.Parameters.AddWithValue("@Time", DateTime.Now.ToString());
                    cmd.Parameters.AddWithValue("@EPDDeviceThresholdId",Convert.ToString(EPDDeviceThreshold?.Code));
                    cmd.ExecuteNonQuery();
                }

                connection.Close();
            }

            if (Online)
            {

                var DataToPost = new Dictionary<string, object>
                {
                    ["Terminal"] = Program.TerminalName,
                    ["IDCard"] = ComValue,
                    ["EPDID"] = EPD.DeviceID.ToString(),
                    ["Date"] = DateTime.Now.ToString("s"),
                    ["Task"] = Convert.ToString(EPDDeviceThreshold?.Code),
                };

                var json = JsonConvert.SerializeObject(DataToPost, Formatting.Indented);

                var response = GetAccFromWebService("Issue2", RemoveUnwantedCharacters(json));

                if (response == "0")
                {
                    Online = false;
                    Logging("Set OffLine");
                }
                else
                {
                    var jsonResult = JObject.Parse(response);
                    string Message = jsonResult["Message"]?.ToString();
                    // A missing Message is null, which passes this test but is then ignored by
                    // SetStatus.
                    if (Message !="")
                    {
                        SetStatus(IMessageBox, Message);
                    }
                    int relay;
                    if (int.TryParse(jsonResult["Relay"]?.ToString(), out relay))
                    {
                        RelayTime = relay;
                    }

                }
            }
            // Uses the host's "Relay" value when it was an integer, otherwise
            // Program.RelayAfterIssue.
            Relay(RelayTime);
            SetStatus(lStatus, Program.Translate("Take your dosimeter"), Color.Green);
            SetPanel(panelIssue, '0');

            Logging("Issued dosimeter " + EPD.DeviceID.ToString());
            free = true;
        }

        /// <summary>
        /// Reports the cancel to the host under the "Error" command using LastEpd, then hides the
        /// panel. LastEpd stays set, so Job does not start a new issue for this dosimeter until it
        /// leaves the reader.
        /// </summary>
        private void bCancel_Click(object sender, EventArgs e)
        {
            SetStatus(lStatus, Program.Translate("Issuing of the dosimeter has been cancelled"), Color.Orange);
            Logging("Issuing of the dosimeter has been cancelled");
            if (Online)
            {

                var DataToPost = new Dictionary<string, object>
                {
                    ["Terminal"] = Program.TerminalName,
                    ["IDCard"] = ComValue,
                    ["EPDID"] = LastEpd.ToString(),
                    ["Operation"] = "IssueCancel",
                    ["date"] = DateTime.Now.ToString("s"),
                    ["Reason"] = "Issue canceled by user"
                };

                var json = JsonConvert.SerializeObject(DataToPost, Formatting.Indented);
                var response = GetAccFromWebService("Error", RemoveUnwantedCharacters(json));
                if (response == "0")
                {
                    Online = false;
                }
            }

            SetPanel(panelIssue, '0');
            free = true;
        }

        /// <summary>
        /// Switches the relay on for a number of seconds, or off for zero or less. Any pending
        /// off-timer is disposed first, so a new call restarts the countdown and Relay(0) cancels
        /// it. With the relay disabled the method returns after logging and timer cleanup. For
        /// example Relay(5) sends "1" and starts a 5000 ms timer whose elapse calls Relay(0), which
        /// sends "0".
        /// </summary>
        private void Relay(int seconds)
        {


            Logging("Relay " + seconds.ToString());
            StopAndDisposeTimer();
            if (!Program.RelayEnabled)
            {
                return;
            }

            
            bool Enable = seconds > 0;
            string Command = Enable ? "1" : "0"; // Toggle or fixed state

            // Run the USB relay command
            RunUsbSwitchCommand(Command);

            if (Enable)
            {
                // Turns the relay off after `seconds`
                timerRelay = new System.Timers.Timer(seconds * 1000);
                // One-shot: the relay goes off once and the elapsed handler disposes the timer.
                timerRelay.AutoReset = false;

                timerRelay.Elapsed += TimerRelay_Elapsed;
                timerRelay.Start();
            }

           
            SetPictogram(pictureRelay, Enable);
        }


        /// <summary>
        /// Raised on a thread-pool thread. The timer is released first; Relay(0) then runs on the
        /// UI thread and finds no timer left to stop.
        /// </summary>
        private void TimerRelay_Elapsed(object sender, ElapsedEventArgs e)
        {
            
            timerRelay?.Stop();
            timerRelay?.Dispose();

            timerRelay = null; // Ensure the variable is cleared
            if (this.InvokeRequired) // Ensure we are on the right thread
            {
                this.Invoke(new Action(() => Relay(0)));
                return;
            }
            Relay(0);
        }


        /// <summary>
        /// Leaves timerRelay null, so a later call or the elapsed handler does nothing twice.
        /// </summary>
        private void StopAndDisposeTimer()
        {
            if (timerRelay != null)
            {
                timerRelay.Stop();
                timerRelay.Dispose();
                timerRelay = null;
            }
        }

        /// <summary>
        /// Runs the relay helper program from the application folder with the argument "1" or "0"
        /// and no window. It blocks until the helper closes its output, and logs that output. Start
        /// failures and a null process are logged, never thrown.
        /// </summary>
        private void RunUsbSwitchCommand(string argument)
        {
            string exePath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "USBswitchCmd.exe");

            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = exePath,
                Arguments = " " + argument,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            try
            {
                using (Process process = Process.Start(psi))
                {
                    if (process != null)
                    {
                        string result = process.StandardOutput.ReadToEnd();
                        Logging($"{result}"); // Log output if needed
                    }
                    else
                    {
                        Logging("Process could not be started.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logging($"Error executing USBswitchCmd.exe: {ex.Message}");
            }
        }
        private void TimerRelay_Tick(object sender, EventArgs e)
        {
            // Switches the relay off through Relay, which also drops any pending off-timer.
            Relay(0); // Trigger relay OFF after timer ends
        }
        /// <summary>
        /// Deletes every row of Table. The name is concatenated into the SQL, and the HTTP caller
        /// checks it against a fixed list first. The return text, such as "tLog Deleted", becomes
        /// the HTTP answer.
        /// </summary>
        private string DeleteTableData(string Table)
        {
            string query = "delete from " + Table;
            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                connection.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                {
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
            return Table + " Deleted";
        }

        /// <summary>
        /// Exports a table as an indented JSON array of column → value objects, with SQL NULL as
        /// JSON null; an empty table gives "[]". The name is concatenated into the SQL, and the
        /// HTTP caller checks it against a fixed list first.
        /// </summary>
        private string GetTableAsJson(string Table)
        {
            var rows = new List<Dictionary<string, object>>();
            string query = "SELECT * FROM " + Table;
            string result;
            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();

                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }

                        rows.Add(row);
                    }
                }

            }



            result = JsonConvert.SerializeObject(rows, Formatting.Indented);

            // The serialized text is parsed once more; a parse failure throws instead of sending
            // the answer.
            if (!IsValidJson(result))
            {
                throw new Exception("Generated JSON is not valid.");
            }

            return result;
        }

        private bool IsValidJson(string json)
        {
            // Any parse exception means false; nothing is kept from the parsed token.
            try
            {
                JToken.Parse(json);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sequential layout with eight 16-bit fields in this order, matching the Windows
        /// SYSTEMTIME structure passed to Program.SetSystemTime.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public ushort Year, Month, DayOfWeek, Day;
            public ushort Hour, Minute, Second, Milliseconds;
        }
        

        /// <summary>
        /// Treats the given parts as local time and converts them to UTC before passing them on,
        /// since SetSystemTime expects UTC. For example 12:00 local in a UTC+2 zone is sent as
        /// 10:00. Parts out of range, such as month 13, make the DateTime constructor throw.
        /// </summary>
        private void SetTime(int year, int month, int day, int hour, int minute, int second)
        {
            DateTime localTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local);
            DateTime utcTime = localTime.ToUniversalTime();

            SYSTEMTIME systemTime = new SYSTEMTIME
            {
                Year = (ushort)utcTime.Year,
                Month = (ushort)utcTime.Month,
                Day = (ushort)utcTime.Day,
                DayOfWeek = (ushort)utcTime.DayOfWeek,
                Hour = (ushort)utcTime.Hour,
                Minute = (ushort)utcTime.Minute,
                Second = (ushort)utcTime.Second,
                Milliseconds = (ushort)utcTime.Millisecond
            };

            bool result = Program.SetSystemTime(ref systemTime);

            if (result)
            {
                Logging("System time updated successfully.");
            }
            else
            {
                // On failure the last Win32 error code is logged for diagnosis.
                Logging("Failed to update system time. Error code: " + Marshal.GetLastWin32Error());
            }
        }


        /// <summary>
        /// Logs the message and, while online, sends it to the host under the "Error" command; a
        /// "0" reply switches the terminal offline.
        /// </summary>
        private void MessageToServer(string DeviceID, string Message)
        {
            Logging(Message);
            if (Online)
            {
                var DataToPost = new Dictionary<string, object>
                {
                    ["Terminal"] = Program.TerminalName,
                    ["EPDID"] = DeviceID,
                    ["Operation"] = "Error",
                    ["Date"] = DateTime.Now.ToString("s"),
                    ["Message"] = Message,
                };

                var json = JsonConvert.SerializeObject(DataToPost, Formatting.Indented);
                var response = GetAccFromWebService("Error", RemoveUnwantedCharacters(json));
                if (response == "0")
                {
                    Online = false;
                    Logging("Set OffLine");
                }
            }
        }

        private void bIssue_Click(object sender, EventArgs e)
        {
            // Hides the choice panel and sets Operation, which ends Job's wait loop with the issue
            // path.
            SetPanel(panelSelectOperation, '0');
            Operation = "I";
        }

        private void bDeIssue_Click(object sender, EventArgs e)
        {
            // Hides the choice panel and sets Operation, which ends Job's wait loop with the
            // de-issue path.
            SetPanel(panelSelectOperation, '0');
            Operation = "D";
        }
    }
}
