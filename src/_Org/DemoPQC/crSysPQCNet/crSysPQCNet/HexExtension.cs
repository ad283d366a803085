using System;

/*---DllDocKind Wrapper-start---*/
namespace CryptoSysPQC
{
	/// <summary>
	/// Contains extension methods for converting between binary arrays and hex strings.
	/// </summary>
	public static class HexExtension
	{
		/*---DllDocFuncs-start---*/
		/*---DllDocDotNetFuncs-start---*/
		/// <summary>
		/// Convert array of bytes or octets <paramref name="b"/> into its hex representation.
		/// </summary>
		/// <param name="b">Byte array to be converted to hex.</param>
		/// <returns>Hex string representation of <paramref name="b"/>.</returns>
		public static string ToHex( this byte[] b )
		{
			// Empty input gives an empty string without a native call.
			string s = _Util.ToHex( b );
			return s;
		}

		/// <summary>
		/// Convert text of hex characters <paramref name="s"/> into binary.
		/// </summary>
		/// <param name="s">Hex string representation.</param>
		/// <returns>Bytes derived from <paramref name="s"/> or an empty array if
		/// <paramref name="s"/> was unable to be decoded.</returns>
		public static byte[] FromHex( this string s )
		{
			// Any decode failure yields an empty array, not an exception. An empty result
			// therefore looks the same for bad input and for empty input.
			byte[] b = _Util.FromHex( s );
			return b;
		}
		/*---DllDocDotNetFuncs-end---*/

		/*---DllDocFuncs-end---*/
	}

}
/*---DllDocKind Wrapper-end---*/
