using System;
using System.Runtime.InteropServices;

namespace CryptoSysPQC
{
	/// <summary>
	/// Random number generation module.
	/// </summary>
	public class Rng
	{
		[DllImport("diCrPQC.dll")]
		static extern int RNG_Bytes(byte[] lpOutput, int nOutBytes, byte[] lpSeed, int nSeedLen);

		Rng() { }

		/// <summary>
		/// Generate random byte array.
		/// </summary>
		/// <param name="numBytes">Number of bytes to be output.</param>
		/// <returns>Random byte array.</returns>
		public static byte[] Bytes( int numBytes )
		{
			// No seed is supplied (null, length 0). A zero count returns an empty array, and a
			// negative count makes the array allocation throw.
			byte[] lpOutput = new byte[numBytes];
			RNG_Bytes( lpOutput, lpOutput.Length, null, (int)0 );
			return lpOutput;
		}
	}
}
