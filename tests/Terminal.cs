using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DosiBase;
using DosiBase.Classes;
using DosiBase.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A terminal in a temporary folder, set up as Program.Main sets it up before the licence
    /// check: the ini, the database that Main creates, the settings read from both, and the reader
    /// stack on the dosimeter file of the folder.
    /// </summary>
    internal class Terminal
    {
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly string TestFolder = Path.GetDirectoryName(new Uri(typeof(Terminal).Assembly.CodeBase).LocalPath);
        private static readonly BlockingCollection<Action> UiWork = StartUiThread();
        private static readonly Lazy<string> Template = new Lazy<string>(() =>
        {
            string folder = NewFolder();
            RunMain(folder, "TEMPLATE");
            return Path.Combine(folder, "database.db");
        });

        public readonly string Folder = NewFolder();

        public Terminal()
        {
            File.Copy(Template.Value, Path.Combine(Folder, "database.db"));
            File.WriteAllLines(Path.Combine(Folder, "DosiBase.ini"), new[]
            {
                "EPDCom=" + Dosimeter,
                "HttpListenerPort=" + FreePort(),
                "IDCardCom=" + Path.Combine(Folder, "no-card-reader"),
                "DigitsAfterDecimal=3",
                "Unit=mSv"
            });
            PointProgramAt(Folder);
            Configure("ServerIP", "127.0.0.1:" + FreePort());
            Call(typeof(Program), "ReadLocalSettings");
            Program.EpdStack = new EdpStack(Dosimeter);
            Program.mutex = new Mutex();
        }

        public string Dosimeter => Path.Combine(Folder, "dosimeter.json");

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dositerminal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void PointProgramAt(string folder)
        {
            Program.FileIni = Path.Combine(folder, "DosiBase.ini");
            Program.dbFile = Path.Combine(folder, "database.db");
            Program.connectionString = "Data Source=" + Program.dbFile + ";Version=3;";
        }

        /// <summary>
        /// Runs Program.Main on a UI thread; a key dialog is answered with key, and each message
        /// box is closed and its text returned.
        /// </summary>
        public static List<string> RunMain(string folder, string key)
        {
            PointProgramAt(folder);
            var messages = new List<string>();
            OnUiThread(() => AnswerDialogs(dialog =>
            {
                if (dialog is LoginKey)
                {
                    Get<TextBox>(dialog, "tbKey").Text = key;
                    Get<Button>(dialog, "bOK").PerformClick();
                    messages.Add("key dialog");
                }
                else
                {
                    // Mono's message box keeps its text in this field.
                    messages.Add(Get<string>(dialog, "msgbox_text"));
                    dialog.Close();
                }
            }, () =>
            {
                Call(typeof(Program), "Main");
                // The end of the process releases Main's mutex.
                Program.mutex.ReleaseMutex();
                Program.mutex.Close();
            }));
            return messages;
        }

        /// <summary>
        /// Lays the sample dosimeter on the reader as the type given, issued and on or neither.
        /// </summary>
        public void LayDosimeter(string type, bool issued)
        {
            JObject dosimeter = JObject.Parse(File.ReadAllText(Path.Combine(TestFolder, "dosimeter.json")));
            dosimeter["EpdType"] = type;
            dosimeter["Issued"] = issued;
            dosimeter["On"] = issued;
            File.WriteAllText(Dosimeter, dosimeter.ToString());
        }

        public JObject ReadDosimeter()
        {
            return JObject.Parse(File.ReadAllText(Dosimeter));
        }

        public void Configure(string name, string value)
        {
            Execute("UPDATE tConfiguration SET Value = @Value WHERE Name = @Name", new Dictionary<string, object> { ["Name"] = name, ["Value"] = value });
            Program.ReadSettingsDB();
        }

        public static void Execute(string sql, Dictionary<string, object> parameters = null)
        {
            using (var connection = new SQLiteConnection(Program.connectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                foreach (var parameter in parameters ?? new Dictionary<string, object>())
                {
                    command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds the task RB-01 to tThresholds and reads it back as bOK_Click does.
        /// </summary>
        public static tEPDsDeviceThresholds AddTask()
        {
            Execute(@"INSERT INTO tThresholds (Id, Code, Name, Priority, Type, Hp10DoseAlarm, Hp07DoseAlarm, Hp10GDoseAlarm, Hp10NDoseAlarm,
                Hp10DoseWarning, Hp07DoseWarning, Hp10GDoseWarning, Hp10NDoseWarning, Hp10RateAlarm, Hp07RateAlarm, Hp10GRateAlarm, Hp10NRateAlarm,
                Hp10RateWarning, Hp07RateWarning, Hp10GRateWarning, Hp10NRateWarning, StayTime)
                VALUES (7, 'RB-01', 'Reactor building', 1, 'N', 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 120)");
            return EPDDeviceThreshold.ReadEpdDeviceThreshold("RB-01");
        }

        public static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new SQLiteConnection(Program.connectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Starts the server stand-in on a free loopback port and points ServerIP at it.
        /// </summary>
        public TerminalServer.Server StartServer()
        {
            int port = FreePort();
            var server = new TerminalServer.Server("http://127.0.0.1:" + port + "/", Path.Combine(TestFolder, "wearers.json"));
            server.Start();
            Configure("ServerIP", "127.0.0.1:" + port);
            return server;
        }

        /// <summary>
        /// What is printed to the console while action runs.
        /// </summary>
        public static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        /// <summary>
        /// Shows the main screen on a UI thread as Application.Run does, so that its own Load starts
        /// the autosense loop, and runs body there; then ends the loop and closes the screen.
        /// </summary>
        public void OnScreen(Action<Autosense> body)
        {
            OnUiThread(() =>
            {
                var form = new Autosense();
                form.Show();
                try
                {
                    body(form);
                }
                finally
                {
                    Set(form, "Exiting", true);
                    Thread loop = Get<Thread>(form, "_autosenseThread");
                    PumpUntil(() => !loop.IsAlive);
                    Set(form, "Shutdown", true);
                    Get<HttpListener>(form, "_httpListener").Stop();
                    if (!form.IsDisposed)
                    {
                        form.Close();
                    }
                }
            });
        }

        /// <summary>
        /// Posts form fields to the terminal's listener and pumps the screen's messages until
        /// the answer comes.
        /// </summary>
        public static string PostToListener(Dictionary<string, string> fields)
        {
            Task<string> answer = Task.Run(async () =>
            {
                using (var client = new HttpClient())
                {
                    HttpResponseMessage response = await client.PostAsync(Program.HttpListenerAddress, new FormUrlEncodedContent(fields));
                    return await response.Content.ReadAsStringAsync();
                }
            });
            PumpUntil(() => answer.IsCompleted);
            return answer.Result;
        }

        public static void PumpUntil(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting.");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs action while a timer hands each modal dialog that opens to answer.
        /// </summary>
        public static void AnswerDialogs(Action<Form> answer, Action action)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        answer(dialog);
                    }
                };
                timer.Start();
                action();
            }
        }

        /// <summary>
        /// Runs action on the one UI thread of the tests: Mono's WinForms hands every posted
        /// callback to the first thread that made a control, so all windows live on that thread.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            try
            {
                return type.GetMethod(method, All).Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, All).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, All).SetValue(target, value);
        }
    }
}
