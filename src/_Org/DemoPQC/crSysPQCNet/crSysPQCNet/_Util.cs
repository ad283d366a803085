using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CryptoSysPQC
{
	static class _Util
	{
		[DllImport("diCrPQC.dll")]
		static extern int UTIL_HexFromBytes(StringBuilder szOutput, int nOutChars, byte[] lpInput, int nInputLen);

		[DllImport("diCrPQC.dll")]
		static extern int UTIL_HexToBytes(byte[] output, int out_len, string input);

		public static string ToHex( byte[] binaryData )
		{
			int nByteCount = binaryData.Length;
			// Each byte takes two hex characters, so 3 bytes need 6 characters.
			int nBufSize = (int)2 * nByteCount;
			// Empty input returns early, so the native call never gets a zero-capacity buffer.
			if (nByteCount == 0) return String.Empty; // zero length, just return empty string
			var hexoutput = new StringBuilder( nBufSize ); // output buffer of size twice input length
			nBufSize = UTIL_HexFromBytes( hexoutput, nBufSize, binaryData, nByteCount );
			// The string is trimmed to the character count the native call reports.
			return hexoutput.ToString( 0, nBufSize ); // return hex string
		}

		public static byte[] FromHex( string s )
		{
			// The first call with a null buffer returns the decoded byte count. Zero or less
			// covers both invalid hex and empty input, and either way an empty array is returned.
			int nBufSize = UTIL_HexToBytes( null, (int)0, s );
			if (nBufSize <= (int)0) return new byte[0]; // error, just return empty array
			byte[] resultbin = new byte[nBufSize]; // create data buffer of size computed by library
			nBufSize = UTIL_HexToBytes( resultbin, nBufSize, s );
			if (nBufSize <= (int)0) return new byte[0]; // error, just return empty array
			return resultbin;
		}
	}
}
