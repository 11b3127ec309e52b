/*
 * Entry point for a Windows Forms dosimeter terminal. It keeps a single instance through a named
 * mutex, and on first run it creates the SQLite database with its tables and default configuration
 * rows. It then fills static fields from an INI file and the tConfiguration table and loads a
 * translation dictionary. After that it opens the EPD stack, checks a local licence key and only
 * then runs the Autosense form. The public static fields act as shared global state for the rest
 * of the program, so ReadLocalSettings must finish before any form reads them.
 */
using DosiBase.Classes;
using DosiBase.Forms;
using DosiBase.Local;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DosiBase
{
    static class Program
    {
        /// <summary>
        /// Roaming AppData folder with a trailing backslash, so the INI and database file names
        /// below are appended directly.
        /// </summary>
        public static string StartUpFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\DosiTerminal\";
        public static string FileIni = StartUpFolder + "DosiBase.ini";
        public static string dbFile = StartUpFolder + @"database.db";
        /// <summary>
        /// LoadLang appends the Language setting to this path as the file name of the translation
        /// file.
        /// </summary>
        public static string LanguageFolder = Path.GetDirectoryName(Application.ExecutablePath) + @"\LANG\";

        public const string PRODUCT_NAME = "DosiBase Terminal";

        /// <summary>
        /// Kept as a string and clamped to 0–10 by ReadSettings, falling back to "2"; NumberFormat
        /// and FormatNumber build on it.
        /// </summary>
        public static string DigitsAfterDecimal;
        public static string Unit;
        public static decimal UnitCoefficient = 1;
        public static string PIN;
        public static string EPDCom;
        public static string IDCardCom;
        /// <summary>
        /// Built by ReadSettings from the first IPv4 address of this host plus the HttpListenerPort
        /// INI value.
        /// </summary>
        public static string HttpListenerAddress;
        /// <summary>
        /// Reset to the loopback address on each ReadSettingsDB call and replaced by the ServerIP
        /// configuration row when present.
        /// </summary>
        public static string HttpListenerAddress2;
        public static string TerminalName = "";
        /// <summary>
        /// Default used until ReadSettingsDB reads a ConnectionTimeout row; an unparsable row value
        /// gives 5 instead.
        /// </summary>
        public static int ConnectionTimeout = 15;
        public static bool WriteRealTimeClock = false;
        public static bool ProfileReadOnDeIssue = false;
        public static bool ShowLog = false;
        public static bool ClearEPDOnDeissue = false;
        public static bool GetEPDCalibrationDUEDate = false;
        public static bool UseCoefficients;
        public static bool AutomaticIssueDeissue = true;
        public static string DefaultTask = "";
        public static bool RelayEnabled = true;
        public static int RelayAfterIssue = 10;
        public static int RelayAfterDeIssue = 10;
        public static string DosibaseActivationServer;
        public static string Language;
        public static int LastSelectedThreshold = 0;
        public static List<DosimeterElementType> AvailableElementTypes = new List<DosimeterElementType>();

        public static string FullDateTimeFormat;
        public static string FullDateFormat;
        public static string FormatNumber;

        public static EdpStack EpdStack;

        /// <summary>
        /// Source/translation pairs appended by LoadLang and searched by Translate; nothing shown
        /// clears it.
        /// </summary>
        private static List<Lang> Dictionary = new List<Lang>();

        /// <summary>
        /// Read from the INI file; ValidateLocalKey may replace it with a value entered in the
        /// LoginKey dialog.
        /// </summary>
        public static string LocalKey { get; set; }

        public static string PRODUCT_VERSION
        {
            get
            {
                return typeof(Program).Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Standard numeric format string, e.g. DigitsAfterDecimal "3" gives "N3", which prints
        /// group separators and three decimals.
        /// </summary>
        public static string NumberFormat
        {
            get
            {
                return "N" + DigitsAfterDecimal;
            }
        }

        public static string EPDUnit = "uSv";

        /// <summary>
        /// Stored in a static field so the owned mutex stays referenced for the whole process
        /// lifetime.
        /// </summary>
        public static Mutex mutex;

        public static bool ForcedExit = false;

        /// <summary>
        /// Win32 SetSystemTime takes UTC; SetLastError lets a caller read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetSystemTime", SetLastError = true)]
        public static extern bool SetSystemTime(ref Autosense.SYSTEMTIME st);

        public static List<tDoseType> DoseType = new List<tDoseType>(); 

        /// <summary>
        /// Built during type initialisation from dbFile; every method here opens its own connection
        /// with it.
        /// </summary>
        public static string connectionString = "Data Source=" + dbFile + ";Version=3;";

        [STAThread]
        static void Main()
        {
            bool instanceCountOne;

            // instanceCountOne is true only when this call created the mutex; a second instance
            // finds it existing and stops after the message.
            mutex = new Mutex(true, "MyDosibaseMutexName", out instanceCountOne);
            if (!instanceCountOne)
            {
                // No dictionary is loaded yet at this point, so Translate returns the text
                // unchanged.
                MessageBox.Show(Translate("Application is already running!"));
                return;
            }

            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Veritabanı yoksa oluştur
            if (!File.Exists(dbFile))
            {
                // Creates an empty database file; the tables and default rows below are created
                // only on this first-run path.
                SQLiteConnection.CreateFile(dbFile);
                MessageBox.Show("Database '" + dbFile + "' has been created!");

                // Veritabanını açık tut
                using (var conn = new SQLiteConnection(connectionString))
                {
                    // All tables and default rows are created over this one open connection.
                    conn.Open();

                    // tThresholds
                    string createQuery = @"
                    CREATE TABLE tThresholds(
	                    Id integer NOT NULL,
                        Code TEXT NOT NULL,
                        Name TEXT NOT NULL,
                        Priority int NULL,
                        Type TEXT NULL,
                        Hp10DoseAlarm REAL NULL,
                        Hp07DoseAlarm REAL NULL,
                        Hp10GDoseAlarm REAL NULL,
                        Hp10NDoseAlarm REAL NULL,
                        
                        Hp10DoseWarning REAL NULL,
                        Hp07DoseWarning REAL NULL,
                        Hp10GDoseWarning REAL NULL,
                        Hp10NDoseWarning REAL NULL,
                        
                        Hp10RateAlarm REAL NULL,
                        Hp07RateAlarm REAL NULL,
                        Hp10GRateAlarm REAL NULL,
                        Hp10NRateAlarm REAL NULL,
                        
                        Hp10RateWarning REAL NULL,
                        Hp07RateWarning REAL NULL,
                        Hp10GRateWarning REAL NULL,
                        Hp10NRateWarning REAL NULL,
	                    StayTime int NULL  )                 
                    ";
                    // tThresholds declares no primary key, so Id values are supplied by whoever
                    // inserts rows.
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();

                    // tEPDsIssue
                    createQuery = @"
                         CREATE TABLE tEPDsIssue(
	                        DIid integer PRIMARY KEY AUTOINCREMENT,
	                        Cid TEXT NOT NULL,
	                        Did TEXT NOT NULL,
	                        Status INT NOT NULL,
	                        Time TEXT NOT NULL,
                            IssueCount integer NULL,
	                        EPDDeviceThresholdId int NULL)
                        ";
                    // DIid identifies one issue record; tEPDsDoses, tProfileDose and
                    // tDoseProfileEvent carry a DIid column to refer to it, without declared
                    // foreign keys.
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();

                    // tEPDsDoses
                    createQuery = @"
                    CREATE TABLE tEPDsDoses(
	                    Did integer PRIMARY KEY AUTOINCREMENT,
                        DIid integer NOT NULL,
                        Hp10Dose REAL NULL,
                        Hp07Dose REAL NULL,
                        Hp10GDose REAL NULL,
                        Hp10NDose REAL NULL,
                        
                        Hp10DosePeak REAL NULL,
                        Hp07DosePeak REAL NULL,
                        Hp10GDosePeak REAL NULL,
                        Hp10NDosePeak REAL NULL,

                        Hp10DosePeakTimeUTC TEXT NULL,
                        Hp07DosePeakTimeUTC TEXT NULL,
                        Hp10GDosePeakTimeUTC TEXT NULL,
                        Hp10NDosePeakTimeUTC TEXT NULL
	                    )";
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();

                    // tProfileDose
                    createQuery = @"
                    CREATE TABLE tProfileDose(
	                    PDid integer PRIMARY KEY AUTOINCREMENT,
                        DIid integer NOT NULL,
                        Id integer NOT NULL,
                        UTC TEXT NULL,
                        Value Real NULL
	                    ) ";
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();

                    // tDoseProfileEvent
                    createQuery = @"
                    CREATE TABLE tDoseProfileEvent(
	                    PDid integer PRIMARY KEY AUTOINCREMENT,
                        DIid integer NOT NULL,
                        Id integer NOT NULL,
                        UTC TEXT NULL,
                        EventDecoded TEXT NULL,
                        Value Real NULL
	                    )";
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();

                    // tConfiguration
                    createQuery = @"
                                 CREATE TABLE tConfiguration(
	                                Cid integer PRIMARY KEY AUTOINCREMENT,
	                                RefID int NOT NULL,
	                                Name TEXT NOT NULL,
                                    Type TEXT NOT NULL,
	                                Value string NULL
	                                ) ";
                    // The Value column's declared type "string" gets numeric affinity in SQLite,
                    // so '10' is stored as an integer, though ToString still reads it back as
                    // "10".
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();

                    // Defaults insert
                    string defaultInsert = @" Insert into tConfiguration (RefID,Name,Type,Value) values (11,'TerminalName','T','Test' );
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (12,'ServerIP','T','192.168.0.10:8801');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (13,'ConnectionTimeout','N','10');                                            
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (14,'ShowLog','B', 'F');                                            
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (15,'Language','T', 'EN');                                            
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (16,'PIN','T', '');                                            
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (21,'GetEPDCalibrationDUEDate','B','F');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (22,'ClearDoseWhenReturn','B', 'F');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (23,'TimeSyncOnIssue','B', 'F');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (24,'ProfileReadOnDeIssue','B', 'F');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (31,'DefaultTask','T', '');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (32,'AutomaticIssueDeissue','B', 'T');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (41,'RelayEnabled','B', 'F'); 
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (42,'RelayAfterIssue','N', '10');
                                            Insert into tConfiguration (RefID,Name,Type,Value) values (43,'RelayAfterDeIssue','N', '10');
                                            ";
                    // System.Data.SQLite runs every semicolon-separated statement in one
                    // ExecuteNonQuery. Type codes are T for text, N for number and B for a boolean
                    // stored as 'T' or 'F', which ReadSettingsDB compares against "T".
                    using (SQLiteCommand command = new SQLiteCommand(defaultInsert, conn))
                        command.ExecuteNonQuery();

                    // tLog
                    createQuery = @"
                          CREATE TABLE tLog(
	                          Lid integer PRIMARY KEY AUTOINCREMENT,
	                          time TEXT NOT NULL,
	                          value string NOT NULL
	                          )";
                    // Log table filled by WriteLog with a formatted time string and a message.
                    using (SQLiteCommand command = new SQLiteCommand(createQuery, conn))
                        command.ExecuteNonQuery();
                }
            }

            try
            {
                // Must run before EdpStack is built, because EPDCom comes from the INI file; a
                // missing INI file throws here and ends in the catch below.
                ReadLocalSettings();

                try
                {
                    // Any failure building the stack is swallowed, which leaves EpdStack null
                    // while the application continues.
                    EpdStack = new EdpStack(EPDCom);
                }
                catch { }

                // Autosense runs only when the licence key validates; otherwise Main returns and
                // the process ends.
                if (ValidateLocalKey())
                {
                    Application.Run(new Autosense());
                }
            }
            catch (Exception e)
            {
                // Any exception from settings loading or from the running form is shown as a
                // translated message, after which Main returns.
                MessageBox.Show(Translate("Error") + "!" + Environment.NewLine + e.Message);
            }
        }

        /// <summary>
        /// ReadSettings must come first, since ReadSettingsDB and FormatNumber depend on values it
        /// sets. LoadLang must come before the element types, because their constructor translates
        /// names.
        /// </summary>
        static void ReadLocalSettings()
        {
            ReadSettings();
            ReadSettingsDB();

            LoadLang();

            // Built from the current culture, e.g. en-US gives "M/d/yyyy h:mm:ss tt".
            FullDateTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            FullDateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // Each call appends, so the five entries appear once only because Main calls this
            // method once.
            AvailableElementTypes.Add(new DosimeterElementType(ElementType.None));
            AvailableElementTypes.Add(new DosimeterElementType(ElementType.Hp1000));
            AvailableElementTypes.Add(new DosimeterElementType(ElementType.Hp0300));
            AvailableElementTypes.Add(new DosimeterElementType(ElementType.Hp0007));
            AvailableElementTypes.Add(new DosimeterElementType(ElementType.Hn));

            // Culture's zero digit, decimal separator, then DigitsAfterDecimal zeros, e.g. '0',
            // '.' and "2" give "0.00"; DigitsAfterDecimal already holds an integer from 0 to 10
            // here.
            FormatNumber = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NativeDigits[0] + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "".PadLeft(Convert.ToInt32(DigitsAfterDecimal), System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NativeDigits[0].ToCharArray()[0]);

        }
        static void ReadSettings()
        {
            // Lines starting with '#' or ';' and blank lines are dropped; StartsWith is checked on
            // the untrimmed line, so an indented '#' line is kept.
            IEnumerable<string> fileRows = File.ReadAllLines(FileIni).Where(s => !s.StartsWith("#") && !s.StartsWith(";") && !IsNullOrWhiteSpace(s)).ToList();

            EPDCom = AssignSetting(fileRows, "EPDCom");            
            // GetLocalIPAddress throws when the host has no IPv4 address, which aborts startup
            // through Main's catch.
            HttpListenerAddress = "http://" + GetLocalIPAddress() + ":" + AssignSetting(fileRows, "HttpListenerPort") + "/";
            IDCardCom = AssignSetting(fileRows, "IDCardCom");
            LocalKey = AssignSetting(fileRows, "LocalKey");
            DigitsAfterDecimal = AssignSetting(fileRows, "DigitsAfterDecimal");
            // Clamps the value, e.g. "15" becomes "10" and "-1" becomes "0"; a non-numeric value
            // such as "abc" makes Convert.ToInt32 throw and the catch sets "2".
            try
            {
                if (Convert.ToInt32(DigitsAfterDecimal) > 10)
                {
                    DigitsAfterDecimal = "10";
                }

                if (Convert.ToInt32(DigitsAfterDecimal) < 0)
                {
                    DigitsAfterDecimal = "0";
                }

            }
            catch
            {
                DigitsAfterDecimal = "2";
            }

            Unit = AssignSetting(fileRows, "Unit");            
            // Only "true" in any letter case enables coefficients; any other value, including an
            // absent key, gives false.
            if (AssignSetting(fileRows, "UseCoefficients").ToLower() == "true")
            {
                UseCoefficients = true;
            }
            else
            {
                UseCoefficients = false;
            }

            DosibaseActivationServer = AssignSetting(fileRows, "DosibaseActivationServer").ToLower();
            
        }
        /// <summary>
        /// Reads every tConfiguration row and matches it by Name; unknown names are ignored and a
        /// later duplicate row overwrites an earlier one. A database error is shown in a message
        /// box and leaves the fields at their previous values.
        /// </summary>
        public static void ReadSettingsDB()
        {

            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connectionString))
            {
                try
                {
                    m_dbConnection.Open();
                    string query = "SELECT * FROM tConfiguration";

                    using (SQLiteCommand command = new SQLiteCommand(query, m_dbConnection))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Set before the loop so each call starts from the loopback default unless
                        // a ServerIP row is found.
                        HttpListenerAddress2 = "http://127.0.0.1/";

                        while (reader.Read())
                        {
                            if (reader["Name"].ToString() == "TerminalName")
                            {
                                TerminalName = reader["value"].ToString();
                            }

                            if (reader["Name"].ToString() == "ConnectionTimeout")
                            {
                                // TryParse writes straight into ConnectionTimeout; on failure it
                                // holds 0 and the conditional replaces that with 5, e.g. "abc"
                                // gives 5.
                                ConnectionTimeout = int.TryParse(reader["value"].ToString(), out ConnectionTimeout) ? ConnectionTimeout : 5;
                            }

                            if (reader["Name"].ToString() == "Language")
                            {
                                Language = reader["value"].ToString();
                            }

                            if (reader["Name"].ToString() == "PIN")
                            {
                                PIN = reader["value"].ToString().Trim();
                            }
                            
                            if (reader["Name"].ToString() == "DefaultTask")
                            {
                                DefaultTask = reader["value"].ToString();
                            }

                            if (reader["Name"].ToString() == "AutomaticIssueDeissue")
                            {
                                // Boolean rows are true only for exactly "T"; "t", "True" or an
                                // empty value all give false.
                                AutomaticIssueDeissue = reader["value"].ToString() == "T";
                            }

                            if (reader["Name"].ToString() == "TimeSyncOnIssue")
                            {
                                WriteRealTimeClock = reader["value"].ToString() == "T";
                            }

                            if (reader["Name"].ToString() == "ClearDoseWhenReturn")
                            {
                                ClearEPDOnDeissue = reader["value"].ToString() == "T";
                            }
                                                       
                            if (reader["Name"].ToString() == "GetEPDCalibrationDUEDate")
                            {
                                GetEPDCalibrationDUEDate = reader["value"].ToString() == "T";
                            }

                            if (reader["Name"].ToString() == "ProfileReadOnDeIssue")
                            {
                                ProfileReadOnDeIssue = reader["value"].ToString() == "T";
                            }

                            if (reader["Name"].ToString() == "ShowLog")
                            {
                                ShowLog = reader["value"].ToString() == "T";
                            }

                            if (reader["Name"].ToString() == "RelayEnabled")
                            {
                                RelayEnabled = reader["value"].ToString() == "T";
                            }

                            if (reader["Name"].ToString() == "RelayAfterIssue")
                            {
                                // An unparsable value gives 10, the same as the field's default.
                                RelayAfterIssue = int.TryParse(reader["value"].ToString(), out RelayAfterIssue) ? RelayAfterIssue : 10;
                            }

                            if (reader["Name"].ToString() == "RelayAfterDeIssue")
                            {
                                RelayAfterDeIssue = int.TryParse(reader["value"].ToString(), out RelayAfterDeIssue) ? RelayAfterDeIssue : 10;
                            }

                            if (reader["Name"].ToString() == "ServerIP")
                            {
                                string serverIP = reader["value"].ToString();
                                HttpListenerAddress2 = "http://" + serverIP + "/";
                            }

                        }

                        // During startup FullDateTimeFormat is still null at this point, so
                        // WriteLog's DateTime.ToString uses the general date/time format.
                        WriteLog("Read Settings from DB");
                        // Loads the dictionary for the Language just read; ReadLocalSettings calls
                        // LoadLang again, which appends duplicates, but Translate takes the first
                        // match, so results do not change.
                        LoadLang();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Database read error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the text after '=' on the first filtered line that starts with the key, trimmed,
        /// e.g. "EPDCom = COM3" gives "COM3". The match is by prefix, so a longer key sharing the
        /// prefix can match. A value containing '=' keeps only the part before the next '='. A
        /// matching line with no '=' throws IndexOutOfRangeException.
        /// </summary>
        static string AssignSetting(IEnumerable<string> Settings, string Setting)
        {
            if (Settings.Where(s => s.StartsWith(Setting)).ToList().Count > 0)
            {
                string line = Settings.Where(s => s.StartsWith(Setting)).ToList().First();
                string[] lineData = line.Split('=');
                return lineData[1].Trim();
            }
            else
            {
                // Defaults used when no line matches; keys not listed here get an empty string.
                switch (Setting)
                {
                    case "ErrorLog": return StartUpFolder + PRODUCT_NAME + ".err";
                    case "ImportFolder": return StartUpFolder;
                    case "Language": return "";
                    case "DigitsAfterDecimal": return "2";
                    case "Unit": return "default";
                    case "ComNo": return "1";
                    case "ClearEPDOnDeissue": return "false";
                    case "UseCoefficients": return "false";
                    case "DailyBackground": return "0";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Opens a new connection per call; any database exception propagates to the caller.
        /// </summary>
        public static void WriteLog(string Message)
        {
            using (SQLiteConnection m_dbConnection = new SQLiteConnection(connectionString))
            {
                m_dbConnection.Open();

                string query = @"
                                INSERT INTO tLog (Time,Value) 
                                VALUES (@Time,@Value) ";
                using (SQLiteCommand command = new SQLiteCommand(query, m_dbConnection))
                {
                    command.Parameters.AddWithValue("@Time", DateTime.Now.ToString(FullDateTimeFormat));
                    command.Parameters.AddWithValue("@Value", Message);

                    command.ExecuteNonQuery();
                }

                m_dbConnection.Close();
            }            
        }

        /// <summary>
        /// Matches ignoring case and surrounding spaces, returns the first hit, and falls back to
        /// the input text when nothing matches; a null Text throws NullReferenceException.
        /// </summary>
        public static string Translate(string Text)
        {
            Lang lang = Dictionary.Find(l => l.From.ToUpper().Trim() == Text.ToUpper().Trim());
            if (lang == null)
            {
                return Text;
            }
            else
            {
                return lang.To;
            }
        }

        /// <summary>
        /// Nothing is loaded when Language is empty or the file is missing. Otherwise the file is
        /// read as alternating lines, a source text followed by its translation. Comment and blank
        /// lines are removed before pairing, so they do not shift the pairs.
        /// </summary>
        static void LoadLang()
        {
            string LanguageFile = LanguageFolder + Language;
            if (string.IsNullOrEmpty(Language) || !File.Exists(LanguageFile))
            {
                return;
            }

            string[] lines = File.ReadAllLines(LanguageFile).Where(s => !s.StartsWith("#") && !s.StartsWith(";") && !IsNullOrWhiteSpace(s)).ToArray();

            for (long i = 0; i < lines.Length; i += 2)
            {
                // With an odd count the last line has no partner and maps to itself, e.g. lines A,
                // B, C give A→B and C→C.
                if (i + 1 == lines.Length)
                {
                    Dictionary.Add(new Lang(lines[i].Trim(), lines[i].Trim()));
                }
                else
                {
                    Dictionary.Add(new Lang(lines[i].Trim(), lines[i + 1].Trim()));
                }
            }
        }

        /// <summary>
        /// Same result as string.IsNullOrWhiteSpace: true for null, empty or whitespace-only
        /// strings.
        /// </summary>
        public static bool IsNullOrWhiteSpace(string s)
        {
            if (string.IsNullOrEmpty(s)) return true;
            if (string.IsNullOrEmpty(s.Trim())) return true;
            return false;
        }

        /// <summary>
        /// Returns the first IPv4 address in the order the DNS host entry lists them, ignoring IPv6
        /// entries.
        /// </summary>
        static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// An empty key opens the key dialog first. Control returns here either way, and validation
        /// runs on whatever LocalKey then holds.
        /// </summary>
        static bool ValidateLocalKey()
        {
            if (string.IsNullOrWhiteSpace(LocalKey))
            {
                AddLocalKeyToInit("");
            }

            var key = new KeyGenerationProcesor();
            // The outcome depends only on KeyIsValid of the returned LocalKeyData; the second
            // argument is passed as null.
            LocalKeyData localKeyData = key.ValidateKey(LocalKey, null);
            if (!localKeyData.KeyIsValid)
            {
                MessageBox.Show("License key Invalid");
                return false;
            }

            return true;
        }

        /// <summary>
        /// On OK the entered key is saved to the INI file and then to LocalKey; on any other result
        /// Application.Exit is called.
        /// </summary>
        static void AddLocalKeyToInit(string Message)
        {
            using (LoginKey localKeyForm = new LoginKey(Message))
            {
                if (localKeyForm.ShowDialog() == DialogResult.OK)
                {
                    WriteSettingInIniFile(localKeyForm.UserKey);
                    LocalKey = localKeyForm.UserKey;
                }
                else
                {
                    Application.Exit();
                }
            }
        }
        /// <summary>
        /// Errors from the INI update are only shown, so the caller still sets LocalKey in memory
        /// for this run.
        /// </summary>
        static void WriteSettingInIniFile(string localKey)
        {
            try
            {
                WriteIniFile.UpdateSetting("LocalKey", localKey, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Translate("Error") + "!" + Environment.NewLine + ex.Message);
            }
        }
    }

    /// <summary>
    /// Pairs an ElementType with a display name translated once at construction, so a later
    /// language change does not update existing instances.
    /// </summary>
    public class DosimeterElementType
    {
        public ElementType Type { get; set; }
        public string Name { get; set; }

        public DosimeterElementType(ElementType elementType)
        {
            Type = elementType;

            // An enum value not listed in the switch leaves Name null.
            switch (elementType)
            {
                case ElementType.None: Name = Program.Translate("None"); break;
                case ElementType.Hp1000: Name = Program.Translate("Hp(10)"); break;
                case ElementType.Hp0300: Name = Program.Translate("Hp(3)"); break;
                case ElementType.Hp0007: Name = Program.Translate("Hp(0.07)"); break;
                case ElementType.Hn: Name = Program.Translate("Hn"); break;
            }
        }
    }
}
