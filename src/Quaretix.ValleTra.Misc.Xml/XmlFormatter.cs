using System;
using System.Globalization;
using System.Xml;

namespace Quaretix.ValleTra.Misc.Xml
{
	public static class XmlFormatter
	{
		// The invariant (XML schema) text of a value, the same whatever the current culture:
		// null/DBNull -> "", bool -> "true"/"false", numbers with '.', dates ISO 8601, byte[] as base64.
		public static string Format(object value)
		{
			if (value == null || value is DBNull)
				return string.Empty;
			if (value is string)
				return (string)value;
			if (value is bool)
				return XmlConvert.ToString((bool)value);
			if (value is DateTime)
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			if (value is DateTimeOffset)
				return XmlConvert.ToString((DateTimeOffset)value);
			if (value is double)
				return XmlConvert.ToString((double)value);
			if (value is float)
				return XmlConvert.ToString((float)value);
			if (value is decimal)
				return XmlConvert.ToString((decimal)value);
			if (value is TimeSpan)
				return XmlConvert.ToString((TimeSpan)value);
			if (value is byte[])
				return Convert.ToBase64String((byte[])value);
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}
	}
}
