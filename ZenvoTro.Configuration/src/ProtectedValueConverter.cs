/*
 * Protects string and byte-array values with the injected data protection service when
 * Newtonsoft.Json writes them, and unprotects them when they are read back.
 */
using ZenvoTro.Core.Security;
using Newtonsoft.Json;
using System;

namespace ZenvoTro.Configuration
{
	internal class ProtectedValueConverter : JsonConverter
	{
		private readonly IDataProtectionService _dataProtectionService;

		public ProtectedValueConverter(IDataProtectionService dataProtectionService)
		{
			_dataProtectionService = dataProtectionService;
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string) || objectType == typeof(byte[]);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			switch (value)
			{
				case null:
					writer.WriteNull();
					break;
				case string strValue:
					writer.WriteValue(_dataProtectionService.Protect(strValue));
					break;
				case byte[] bValue:
					writer.WriteValue(_dataProtectionService.Protect(bValue));
					break;
				default:
					throw new NotSupportedException();
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null or any token that is not a string yields null, so only string tokens
			// reach the unprotect step.
			if (!(reader.Value is string value))
				return null;

			try
			{
				if (objectType == typeof(string))
				{
					// If it's an empty string don't try to unprotect it, it wasn't protected in the first place
					if (value == "")
						return "";

					return _dataProtectionService.Unprotect(value);
				}
				else if (objectType == typeof(byte[]))
				{
					// Byte-array values are read back from a base64 string, so they are decoded
					// before being unprotected.
					var bytes = System.Convert.FromBase64String(value);
					return _dataProtectionService.Unprotect(bytes);
				}
				else
				{
					throw new NotSupportedException();
				}
			}
			catch
			{
				return null;
			}
		}
	}
}
