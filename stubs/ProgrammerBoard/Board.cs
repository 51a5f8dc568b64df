// Stand-in for the programmer board, a device that is not rebuilt here. It listens on TCP
// 127.0.0.1 port 42, takes one command per connection up to CR LF, prints it on a line of its
// own, answers and closes the connection. It keeps only the power state and the readings that
// its command line sets (--vcc, --vout, --freq, --duty).
namespace ProgrammerBoard
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public class Board
    {
        public double Vcc = 5.0, Vout = 2.5, Freq = 1000.0, Duty = 50.0;
        public bool PowerOn;
        public List<string> Commands = new List<string>();
        private TcpListener listener;

        public Board(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                double value = Double.Parse(args[i + 1], CultureInfo.InvariantCulture);
                switch (args[i])
                {
                    case "--vcc": Vcc = value; break;
                    case "--vout": Vout = value; break;
                    case "--freq": Freq = value; break;
                    case "--duty": Duty = value; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, 42);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    string received = "";
                    byte[] buffer = new byte[256];
                    int bytes;
                    while (!received.Contains("\r\n") && (bytes = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received += Encoding.ASCII.GetString(buffer, 0, bytes);
                    }
                    string command = received.Split('\r')[0];
                    Console.WriteLine(command);
                    byte[] reply = Encoding.ASCII.GetBytes(Answer(command));
                    lock (Commands)
                    {
                        Commands.Add(command);
                    }
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }

        private string Answer(string command)
        {
            switch (command)
            {
                case "WV1E": PowerOn = true; return "";
                case "WV0E": PowerOn = false; return "";
                case "RVE": return Reading(PowerOn ? Vcc : 0);
                case "ROE": return Reading(PowerOn ? Vout : 0);
                case "RFE": return Reading(Freq);
                case "RDE": return Reading(Duty);
                case "HE": return "SB-1.0";
                default: return "";
            }
        }

        private static string Reading(double value)
        {
            return value.ToString("0.0000", CultureInfo.InvariantCulture);
        }

        static void Main(string[] args)
        {
            new Board(args).Start();
            Console.WriteLine("Programmer board stand-in listening on 127.0.0.1 port 42");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
