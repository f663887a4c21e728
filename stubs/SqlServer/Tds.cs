// Stand-in for SQL Server, used because SQL Server can't be had here: the TDS token writer and the
// RPC request reader (layouts as in MS-TDS, TDS 7.4).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A column (or output parameter) as sent: TDS type and its max length.
    /// Types used: INTN 0x26 (1/2/4/8), BITN 0x68 (1), FLTN 0x6D (8),
    /// NVARCHAR 0xE7 and BIGVARBINARY 0xA5 (8000, or 0xFFFF for the PLP "max" form).</summary>
    class Col
    {
        public string Name;
        public byte Type;
        public int Len;
        public Col(string name, byte type, int len) { Name = name; Type = type; Len = len; }
    }

    class TdsWriter
    {
        /// <summary>SQL_Latin1_General_CP1_CI_AS (LCID 0x409, sort id 52: code page 1252).</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;

        public TdsWriter() { w = new BinaryWriter(ms); }
        public byte[] ToArray() => ms.ToArray();

        void BVarChar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        /// <summary>A token with a 2-byte length before its body.</summary>
        void Token(byte token, Action<TdsWriter> body)
        {
            var b = new TdsWriter();
            body(b);
            byte[] bytes = b.ToArray();
            w.Write(token);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        public void LoginAck() => Token(0xAD, b =>
        {
            b.w.Write((byte)1);                          // interface: SQL
            b.w.Write(new byte[] { 0x74, 0, 0, 0x04 });  // TDS 7.4
            b.BVarChar("Microsoft SQL Server");
            b.w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        });

        public void EnvChange(byte type, string newValue, string oldValue) =>
            Token(0xE3, b => { b.w.Write(type); b.BVarChar(newValue); b.BVarChar(oldValue); });

        public void EnvCollation() =>
            Token(0xE3, b => { b.w.Write((byte)7); b.w.Write((byte)5); b.w.Write(Collation); b.w.Write((byte)0); });

        public void Error(int number, byte cls, string message) => Token(0xAA, b =>
        {
            b.w.Write(number);
            b.w.Write((byte)1);   // state
            b.w.Write(cls);
            b.w.Write((ushort)message.Length);
            b.w.Write(Encoding.Unicode.GetBytes(message));
            b.BVarChar("STANDIN"); // server name
            b.BVarChar("");        // procedure name
            b.w.Write(1);          // line number
        });

        /// <summary>DONE 0xFD, DONEPROC 0xFE, DONEINPROC 0xFF. Status: 0x01 more, 0x02 error, 0x10 count valid, 0x20 attention.</summary>
        public void Done(byte token, int status, long count)
        {
            w.Write(token);
            w.Write((ushort)status);
            // The current-command field is always 0 here, where SQL Server puts the token of the
            // statement that the DONE ends.
            w.Write((ushort)0);
            w.Write(count);
        }

        public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

        public void ReturnValue(int ordinal, string name, Col c, object value)
        {
            w.Write((byte)0xAC);
            w.Write((ushort)ordinal);
            BVarChar(name);
            w.Write((byte)1);     // output parameter
            w.Write(0u);          // user type
            w.Write((ushort)1);   // flags: nullable
            TypeInfo(c);
            Value(c, value);
        }

        public void ColMetadata(List<Col> cols)
        {
            w.Write((byte)0x81);
            w.Write((ushort)cols.Count);
            foreach (Col c in cols)
            {
                w.Write(0u);          // user type
                w.Write((ushort)1);   // flags: nullable (the client needs it for INTN)
                TypeInfo(c);
                BVarChar(c.Name);
            }
        }

        public void Row(List<Col> cols, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        void TypeInfo(Col c)
        {
            w.Write(c.Type);
            if (c.Type == 0xE7 || c.Type == 0xA5)
            {
                w.Write((ushort)c.Len);
                if (c.Type == 0xE7) w.Write(Collation);
            }
            else w.Write((byte)c.Len);
        }

        void Value(Col c, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (c.Type == 0x26 || c.Type == 0x68 || c.Type == 0x6D)
            {
                if (isNull) { w.Write((byte)0); return; }
                w.Write((byte)c.Len);
                if (c.Type == 0x6D) { w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); return; }
                long x = Convert.ToInt64(v, CultureInfo.InvariantCulture);
                for (int i = 0; i < c.Len; i++) w.Write((byte)(x >> (8 * i)));
                return;
            }
            byte[] b = isNull ? null : c.Type == 0xA5 ? (byte[])v
                : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
            if (c.Len != 0xFFFF)
            {
                w.Write(isNull ? (ushort)0xFFFF : (ushort)b.Length);
                if (!isNull) w.Write(b);
            }
            else if (isNull) w.Write(ulong.MaxValue);
            else
            {   // PLP: total length, one chunk, terminator
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0);
            }
        }
    }

    class RpcParam
    {
        public string Name;
        public bool Output;
        public byte Type;
        public int Len;
        public object Value;   // long, double, string (also DateTime as ISO text), byte[] or null
    }

    /// <summary>An RPC request: procedure name (or "#id" for a procedure id) and its parameters.</summary>
    class Rpc
    {
        public string Proc;
        public List<RpcParam> Params = new List<RpcParam>();
        static readonly Encoding Ansi = Encoding.GetEncoding(1252); // the code page of the collation announced at login

        public static Rpc Parse(byte[] m)
        {
            var rpc = new Rpc();
            int p = BitConverter.ToInt32(m, 0);             // skip ALL_HEADERS
            int nameLen = BitConverter.ToUInt16(m, p); p += 2;
            if (nameLen == 0xFFFF) { rpc.Proc = "#" + BitConverter.ToUInt16(m, p); p += 2; }
            else { rpc.Proc = Encoding.Unicode.GetString(m, p, nameLen * 2); p += nameLen * 2; }
            // The option flags are skipped unread, so options such as recompile or no-metadata
            // have no effect here, unlike in SQL Server.
            p += 2;                                          // option flags
            while (p < m.Length && m[p] != 0xFF && m[p] != 0x80)  // stop at a batch separator: one RPC only
            {
                var prm = new RpcParam();
                int n = m[p++];
                prm.Name = Encoding.Unicode.GetString(m, p, n * 2); p += n * 2;
                prm.Output = (m[p++] & 0x01) != 0;
                byte t = prm.Type = m[p++];
                byte[] data;
                switch (t)
                {
                    case 0x26: case 0x68: case 0x6D: case 0x6F:    // INTN, BITN, FLTN, DATETIMN
                        prm.Len = m[p++];
                        int len1 = m[p++];
                        data = len1 == 0 ? null : Slice(m, p, len1); p += len1;
                        break;
                    case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD: // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
                        prm.Len = BitConverter.ToUInt16(m, p); p += 2;
                        // The parameter's collation is skipped, and Decode reads every VARCHAR,
                        // CHAR and TEXT value as code page 1252, where SQL Server uses the
                        // collation sent with the parameter.
                        if (t != 0xA5 && t != 0xAD) p += 5;     // collation
                        if (prm.Len == 0xFFFF) data = ReadPlp(m, ref p);
                        else
                        {
                            int len2 = BitConverter.ToUInt16(m, p); p += 2;
                            data = len2 == 0xFFFF ? null : Slice(m, p, len2);
                            if (data != null) p += len2;
                        }
                        break;
                    case 0x22: case 0x23: case 0x63:                // IMAGE, TEXT, NTEXT
                        prm.Len = BitConverter.ToInt32(m, p); p += 4;
                        if (t != 0x22) p += 5;                      // collation
                        int len4 = BitConverter.ToInt32(m, p); p += 4;
                        data = len4 == -1 ? null : Slice(m, p, len4);
                        if (data != null) p += len4;
                        break;
                    default:
                        // Types outside these cases, such as DECIMAL, DATETIME2 or
                        // UNIQUEIDENTIFIER, throw here, though SQL Server accepts them.
                        throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
                }
                prm.Value = data == null ? null : Decode(t, data);
                rpc.Params.Add(prm);
            }
            return rpc;
        }

        static byte[] Slice(byte[] m, int p, int n) { var b = new byte[n]; Buffer.BlockCopy(m, p, b, 0, n); return b; }

        static byte[] ReadPlp(byte[] m, ref int p)
        {
            ulong total = BitConverter.ToUInt64(m, p); p += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            int chunk;
            while ((chunk = BitConverter.ToInt32(m, p)) != 0) { ms.Write(m, p + 4, chunk); p += 4 + chunk; }
            p += 4;
            return ms.ToArray();
        }

        static object Decode(byte t, byte[] d)
        {
            switch (t)
            {
                case 0x26:
                    return d.Length == 1 ? d[0] : d.Length == 2 ? BitConverter.ToInt16(d, 0)
                        : d.Length == 4 ? BitConverter.ToInt32(d, 0) : BitConverter.ToInt64(d, 0);
                case 0x68: return d[0] != 0 ? 1L : 0L;
                case 0x6D: return d.Length == 4 ? BitConverter.ToSingle(d, 0) : BitConverter.ToDouble(d, 0);
                case 0x6F: // DATETIME: days since 1900-01-01, then 1/300 s; SMALLDATETIME: days, minutes
                    DateTime dt = d.Length == 8
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) * 10 / 3.0))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2));
                    return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case 0xA7: case 0xAF: case 0x23: return Ansi.GetString(d);
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(d);
                default: return d;
            }
        }
    }
}
