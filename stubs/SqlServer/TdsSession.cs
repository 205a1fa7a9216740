// Part of the SQL Server stand-in (see Program.cs). One client connection: reads TDS messages, runs them on its own PostgreSQL connection and writes the TDS answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	internal sealed class TdsSession
	{
		static readonly Regex OpenByCert = new Regex(@"OPEN\s+SYMMETRIC\s+KEY\s+\[?(\w+)\]?\s+DECRYPTION\s+BY\s+CERTIFICATE\s+\[?(\w+)\]?\s+WITH\s+PASSWORD\s*=\s*N?'((?:[^']|'')*)'", RegexOptions.IgnoreCase);
		static readonly Regex OpenByAsym = new Regex(@"OPEN\s+SYMMETRIC\s+KEY\s+\[?(\w+)\]?\s+DECRYPTION\s+BY\s+ASYMMETRIC\s+KEY\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
		static readonly Regex CloseKey = new Regex(@"CLOSE\s+SYMMETRIC\s+KEY\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
		static readonly byte[] None = new byte[0];

		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly string postgres;
		NpgsqlConnection pg;
		int packetSize = 4096;          // used for responses after login
		int requestedPacketSize = 4096; // what the client asked for in LOGIN7
		long transaction; // descriptor of the latest transaction

		public TdsSession(TcpClient client, string postgresConnectionString)
		{
			this.client = client;
			stream = client.GetStream();
			postgres = postgresConnectionString;
		}

		public void Close()
		{
			client.Close();
		}

		public void Run()
		{
			try
			{
				while (true)
				{
					byte[] msg = ReadMessage(out byte type, out byte status);
					TokenWriter w = new TokenWriter();
					if (type == 0x12)
					{
						Send(Prelogin());
						continue;
					}
					if (type == 0x10)
					{
						bool ok = Login(msg, w);
						Send(w.ToArray());
						if (!ok) return;
						packetSize = requestedPacketSize;
						continue;
					}
					if (pg == null) return; // nothing but prelogin/login before login
					if ((status & 0x18) != 0 && type != 0x06)
					{
						Reset(w);
					}
					switch (type)
					{
						case 0x01: Batch(msg, w); break;
						case 0x03: Rpc(msg, w); break;
						case 0x0E: TransactionRequest(msg, w); break;
						case 0x06: w.Done(0xFD, 0x20, 0, 0); break; // attention acknowledged
						default: Fail(w, "Unsupported TDS request type 0x" + type.ToString("X2"), null, false); break;
					}
					Send(w.ToArray());
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
			{
				// client went away
			}
			finally
			{
				pg?.Dispose();
				client.Close();
			}
		}

		// A whole message: the payloads of packets up to the one with the end-of-message bit
		byte[] ReadMessage(out byte type, out byte status)
		{
			MemoryStream body = new MemoryStream();
			byte[] header = new byte[8];
			stream.ReadExactly(header);
			type = header[0];
			status = header[1];
			while (true)
			{
				byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
				stream.ReadExactly(data);
				body.Write(data);
				if ((header[1] & 0x01) != 0)
				{
					return body.ToArray();
				}
				stream.ReadExactly(header);
			}
		}

		// Splits a response into tabular-result packets of the negotiated size
		void Send(byte[] payload)
		{
			int max = packetSize - 8, offset = 0;
			byte id = 1;
			do
			{
				int n = Math.Min(max, payload.Length - offset);
				byte[] packet = new byte[n + 8];
				packet[0] = 0x04;
				packet[1] = (byte)(offset + n >= payload.Length ? 0x01 : 0x00);
				packet[2] = (byte)((n + 8) >> 8);
				packet[3] = (byte)(n + 8);
				packet[6] = id++;
				Buffer.BlockCopy(payload, offset, packet, 8, n);
				stream.Write(packet);
				offset += n;
			}
			while (offset < payload.Length);
		}

		static byte[] Prelogin()
		{
			// option, offset, length; then the data: VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS = off
			byte[][] data =
			{
				new byte[] { 13, 0, 0x07, 0xD0, 0, 0 },
				new byte[] { 0x02 },
				new byte[] { 0 },
				new byte[] { 0, 0, 0, 0 },
				new byte[] { 0 },
			};
			MemoryStream ms = new MemoryStream();
			int offset = data.Length * 5 + 1;
			for (int i = 0; i < data.Length; i++)
			{
				ms.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length });
				offset += data[i].Length;
			}
			ms.WriteByte(0xFF);
			foreach (byte[] d in data)
			{
				ms.Write(d);
			}
			return ms.ToArray();
		}

		bool Login(byte[] msg, TokenWriter w)
		{
			int size = BitConverter.ToInt32(msg, 8);
			requestedPacketSize = size >= 512 && size <= 32767 ? size : 4096;
			int dbOffset = BitConverter.ToUInt16(msg, 68), dbLength = BitConverter.ToUInt16(msg, 70);
			string database = dbLength > 0 ? Encoding.Unicode.GetString(msg, dbOffset, dbLength * 2) : "master";
			try
			{
				pg = new NpgsqlConnection(postgres);
				pg.Open();
			}
			catch (Exception e)
			{
				pg = null;
				w.Error("Login failed: " + e.Message, "");
				w.Done(0xFD, 0x02, 0, 0);
				return false;
			}
			w.EnvChange(1, database, "master");
			w.EnvChange(7, TokenWriter.Collation, None);
			w.EnvChange(4, requestedPacketSize.ToString(CultureInfo.InvariantCulture), "4096");
			w.LoginAck();
			w.Done(0xFD, 0, 0, 0);
			return true;
		}

		// Reset of a pooled connection: end any transaction, then reset the PostgreSQL session
		void Reset(TokenWriter w)
		{
			Exec("ROLLBACK"); // only a warning when no transaction is open
			Exec("DISCARD ALL");
			transaction = 0;
			w.EnvChange(18, None, None);
		}

		void Exec(string sql)
		{
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, pg))
			{
				cmd.ExecuteNonQuery();
			}
		}

		static int HeadersLength(byte[] msg) => BitConverter.ToInt32(msg, 0);

		void Batch(byte[] msg, TokenWriter w)
		{
			int start = HeadersLength(msg);
			string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
			using (NpgsqlCommand cmd = new NpgsqlCommand(Translate(sql), pg))
			{
				Execute(cmd, w, null, null);
			}
		}

		// OPEN/CLOSE SYMMETRIC KEY become calls of the database's open_symmetric_key / close_symmetric_key
		static string Translate(string sql)
		{
			sql = OpenByCert.Replace(sql, m => "SELECT open_symmetric_key(" + Literal(m.Groups[1].Value) + ", " + Literal(m.Groups[2].Value) + ", '" + m.Groups[3].Value + "')");
			sql = OpenByAsym.Replace(sql, m => "SELECT open_symmetric_key(" + Literal(m.Groups[1].Value) + ", " + Literal(m.Groups[2].Value) + ", NULL)");
			return CloseKey.Replace(sql, m => "SELECT close_symmetric_key(" + Literal(m.Groups[1].Value) + ")");
		}

		static string Literal(string s) => "'" + s.Replace("'", "''") + "'";

		void Rpc(byte[] msg, TokenWriter w)
		{
			Reader r = new Reader(msg, HeadersLength(msg));
			int nameLength = r.UShort();
			string proc = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : null) : r.Unicode(nameLength);
			if (proc != null && proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) proc = "sp_executesql";
			r.UShort(); // option flags
			List<RpcParam> ps = new List<RpcParam>();
			try
			{
				if (proc == null) throw new NotSupportedException("Only sp_executesql is supported by procedure id");
				while (!r.AtEnd && r.Peek() != 0xFF && r.Peek() != 0xFE) // a further batched RPC is ignored
				{
					ps.Add(r.Param());
				}
				if (proc == "sp_executesql" && (ps.Count == 0 || !(ps[0].Value is string))) throw new NotSupportedException("sp_executesql needs @stmt");
			}
			catch (Exception e)
			{
				Fail(w, e.Message, proc, true);
				return;
			}
			using (NpgsqlCommand cmd = new NpgsqlCommand { Connection = pg })
			{
				if (proc == "sp_executesql")
				{
					// @stmt, then @params (the declarations, not needed), then the values as named parameters
					cmd.CommandText = Translate((string)ps[0].Value);
					for (int i = 1; i < ps.Count; i++)
					{
						string name = ps[i].Name.TrimStart('@');
						if (i == 1 && (name.Length == 0 || name.Equals("params", StringComparison.OrdinalIgnoreCase))) continue;
						cmd.Parameters.Add(new NpgsqlParameter(name, ps[i].DbType) { Value = ps[i].Value ?? DBNull.Value });
					}
				}
				else
				{
					// Output parameters are OUT arguments of the function: they come back as result columns
					List<string> args = new List<string>();
					foreach (RpcParam p in ps)
					{
						if (p.ByRef) continue;
						// a NULL string (also what SqlClient sends for a DBNull of no stated type) goes untyped, so it fits any argument type
						NpgsqlDbType type = p.Value == null && p.Kind == Kind.Text ? NpgsqlDbType.Unknown : p.DbType;
						cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = type, Value = p.Value ?? DBNull.Value });
						string name = p.Name.TrimStart('@');
						// quoted in the folded (lower) case, so that names such as @Column or @Table (reserved words) pass too
						args.Add((name.Length > 0 ? "\"" + name.ToLowerInvariant() + "\" => " : "") + "$" + cmd.Parameters.Count);
					}
					cmd.CommandText = "SELECT * FROM " + proc + "(" + string.Join(", ", args) + ")";
				}
				Execute(cmd, w, proc, ps);
			}
		}

		// Runs a command and writes its result sets; for RPCs (proc != null) also output parameters and DONEPROC
		void Execute(NpgsqlCommand cmd, TokenWriter w, string proc, List<RpcParam> ps)
		{
			bool rpc = proc != null;
			int sets = 0;
			long affected = -1;
			Column[] firstCols = null;
			object[] firstRow = null;
			// best-effort cancel: an attention packet waiting on the socket cancels the running PostgreSQL command
			int cancelled = 0;
			Timer watch = new Timer(_ =>
			{
				if (AttentionWaiting() && Interlocked.Exchange(ref cancelled, 1) == 0) cmd.Cancel();
			}, null, 200, 200);
			try
			{
				using (NpgsqlDataReader reader = cmd.ExecuteReader())
				{
					do
					{
						int n = reader.FieldCount;
						if (n == 0) continue;
						if (n == 1 && reader.GetDataTypeName(0) == "void")
						{
							while (reader.Read()) { }
							continue;
						}
						Column[] cols = new Column[n];
						for (int i = 0; i < n; i++)
						{
							cols[i] = new Column(reader.GetName(i), Column.KindOf(reader.GetFieldType(i)));
						}
						List<object[]> rows = new List<object[]>();
						while (reader.Read())
						{
							object[] values = new object[n];
							reader.GetValues(values);
							rows.Add(values);
						}
						// the result of a translated OPEN/CLOSE SYMMETRIC KEY is dropped
						if (n == 1 && (cols[0].Name == "open_symmetric_key" || cols[0].Name == "close_symmetric_key")) continue;
						for (int i = 0; i < n; i++)
						{
							if (cols[i].Kind == Kind.Decimal) cols[i].FitScale(rows.ConvertAll(row => row[i]));
						}
						if (firstCols == null)
						{
							firstCols = cols;
							firstRow = rows.Count > 0 ? rows[0] : null;
						}
						w.ColMetadata(cols);
						foreach (object[] row in rows)
						{
							w.Row(cols, row);
						}
						w.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x11, 0xC1, rows.Count); // MORE | COUNT, SELECT
						sets++;
					}
					while (reader.NextResult());
					affected = reader.RecordsAffected;
				}
			}
			catch (PostgresException e)
			{
				Fail(w, e.MessageText, proc, rpc);
				return;
			}
			catch (Exception e)
			{
				if (Volatile.Read(ref cancelled) == 1)
				{
					w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0, 0, 0); // cancelled: the attention is answered next
				}
				else
				{
					Fail(w, e.Message, proc, rpc);
				}
				return;
			}
			finally
			{
				using (ManualResetEvent stopped = new ManualResetEvent(false))
				{
					watch.Dispose(stopped);
					stopped.WaitOne();
				}
			}
			if (!rpc)
			{
				if (sets == 0 && affected >= 0) w.Done(0xFD, 0x10, 0, affected);
				else w.Done(0xFD, 0, 0, 0);
				return;
			}
			// output parameters take the value of the first row's column of the same name
			for (int i = 0; i < ps.Count; i++)
			{
				RpcParam p = ps[i];
				if (!p.ByRef) continue;
				object value = null;
				string name = p.Name.TrimStart('@');
				for (int c = 0; firstRow != null && c < firstCols.Length; c++)
				{
					if (string.Equals(firstCols[c].Name, name, StringComparison.OrdinalIgnoreCase)) value = firstRow[c];
				}
				Column col = new Column(name, p.Kind);
				if (col.Kind == Kind.Decimal) col.FitScale(new[] { value });
				w.ReturnValue(i, p.Name, col, value);
			}
			if (sets == 0 && affected >= 0 && proc == "sp_executesql")
			{
				w.Done(0xFF, 0x11, 0, affected); // rows affected by the statement
			}
			w.ReturnStatus(0);
			w.Done(0xFE, 0, 0, 0);
		}

		bool AttentionWaiting()
		{
			byte[] first = new byte[1];
			try
			{
				return client.Available > 0 && client.Client.Receive(first, 0, 1, SocketFlags.Peek) == 1 && first[0] == 0x06;
			}
			catch (Exception)
			{
				return false;
			}
		}

		static void Fail(TokenWriter w, string message, string proc, bool rpc)
		{
			w.Error(message, proc);
			w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
		}

		// Transaction manager request: begin / commit / rollback map to the PostgreSQL connection
		void TransactionRequest(byte[] msg, TokenWriter w)
		{
			int type = BitConverter.ToUInt16(msg, HeadersLength(msg));
			try
			{
				if (type == 5)
				{
					Exec("BEGIN");
					transaction++;
					w.EnvChange(8, BitConverter.GetBytes(transaction), None);
				}
				else if (type == 7 || type == 8)
				{
					Exec(type == 7 ? "COMMIT" : "ROLLBACK");
					w.EnvChange((byte)(type == 7 ? 9 : 10), None, BitConverter.GetBytes(transaction));
				}
				w.Done(0xFD, 0, 0, 0);
			}
			catch (PostgresException e)
			{
				Fail(w, e.MessageText, null, false);
			}
		}
	}
}
