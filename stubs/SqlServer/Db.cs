// Stand-in for SQL Server, used because SQL Server can't be had here: runs the clients' T-SQL and
// the program's stored procedures on SQLite (Microsoft.Data.Sqlite) and writes the TDS replies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    class Db
    {
        /// <summary>A stored procedure: its statements, the query giving its return status, and the
        /// queries giving its output parameters; all see the call's @parameters.</summary>
        class Proc
        {
            public string Sql;
            public string Return = "SELECT 0";
            public Dictionary<string, string> Outputs = new Dictionary<string, string>();
        }

        static readonly Dictionary<string, Proc> Procs = new Dictionary<string, Proc>(StringComparer.OrdinalIgnoreCase)
        {
            ["pcIMGInsert"] = new Proc
            {
                Sql = "INSERT INTO Images (Title, CreatedUser) VALUES (@imgTitle, @strUserName);",
                Outputs = { ["@imgID"] = "SELECT last_insert_rowid();" },
            },
            ["pcIMGInsertBlob"] = new Proc
            {
                Sql = "DELETE FROM ImageBlobs WHERE @IsStart AND ImageID = @ImageID;" +
                      "INSERT OR IGNORE INTO ImageBlobs (ImageID, BlobData) SELECT ImageID, X'' FROM Images WHERE ImageID = @ImageID;" +
                      "UPDATE ImageBlobs SET BlobData = CAST(BlobData || COALESCE(@BlobPartial, X'') AS BLOB) WHERE ImageID = @ImageID;",
                Return = "SELECT CASE WHEN EXISTS (SELECT 1 FROM Images WHERE ImageID = @ImageID) THEN 0 ELSE 1 END;",
            },
            ["pcIMGUpdate"] = new Proc
            {
                Sql = "UPDATE Images SET MediaType = @mediaType, PixelWidth = @PixelWidth, PixelHeight = @PixelHeight," +
                      " PixelResolution = @PixelResolution, BlobLength = @BlobLength, FileName = @FileName, ContentType = @ContentType," +
                      " Title = COALESCE(@title, Title), Event = @event, EventGroup = @eventGroup, OriginalSource = @originalSource," +
                      " Location = @location, LocationPrecision = @LocationPrecision, LocationCountry = @locationCountry," +
                      " AcquiredDay = @acquiredDay, AcquiredMonth = @acquiredMonth, AcquiredYear = @acquiredYear," +
                      " AcquiredDatePrecision = @acquiredDatePrecision, People = @people, Description = @description," +
                      " AcquiredDate = @AcquiredDate WHERE ImageID = @imageID;",
            },
            ["pcIMGDelete"] = new Proc
            {
                Sql = "DELETE FROM AlbumImages WHERE ImageID = @imageID;" +
                      "DELETE FROM ImageBlobs WHERE ImageID = @imageID;" +
                      "DELETE FROM Images WHERE ImageID = @imageID;",
            },
            ["pcALBaddImg"] = new Proc
            {
                Sql = "INSERT INTO AlbumImages (AlbumID, ImageID) VALUES (@albumID, @imageID);",
            },
            ["Groups_GetGroupsByUserId"] = new Proc
            {
                Sql = "SELECT GroupID, UserID, GroupName FROM Groups WHERE UserID = @CurrentUserId ORDER BY GroupName;",
            },
        };

        class ResultSet
        {
            public List<Col> Cols = new List<Col>();
            public List<object[]> Rows = new List<object[]>();
        }

        readonly SqliteConnection conn;
        readonly object gate = new object(); // one SQLite connection, used by one session at a time

        public Db(string file)
        {
            bool isNew = !File.Exists(file) || new FileInfo(file).Length == 0;
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
            conn.Open();
            if (!isNew) return;
            foreach (string name in new[] { "schema.sql", "seed.sql" })
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// In this stub a login passes when the password equals the text stored in the Users row
        /// for that name, whereas SQL Server checks its own server logins.
        /// </summary>
        public bool CheckLogin(string user, string password)
        {
            lock (gate)
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT Password FROM Users WHERE UserName = @user";
                    cmd.Parameters.AddWithValue("@user", user);
                    return cmd.ExecuteScalar() is string stored && stored == password;
                }
            }
        }

        /// <summary>A SQL batch: result sets and counts with DONE tokens.</summary>
        public byte[] RunBatch(string sql)
        {
            var w = new TdsWriter();
            try
            {
                var sets = Run(TSql(sql), new List<RpcParam>(), null, out _, out int affected);
                Write(w, sets, 0xFD, affected, true);
            }
            catch (Exception e)
            {
                // Every failure is sent as one error with a fixed number and the SQLite message,
                // unlike SQL Server, which sends the actual error's number; RunRpc does the same.
                w.Error(50000, 16, e.Message);
                w.Done(0xFD, 0x02, 0);
            }
            return w.ToArray();
        }

        /// <summary>An RPC: sp_executesql (proc id 10) or a procedure by name. Replies with the
        /// results (DONEINPROC), RETURNSTATUS, RETURNVALUE for output parameters, DONEPROC.</summary>
        public byte[] RunRpc(byte[] message)
        {
            var w = new TdsWriter();
            try
            {
                Rpc rpc = Rpc.Parse(message);
                Proc proc;
                List<RpcParam> ps = rpc.Params;
                if (rpc.Proc == "#10" || rpc.Proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {   // statement, declarations, then the named parameters
                    proc = new Proc { Sql = TSql((string)ps[0].Value) };
                    ps = ps.Skip(2).ToList();
                }
                else
                {
                    string name = rpc.Proc.Split('.').Last().Trim('[', ']');
                    if (!Procs.TryGetValue(name, out proc))
                    {
                        w.Error(2812, 16, "Could not find stored procedure '" + rpc.Proc + "'.");
                        w.Done(0xFE, 0x02, 0);
                        return w.ToArray();
                    }
                }
                var sets = Run(proc.Sql, ps, proc, out object[] extra, out int affected);
                Write(w, sets, 0xFF, affected, false);
                w.ReturnStatus(Convert.ToInt32(extra[0]));
                for (int i = 0; i < ps.Count; i++)
                {
                    if (!ps[i].Output) continue;
                    // An output parameter gets a value only if the procedure lists a query for it
                    // in Outputs, and is null otherwise; SQL Server would return the value passed
                    // in.
                    object v = extra[i + 1];
                    var c = ps[i].Type == 0x26 || ps[i].Type == 0x68 || ps[i].Type == 0x6D
                        ? new Col(ps[i].Name, ps[i].Type, ps[i].Len) : Describe(ps[i].Name, null, new List<object[]> { new[] { v } }, 0);
                    w.ReturnValue(i, ps[i].Name, c, v);
                }
                w.Done(0xFE, 0, 0);
            }
            catch (Exception e)
            {
                w.Error(50000, 16, e.Message);
                w.Done(0xFE, 0x02, 0);
            }
            return w.ToArray();
        }

        static void Write(TdsWriter w, List<ResultSet> sets, byte done, int affected, bool last)
        {
            int more = last ? 0 : 0x01;
            for (int i = 0; i < sets.Count; i++)
            {
                w.ColMetadata(sets[i].Cols);
                foreach (object[] row in sets[i].Rows) w.Row(sets[i].Cols, row);
                w.Done(done, 0x10 | (i < sets.Count - 1 ? 0x01 : more), sets[i].Rows.Count);
            }
            if (sets.Count == 0) w.Done(done, 0x10 | more, affected);
        }

        /// <summary>Runs the statements in one transaction. For a procedure also its return status
        /// query and the queries of its output parameters: extra[0] and extra[1 + parameter index].</summary>
        List<ResultSet> Run(string sql, List<RpcParam> ps, Proc proc, out object[] extra, out int affected)
        {
            var sets = new List<ResultSet>();
            extra = new object[ps.Count + 1];
            extra[0] = 0;
            lock (gate)
            {
                // The whole batch runs in one transaction, so an exception rolls back every
                // statement; SQL Server in autocommit keeps the statements that completed.
                using (var tx = conn.BeginTransaction())
                {
                    using (var cmd = Command(sql, ps, tx))
                    using (var r = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (r.FieldCount == 0) continue;
                            var rs = new ResultSet();
                            var decl = new string[r.FieldCount];
                            for (int i = 0; i < r.FieldCount; i++) decl[i] = r.GetDataTypeName(i);
                            while (r.Read())
                            {
                                var row = new object[r.FieldCount];
                                r.GetValues(row);
                                rs.Rows.Add(row);
                            }
                            for (int i = 0; i < r.FieldCount; i++) rs.Cols.Add(Describe(r.GetName(i), decl[i], rs.Rows, i));
                            sets.Add(rs);
                        } while (r.NextResult());
                        affected = Math.Max(0, r.RecordsAffected);
                    }
                    if (proc != null)
                    {
                        extra[0] = Scalar(proc.Return, ps, tx);
                        for (int i = 0; i < ps.Count; i++)
                            if (ps[i].Output && proc.Outputs.TryGetValue(ps[i].Name, out string q)) extra[i + 1] = Scalar(q, ps, tx);
                    }
                    tx.Commit();
                }
            }
            return sets;
        }

        SqliteCommand Command(string sql, List<RpcParam> ps, SqliteTransaction tx)
        {
            var cmd = conn.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = sql;
            foreach (RpcParam p in ps)
                if (p.Name != "") cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
            return cmd;
        }

        object Scalar(string sql, List<RpcParam> ps, SqliteTransaction tx)
        {
            using (var cmd = Command(sql, ps, tx)) return cmd.ExecuteScalar();
        }

        /// <summary>The column's TDS type: from the declared type where SQLite gives one, else from
        /// the values; INT when every value fits, NVARCHAR/VARBINARY(max) only for long values.</summary>
        static Col Describe(string name, string decl, List<object[]> rows, int i)
        {
            var values = rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull)).ToList();
            string d = (decl ?? "").ToUpperInvariant();
            // A DATETIME column holding text goes out as NVARCHAR, unlike SQL Server, which sends
            // the declared type.
            char k = d.Contains("INT") ? 'i' : d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB") ? 't'
                : d.Contains("BLOB") ? 'b' : d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB") ? 'f'
                : values.Count > 0 ? Kind(values[0]) : 't';
            if (values.Any(v => Kind(v) != k && !(k == 'f' && v is long))) k = 't';
            switch (k)
            {
                case 'i': return new Col(name, 0x26, values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8);
                case 'f': return new Col(name, 0x6D, 8);
                case 'b': return new Col(name, 0xA5, values.Any(v => ((byte[])v).Length > 8000) ? 0xFFFF : 8000);
                default: return new Col(name, 0xE7, values.Any(v => Convert.ToString(v).Length > 4000) ? 0xFFFF : 8000);
            }
        }

        static char Kind(object v) => v is long ? 'i' : v is double ? 'f' : v is byte[] ? 'b' : 't';

        /// <summary>The one rewrite SQLite needs: string concatenation '+' becomes '||' (outside
        /// string literals; a '+' before a digit stays arithmetic).</summary>
        static string TSql(string sql)
        {
            var sb = new StringBuilder();
            bool inString = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') inString = !inString;
                // A '+' not followed by a digit becomes concatenation, so a + b on numeric columns
                // concatenates here while SQL Server adds.
                if (c == '+' && !inString && !char.IsDigit(sql.Substring(i + 1).TrimStart().FirstOrDefault())) sb.Append("||");
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
