// Stand-in for SQL Server, used because SQL Server can't be had here: a small TDS server on
// 127.0.0.1 that Mono's managed SqlClient can talk to, handing the SQL work to SQLite (Db.cs).
// Usage: SqlServer <port> <database file>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SqlServer <port> <database file>");
                return 2;
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var db = new Db(args[1]);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            int spid = 50;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new Session(client, db, Interlocked.Increment(ref spid));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One client connection: reads TDS messages, answers them, until the client goes.</summary>
    class Session
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly Db db;
        readonly int spid;
        int packetSize = 4096;

        public Session(TcpClient client, Db db, int spid)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.db = db;
            this.spid = spid;
        }

        public void Run()
        {
            try
            {
                using (client)
                {
                    while (true)
                    {
                        byte[] msg = ReadMessage(out byte type);
                        if (!Handle(type, msg)) return;
                    }
                }
            }
            catch (IOException) { } // client went away (EndOfStreamException is one too)
            catch (Exception e) { Console.Error.WriteLine(e); }
        }

        /// <summary>Reads packets up to the one with the end-of-message bit. Other status bits
        /// (RESETCONNECTION on a pooled connection's first packet) are ignored.</summary>
        byte[] ReadMessage(out byte type)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                stream.ReadExactly(header);
                type = header[0];
                var part = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(part);
                body.Write(part);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        /// <summary>Sends a reply (packet type 4), split into packets of the negotiated size.</summary>
        void Send(byte[] payload)
        {
            int max = packetSize - 8, off = 0, id = 1;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                var pkt = new byte[n + 8];
                pkt[0] = 0x04;
                pkt[1] = (byte)(off + n == payload.Length ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8);
                pkt[3] = (byte)(n + 8);
                pkt[4] = (byte)(spid >> 8);
                pkt[5] = (byte)spid;
                pkt[6] = (byte)id++;
                Buffer.BlockCopy(payload, off, pkt, 8, n);
                stream.Write(pkt);
                off += n;
            } while (off < payload.Length);
        }

        bool Handle(byte type, byte[] msg)
        {
            switch (type)
            {
                case 0x12: Send(PreloginReply()); return true;
                case 0x10: return Login(msg);
                case 0x01: // SQL batch: ALL_HEADERS, then the UTF-16 text
                    int p = BitConverter.ToInt32(msg, 0);
                    Send(db.RunBatch(Encoding.Unicode.GetString(msg, p, msg.Length - p)));
                    return true;
                case 0x03:
                    Send(db.RunRpc(msg));
                    return true;
                case 0x06: // attention: acknowledge it
                    var w = new TdsWriter();
                    w.Done(0xFD, 0x20, 0);
                    Send(w.ToArray());
                    return true;
                default:
                    Console.Error.WriteLine("unsupported message type 0x" + type.ToString("X2"));
                    return false;
            }
        }

        static byte[] PreloginReply()
        {
            // Options (token, offset, length): VERSION, ENCRYPTION, INSTOPT, THREADID, MARS; 0xFF ends them.
            return new byte[] {
                0x00, 0, 26, 0, 6,  0x01, 0, 32, 0, 1,  0x02, 0, 33, 0, 1,  0x03, 0, 34, 0, 0,  0x04, 0, 34, 0, 1,  0xFF,
                15, 0, 0x07, 0xD0, 0, 0, // version 15.0.2000
                0x02,                    // encryption: not supported
                0x00,                    // instopt
                0x00 };                  // MARS off
        }

        /// <summary>LOGIN7: checks the user name and password against the Users table.</summary>
        bool Login(byte[] m)
        {
            string Str(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
            string user = Str(40), database = Str(68);
            // The password is obfuscated by the protocol: each byte had its nibbles swapped, then XOR 0xA5.
            var pw = new byte[BitConverter.ToUInt16(m, 46) * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = m[BitConverter.ToUInt16(m, 44) + i] ^ 0xA5;
                pw[i] = (byte)((b << 4 | b >> 4) & 0xFF);
            }
            var w = new TdsWriter();
            if (!db.CheckLogin(user, Encoding.Unicode.GetString(pw)))
            {
                w.Error(18456, 14, "Login failed for user '" + user + "'.");
                w.Done(0xFD, 0x02, 0);
                Send(w.ToArray());
                return false;
            }
            int size = (int)BitConverter.ToUInt32(m, 8);
            if (size < 512 || size > 32767) size = 4096;
            w.LoginAck();
            w.EnvChange(1, database == "" ? "PhotoDb" : database, "master");
            w.EnvCollation();
            w.EnvChange(4, size.ToString(), "4096");
            w.Done(0xFD, 0, 0);
            Send(w.ToArray());
            packetSize = size;
            return true;
        }
    }
}
