// Part of the SQL Server stand-in (see Program.cs). Byte-level TDS helpers: reading request payloads (RPC parameters) and writing response tokens and values.
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	// The TDS types the stand-in sends back
	internal enum Kind
	{
		Int1, Int2, Int4, Int8, Bit, Text, DateTime2, Decimal, Float4, Float8, Binary, Guid
	}

	// A result column or returned output parameter
	internal sealed class Column
	{
		public string Name;
		public Kind Kind;
		public byte Scale; // decimals only

		public Column(string name, Kind kind)
		{
			Name = name;
			Kind = kind;
		}

		public static Kind KindOf(Type t)
		{
			if (t == typeof(short)) return Kind.Int2;
			if (t == typeof(int)) return Kind.Int4;
			if (t == typeof(long)) return Kind.Int8;
			if (t == typeof(bool)) return Kind.Bit;
			if (t == typeof(DateTime) || t == typeof(DateOnly)) return Kind.DateTime2;
			if (t == typeof(decimal)) return Kind.Decimal;
			if (t == typeof(float)) return Kind.Float4;
			if (t == typeof(double)) return Kind.Float8;
			if (t == typeof(byte[])) return Kind.Binary;
			if (t == typeof(Guid)) return Kind.Guid;
			return Kind.Text;
		}

		// Picks a decimal scale that keeps every value (precision is always 38)
		public void FitScale(System.Collections.Generic.IEnumerable<object> values)
		{
			int scale = 0, digits = 1;
			foreach (object v in values)
			{
				if (v is decimal d)
				{
					scale = Math.Max(scale, d.Scale);
					digits = Math.Max(digits, decimal.Truncate(Math.Abs(d)).ToString(CultureInfo.InvariantCulture).Length);
				}
			}
			// Unlike SQL Server, which reports the declared precision and scale of a decimal
			// column, this stub always reports precision 38 and takes the scale from the returned
			// values: 12.5 and 3.125 give scale 3.
			Scale = (byte)Math.Min(scale, 38 - digits);
		}
	}

	// One parameter of an RPC request, already converted for Npgsql
	internal sealed class RpcParam
	{
		public string Name;
		public bool ByRef;
		public NpgsqlDbType DbType;
		public object Value; // null for NULL
		public Kind Kind;    // kind used when it comes back as an output parameter
	}

	internal sealed class Reader
	{
		static readonly Encoding Ansi = GetAnsi();
		readonly byte[] b;
		int p;

		public Reader(byte[] buffer, int offset)
		{
			b = buffer;
			p = offset;
		}

		public bool AtEnd => p >= b.Length;
		public byte Peek() => b[p];
		public byte Byte() => b[p++];
		public void Skip(int n) => p += n;
		public short Short() { short v = BinaryPrimitives.ReadInt16LittleEndian(b.AsSpan(p)); p += 2; return v; }
		public ushort UShort() { ushort v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(p)); p += 2; return v; }
		public int Int() { int v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(p)); p += 4; return v; }
		public long Long() { long v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(p)); p += 8; return v; }
		public byte[] Bytes(int n) { byte[] v = b.AsSpan(p, n).ToArray(); p += n; return v; }
		public string Unicode(int chars) { string s = Encoding.Unicode.GetString(b, p, chars * 2); p += chars * 2; return s; }
		public string BVarChar() => Unicode(Byte());

		// Little-endian unsigned integer of n bytes
		ulong UInt(int n)
		{
			ulong v = 0;
			for (int i = 0; i < n; i++)
			{
				v |= (ulong)b[p + i] << (8 * i);
			}
			p += n;
			return v;
		}

		// PLP value (max types): total length, chunks, terminator; null for NULL
		byte[] Plp()
		{
			ulong total = (ulong)Long();
			if (total == ulong.MaxValue)
			{
				return null;
			}
			MemoryStream ms = new MemoryStream();
			for (int n = Int(); n != 0; n = Int())
			{
				ms.Write(b, p, n);
				p += n;
			}
			return ms.ToArray();
		}

		// A parameter of an RPC request: name, status, TYPE_INFO, value
		public RpcParam Param()
		{
			RpcParam r = new RpcParam { Name = BVarChar() };
			r.ByRef = (Byte() & 0x01) != 0;
			byte type = Byte();
			int len, vl;
			switch (type)
			{
				case 0x30: Set(r, NpgsqlDbType.Smallint, Kind.Int1, (short)Byte()); break;
				case 0x34: Set(r, NpgsqlDbType.Smallint, Kind.Int2, Short()); break;
				case 0x38: Set(r, NpgsqlDbType.Integer, Kind.Int4, Int()); break;
				case 0x7F: Set(r, NpgsqlDbType.Bigint, Kind.Int8, Long()); break;
				case 0x26: // INTN
					len = Byte();
					vl = Byte();
					object iv = vl == 0 ? null : vl == 1 ? (short)Byte() : vl == 2 ? Short() : vl == 4 ? Int() : (object)Long();
					if (len == 8) Set(r, NpgsqlDbType.Bigint, Kind.Int8, iv);
					else if (len == 4) Set(r, NpgsqlDbType.Integer, Kind.Int4, iv);
					else Set(r, NpgsqlDbType.Smallint, len == 2 ? Kind.Int2 : Kind.Int1, iv);
					break;
				case 0x32: Set(r, NpgsqlDbType.Boolean, Kind.Bit, Byte() != 0); break;
				case 0x68: // BITN
					Byte();
					Set(r, NpgsqlDbType.Boolean, Kind.Bit, Byte() == 0 ? null : (object)(Byte() != 0));
					break;
				case 0x3B: Set(r, NpgsqlDbType.Real, Kind.Float4, BitConverter.Int32BitsToSingle(Int())); break;
				case 0x3E: Set(r, NpgsqlDbType.Double, Kind.Float8, BitConverter.Int64BitsToDouble(Long())); break;
				case 0x6D: // FLTN
					len = Byte();
					vl = Byte();
					object fv = vl == 0 ? null : vl == 4 ? BitConverter.Int32BitsToSingle(Int()) : (object)BitConverter.Int64BitsToDouble(Long());
					Set(r, len == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double, len == 4 ? Kind.Float4 : Kind.Float8, fv);
					break;
				case 0x37:
				case 0x3F:
				case 0x6A:
				case 0x6C: // DECIMALN / NUMERICN
					Byte();
					Byte(); // precision
					byte scale = Byte();
					vl = Byte();
					Set(r, NpgsqlDbType.Numeric, Kind.Decimal, vl == 0 ? null : (object)Decimal(vl, scale));
					break;
				case 0x3C: Set(r, NpgsqlDbType.Numeric, Kind.Decimal, Money(8)); break;
				case 0x7A: Set(r, NpgsqlDbType.Numeric, Kind.Decimal, Money(4)); break;
				case 0x6E: // MONEYN
					Byte();
					vl = Byte();
					Set(r, NpgsqlDbType.Numeric, Kind.Decimal, vl == 0 ? null : (object)Money(vl));
					break;
				case 0x3D: Set(r, NpgsqlDbType.Timestamp, Kind.DateTime2, DateTime(8)); break;
				case 0x3A: Set(r, NpgsqlDbType.Timestamp, Kind.DateTime2, DateTime(4)); break;
				case 0x6F: // DATETIMEN
					Byte();
					vl = Byte();
					Set(r, NpgsqlDbType.Timestamp, Kind.DateTime2, vl == 0 ? null : (object)DateTime(vl));
					break;
				case 0x2A: // DATETIME2N: time in 10^-scale seconds, then days since 0001-01-01
					byte dscale = Byte();
					vl = Byte();
					object dv = null;
					if (vl != 0)
					{
						long units = (long)UInt(vl - 3);
						long ticks = units * (long)Math.Pow(10, 7 - dscale);
						dv = new DateTime((long)UInt(3) * TimeSpan.TicksPerDay + ticks, DateTimeKind.Unspecified);
					}
					Set(r, NpgsqlDbType.Timestamp, Kind.DateTime2, dv);
					break;
				case 0x28: // DATEN
					vl = Byte();
					Set(r, NpgsqlDbType.Date, Kind.DateTime2, vl == 0 ? null : (object)new DateTime((long)UInt(3) * TimeSpan.TicksPerDay));
					break;
				case 0x24: // GUID
					Byte();
					vl = Byte();
					Set(r, NpgsqlDbType.Uuid, Kind.Guid, vl == 0 ? null : (object)new Guid(Bytes(16)));
					break;
				case 0xE7:
				case 0xEF:
				case 0xA7:
				case 0xAF: // NVARCHAR, NCHAR, BIGVARCHAR, BIGCHAR (collation follows the max length)
					len = UShort();
					// The five collation bytes are skipped, so non-Unicode text is always decoded
					// as code page 1252. SQL Server instead decodes by the collation the client
					// sends.
					Skip(5);
					byte[] sv = len == 0xFFFF ? Plp() : VarBytes();
					Encoding enc = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Ansi;
					Set(r, NpgsqlDbType.Text, Kind.Text, sv == null ? null : enc.GetString(sv));
					break;
				case 0xA5:
				case 0xAD: // BIGVARBINARY, BIGBINARY
					len = UShort();
					Set(r, NpgsqlDbType.Bytea, Kind.Binary, len == 0xFFFF ? Plp() : VarBytes());
					break;
				case 0x63:
				case 0x23: // NTEXT, TEXT: 4-byte lengths, collation
					Int();
					Skip(5);
					vl = Int();
					Set(r, NpgsqlDbType.Text, Kind.Text, vl == -1 ? null : (type == 0x63 ? Encoding.Unicode : Ansi).GetString(Bytes(vl)));
					break;
				case 0x22: // IMAGE
					Int();
					vl = Int();
					Set(r, NpgsqlDbType.Bytea, Kind.Binary, vl == -1 ? null : Bytes(vl));
					break;
				default:
					// Parameters of types such as time, datetimeoffset, xml or table-valued end
					// here with an error in this stub, while SQL Server accepts them.
					throw new NotSupportedException("Parameter " + r.Name + " has unsupported TDS type 0x" + type.ToString("X2"));
			}
			return r;
		}

		static void Set(RpcParam r, NpgsqlDbType t, Kind k, object v)
		{
			r.DbType = t;
			r.Kind = k;
			r.Value = v;
		}

		byte[] VarBytes()
		{
			int n = UShort();
			return n == 0xFFFF ? null : Bytes(n);
		}

		decimal Decimal(int vl, byte scale)
		{
			bool positive = Byte() == 1;
			byte[] mag = Bytes(vl - 1);
			for (int i = 12; i < mag.Length; i++)
			{
				// Only magnitudes that fit in 96 bits are accepted here, because that is all a
				// .NET decimal holds. SQL Server takes decimal parameters of up to 38 digits.
				if (mag[i] != 0) throw new OverflowException("decimal parameter out of range");
			}
			byte[] m = new byte[12];
			Array.Copy(mag, m, Math.Min(12, mag.Length));
			return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), !positive, scale);
		}

		decimal Money(int n)
		{
			long v = n == 4 ? Int() : ((long)Int() << 32) | (uint)Int();
			return v / 10000m;
		}

		// DATETIME (days since 1900 + 1/300 s) or SMALLDATETIME (days + minutes)
		DateTime DateTime(int n)
		{
			DateTime origin = new DateTime(1900, 1, 1);
			if (n == 4)
			{
				int days = UShort();
				return origin.AddDays(days).AddMinutes(UShort());
			}
			int d = Int();
			uint t = (uint)Int();
			return origin.AddDays(d).AddMilliseconds((long)(t / 0.3 + 0.5));
		}

		static Encoding GetAnsi()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			return Encoding.GetEncoding(1252); // the code page of the collation announced at login
		}
	}

	internal sealed class TokenWriter
	{
		// SQL_Latin1_General_CP1_CI_AS
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		readonly MemoryStream ms = new MemoryStream();

		public byte[] ToArray() => ms.ToArray();
		public void Byte(int v) => ms.WriteByte((byte)v);
		public void Bytes(byte[] v) => ms.Write(v, 0, v.Length);
		public void UShort(int v) { byte[] a = new byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(a, (ushort)v); Bytes(a); }
		public void Int(int v) { byte[] a = new byte[4]; BinaryPrimitives.WriteInt32LittleEndian(a, v); Bytes(a); }
		public void Long(long v) { byte[] a = new byte[8]; BinaryPrimitives.WriteInt64LittleEndian(a, v); Bytes(a); }
		public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public void USVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

		// A token with a 2-byte length in front of its body
		void Sized(byte token, Action<TokenWriter> body)
		{
			TokenWriter t = new TokenWriter();
			body(t);
			byte[] data = t.ToArray();
			Byte(token);
			UShort(data.Length);
			Bytes(data);
		}

		public void Done(byte token, int status, int curCmd, long rows)
		{
			Byte(token);
			UShort(status);
			UShort(curCmd);
			Long(rows);
		}

		public void EnvChange(byte type, string newValue, string oldValue)
		{
			Sized(0xE3, t => { t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue); });
		}

		public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
		{
			Sized(0xE3, t => { t.Byte(type); t.Byte(newValue.Length); t.Bytes(newValue); t.Byte(oldValue.Length); t.Bytes(oldValue); });
		}

		public void LoginAck()
		{
			Sized(0xAD, t =>
			{
				// The TDS and server versions below are fixed values, whatever PostgreSQL is
				// behind this stub. A real SQL Server reports its own build.
				t.Byte(1); // SQL_TSQL
				t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
				t.BVarChar("Microsoft SQL Server");
				t.Bytes(new byte[] { 13, 0, 0x07, 0xD0 }); // 13.0.2000
			});
		}

		public void Error(string message, string procName)
		{
			Sized(0xAA, t =>
			{
				t.Int(50000);
				t.Byte(1);  // state
				t.Byte(16); // class
				t.USVarChar(message);
				t.BVarChar("SqlServerStandIn");
				t.BVarChar(procName ?? "");
				t.Int(1);
			});
		}

		public void ReturnStatus(int value)
		{
			Byte(0x79);
			Int(value);
		}

		public void ColMetadata(Column[] cols)
		{
			Byte(0x81);
			UShort(cols.Length);
			foreach (Column c in cols)
			{
				Int(0);      // user type
				// Every column is announced as nullable with user type 0, while SQL Server reports
				// each column's real nullability and user type.
				UShort(1);   // nullable
				TypeInfo(c);
				BVarChar(c.Name);
			}
		}

		public void Row(Column[] cols, object[] values)
		{
			Byte(0xD1);
			for (int i = 0; i < cols.Length; i++)
			{
				Value(cols[i], values[i]);
			}
		}

		public void ReturnValue(int ordinal, string name, Column c, object value)
		{
			Byte(0xAC);
			UShort(ordinal);
			BVarChar(name);
			Byte(0x01); // output parameter
			Int(0);
			UShort(1);
			TypeInfo(c);
			Value(c, value);
		}

		void TypeInfo(Column c)
		{
			// Column types are reduced to a few here. All text is sent as nvarchar(max) with one
			// fixed collation, binary as varbinary(max), dates and times as datetime2(7), and
			// decimals with precision 38. SQL Server instead describes each column by its declared
			// type.
			switch (c.Kind)
			{
				case Kind.Int1: Byte(0x26); Byte(1); break;
				case Kind.Int2: Byte(0x26); Byte(2); break;
				case Kind.Int4: Byte(0x26); Byte(4); break;
				case Kind.Int8: Byte(0x26); Byte(8); break;
				case Kind.Bit: Byte(0x68); Byte(1); break;
				case Kind.Text: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break;
				case Kind.DateTime2: Byte(0x2A); Byte(7); break;
				case Kind.Decimal: Byte(0x6C); Byte(17); Byte(38); Byte(c.Scale); break;
				case Kind.Float4: Byte(0x6D); Byte(4); break;
				case Kind.Float8: Byte(0x6D); Byte(8); break;
				case Kind.Binary: Byte(0xA5); UShort(0xFFFF); break;
				case Kind.Guid: Byte(0x24); Byte(16); break;
			}
		}

		void Value(Column c, object v)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			bool isNull = v == null || v is DBNull;
			if (c.Kind == Kind.Text || c.Kind == Kind.Binary)
			{
				if (isNull)
				{
					Long(-1); // PLP NULL
					return;
				}
				byte[] data = c.Kind == Kind.Binary ? (byte[])v : Encoding.Unicode.GetBytes(Text(v));
				Long(data.Length);
				if (data.Length > 0)
				{
					Int(data.Length);
					Bytes(data);
				}
				Int(0); // PLP terminator
				return;
			}
			if (isNull)
			{
				Byte(0);
				return;
			}
			switch (c.Kind)
			{
				case Kind.Int1: Byte(1); Byte(Convert.ToByte(v, inv)); break;
				case Kind.Int2: Byte(2); UShort(Convert.ToInt16(v, inv)); break;
				case Kind.Int4: Byte(4); Int(Convert.ToInt32(v, inv)); break;
				case Kind.Int8: Byte(8); Long(Convert.ToInt64(v, inv)); break;
				case Kind.Bit: Byte(1); Byte(Convert.ToBoolean(v, inv) ? 1 : 0); break;
				case Kind.Float4: Byte(4); Int(BitConverter.SingleToInt32Bits(Convert.ToSingle(v, inv))); break;
				case Kind.Float8: Byte(8); Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, inv))); break;
				case Kind.Guid: Byte(16); Bytes(v is Guid g ? g.ToByteArray() : Guid.Parse(Text(v)).ToByteArray()); break;
				case Kind.DateTime2:
					DateTime dt = v is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v, inv);
					long time = dt.TimeOfDay.Ticks;
					int days = (int)(dt.Ticks / TimeSpan.TicksPerDay);
					Byte(8);
					for (int i = 0; i < 5; i++) Byte((int)(time >> (8 * i)));
					for (int i = 0; i < 3; i++) Byte(days >> (8 * i));
					break;
				case Kind.Decimal:
					decimal m = decimal.Round(Convert.ToDecimal(v, inv), c.Scale);
					int[] bits = decimal.GetBits(m);
					BigInteger mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
					mag *= BigInteger.Pow(10, c.Scale - m.Scale);
					byte[] raw = new byte[16];
					mag.ToByteArray(true, false).CopyTo(raw, 0);
					Byte(17);
					Byte(m < 0 ? 0 : 1);
					Bytes(raw);
					break;
			}
		}

		static string Text(object v)
		{
			return v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
		}
	}
}
