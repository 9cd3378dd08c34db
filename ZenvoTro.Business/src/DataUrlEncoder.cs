/*
 * Turns a local file into a data URL of the form data:<mime type>;base64,<content>, with the MIME
 * type chosen from the file's extension.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Util.IO;

namespace ZenvoTro.Business
{
	public class DataUrlEncoder : IDataUrlEncoder
	{
		private readonly IMimeTypeResolver _mimeTypeResolver;
		public DataUrlEncoder(IMimeTypeResolver mimeTypeResolver)
		{
			_mimeTypeResolver = mimeTypeResolver;
		}

		/// <inheritdoc />
		public async Task<string> EncodeFileAsync(ILocalFile file)
		{
			var extension = PathHelper.GetExtension(file.Path);
			var mimeType = _mimeTypeResolver.GetMimeTypeForExtension(extension);
			
			string base64;
			using (var fileStream = await file.OpenReadAsync())
			{
				using (var ms = new MemoryStream())
				{
					// The whole file is buffered in memory before encoding, so memory use grows
					// with file size.
					fileStream.CopyTo(ms);
					base64 = Convert.ToBase64String(ms.ToArray());
				}
			}
			
			return "data:" + mimeType + ";base64," + base64;
		}
	}
}
