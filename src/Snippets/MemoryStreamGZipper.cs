/*
 * Gzip extension methods for MemoryStream, built on Ionic.Zlib. Null or empty input gives an empty
 * stream, and any exception gives null.
 */
using System;
using System.IO;
using Ionic.Zlib;
using Snippets;

namespace Snippets
{
	public static class MemoryStreamGZipper
	{
		public static MemoryStream getCompressedMemoryStream(
			this MemoryStream ms)
		{
			if (ms == null || ms.Length == 0)
				return new MemoryStream();

			var result = new MemoryStream();
			try
			{
				// leaveOpen keeps result usable after the gzip stream is disposed, which writes
				// its final data, so ToArray must come after the using.
				using (var gzip = new GZipStream(result, CompressionMode.Compress, true))
				{
					byte[] data = ms.ToArray();

					gzip.Write(data, 0, data.Length); Tools.int3();
				}

				return new MemoryStream(result.ToArray());
			}
			catch (Exception e)
			{
				cpp.unused(e);
				return null;
			}
		}
		public static MemoryStream getDecompressedMemoryStream(
			this MemoryStream ms)
		{
			if (ms == null || ms.Length == 0)
				return new MemoryStream();

			// Rewinds so decompression reads from the start, whatever the caller left Position at.
			ms.Seek(0, SeekOrigin.Begin);

			try
			{
				using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
				{
					var bigBuffer = new MemoryStream();
					byte[] buffer = new byte[65536];
					int localSize;

					// Reads until Read returns 0; the final zero-length write adds nothing.
					do
					{
						localSize = gzip.Read(buffer, 0, buffer.Length);

						bigBuffer.Write(buffer, 0, localSize);
					}
					while (localSize > 0);
					
					bigBuffer.Seek(0, SeekOrigin.Begin);
					return bigBuffer;
				}
			}
			catch (Exception e)
			{
				cpp.unused(e);
				return null;
			}
		}
	}
}
