// Stands in for DotNetZip's Ionic.Zlib.GZipStream helpers: real gzip over System.IO.Compression.
using System.IO;
using System.Text;
using Gzip = System.IO.Compression.GZipStream;
using Mode = System.IO.Compression.CompressionMode;

namespace Ionic.Zlib
{
	public static class GZipStream
	{
		public static byte[] CompressString(string s) { return CompressBuffer(Encoding.UTF8.GetBytes(s)); }
		public static string UncompressString(byte[] compressed) { return Encoding.UTF8.GetString(UncompressBuffer(compressed)); }

		public static byte[] CompressBuffer(byte[] b)
		{
			using (var output = new MemoryStream())
			{
				using (var gzip = new Gzip(output, Mode.Compress)) gzip.Write(b, 0, b.Length);
				return output.ToArray();
			}
		}

		public static byte[] UncompressBuffer(byte[] compressed)
		{
			using (var gzip = new Gzip(new MemoryStream(compressed), Mode.Decompress))
			using (var output = new MemoryStream())
			{
				var buffer = new byte[4096];
				int n;
				while ((n = gzip.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, n);
				return output.ToArray();
			}
		}
	}
}
