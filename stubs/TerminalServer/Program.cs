// Stand-in for the terminal's server, which can't be had here. It listens on a loopback prefix,
// prints each command that the terminal posts, and answers from a wearers file and from what it
// was told before. Usage: mono TerminalServer.exe http://127.0.0.1:8801/ wearers.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TerminalServer
{
    public class Wearer
    {
        public string Name { get; set; }
        public string PrimaryID { get; set; }
        public string ID2 { get; set; }
        public string ID3 { get; set; }
        public string Tasks { get; set; }
    }

    /// <summary>
    /// The wearers file: the wearer of each ID card and the relay seconds that the server answers.
    /// </summary>
    public class WearersFile
    {
        public int RelaySeconds { get; set; }
        public Dictionary<string, Wearer> Cards { get; set; }
    }

    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly WearersFile _wearers;
        private readonly Dictionary<string, string> _cardOfDosimeter = new Dictionary<string, string>();

        public Server(string prefix, string wearersFile)
        {
            _wearers = JsonConvert.DeserializeObject<WearersFile>(File.ReadAllText(wearersFile));
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JObject request = JObject.Parse(body);
                    string command = (string)request["CMD"];
                    JObject data = JObject.Parse((string)request["Data"]);
                    Console.WriteLine(command + " " + data.ToString(Formatting.None));
                    byte[] answer = Encoding.UTF8.GetBytes(Answer(command, data).ToString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Bad request: " + e.Message);
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        private JObject Answer(string command, JObject data)
        {
            string card = (string)data["IDCard"] ?? "";
            string dosimeter = (string)data["EPDID"];
            Wearer wearer;
            switch (command)
            {
                case "Issue1":
                    if (!_wearers.Cards.TryGetValue(card, out wearer))
                    {
                        return new JObject { ["RC"] = "deny", ["Message"] = "Unknown ID card " + card };
                    }
                    return new JObject
                    {
                        ["RC"] = "allow",
                        ["WearerName"] = wearer.Name,
                        ["WearerPrimaryID"] = wearer.PrimaryID,
                        ["WearerID2"] = wearer.ID2,
                        ["WearerID3"] = wearer.ID3,
                        ["Message"] = "Hello, " + wearer.Name,
                        ["Tasks"] = wearer.Tasks
                    };
                case "Issue2":
                    _cardOfDosimeter[dosimeter] = card;
                    return new JObject { ["Message"] = "Dosimeter " + dosimeter + " issued to " + NameOf(card), ["Relay"] = _wearers.RelaySeconds };
                case "Deissue":
                    string name = _cardOfDosimeter.TryGetValue(dosimeter, out card) ? NameOf(card) : "an unknown wearer";
                    _cardOfDosimeter.Remove(dosimeter);
                    return new JObject
                    {
                        ["Message"] = name + " returned dosimeter " + dosimeter + " with Hp(10) " + data["EPDValues"]["Dose1"],
                        ["Relay"] = _wearers.RelaySeconds
                    };
                default:
                    return new JObject();
            }
        }

        private string NameOf(string card)
        {
            Wearer wearer;
            return _wearers.Cards.TryGetValue(card, out wearer) ? wearer.Name : "ID card " + card;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: TerminalServer.exe <prefix, such as http://127.0.0.1:8801/> <wearers file>");
                return;
            }
            new Server(args[0], args[1]).Start();
            Console.WriteLine("Terminal server stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
