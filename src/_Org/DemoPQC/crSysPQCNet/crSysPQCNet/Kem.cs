using System;
using System.Text;
using System.Runtime.InteropServices;

/*---DllDocKind Wrapper-start---*/
namespace CryptoSysPQC
{
	/// <summary>
	/// Key Encapsulation Mechanism module.
	/// </summary>
	public class Kem
	{
		/// <summary>
		/// Algorithm identifiers.
		/// </summary>
		public enum Alg
		{
			/// <summary>
			/// ML-KEM-512 identifier
			/// </summary>
			ML_KEM_512 = 16,
			/// <summary>
			/// ML-KEM-768 identifier
			/// </summary>
			ML_KEM_768 = 17,
			/// <summary>
			/// ML-KEM-1024 identifier
			/// </summary>
			ML_KEM_1024 = 18
		}

		/// <summary>
		/// This binds the same native PQC_AlgName entry that Dsa uses, under a KEM-prefixed name.
		/// </summary>
		[DllImport("diCrPQC.dll", EntryPoint = "PQC_AlgName")]
		static extern int KEM_AlgName(StringBuilder szOutput, int nOutChars, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_EncapKeySize(int nAlg);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_DecapKeySize(int nAlg);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_CipherTextSize(int nAlg);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_SharedKeySize(int nAlg);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_KeyGen(byte[] lpOutput, int nOutBytes, string szParams, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_Encaps(byte[] lpOutput, int nOutBytes, byte[] lpEncapKey, int nEncapKeyLen, string szParams, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int KEM_Decaps(byte[] lpOutput, int nOutBytes, byte[] lpCipherText, int nCipherTextLen, byte[] lpDecapKey, int nDecapKeyLen, string szParams, int nOptions);

		/// <summary>
		/// Private constructor, because the class exposes only static members.
		/// </summary>
		Kem() { }

		/// <summary>
		/// Return name of algorithm identified by <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <returns>Name of chosen algorithm.</returns>
		public static string AlgName( Alg alg )
		{
			int nAlg = (int)alg;
			int nOutChars = (int)128;
			StringBuilder sb = new StringBuilder( nOutChars );
			int ret = KEM_AlgName( sb, sb.Capacity, nAlg );
			if (ret <= (int)0) throw new PqcErrorException( ret );
			return sb.ToString();
		}

		/// <summary>
		/// Size in bytes of the byte array encapsulation key for algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <returns>Size of encapsulation key for algorithm <paramref name="alg"/>.</returns>
		public static int EncapKeySize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = KEM_EncapKeySize( nAlg );
			// Only a negative result is an error, so zero is returned to the caller as is.
			if (ret < (int)0) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// Size in bytes of the byte array decapsulation key for algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <returns>Size of decapsulation key for algorithm <paramref name="alg"/>.</returns>
		public static int DecapKeySize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = KEM_DecapKeySize( nAlg );
			if (ret < (int)0) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// Size in bytes of the cipher text for algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <returns>Size of cipher text for algorithm <paramref name="alg"/>.</returns>
		public static int CipherTextSize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = KEM_CipherTextSize( nAlg );
			if (ret < (int)0) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// Size in bytes of the shared key for algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <returns>Size of shared key for algorithm <paramref name="alg"/>.</returns>
		public static int SharedKeySize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = KEM_SharedKeySize( nAlg );
			if (ret < (int)0) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// The public struct for key pairs.
		/// </summary>
		public struct KeyPair
		{
			/// <summary>
			/// The encapsulation key byte array.
			/// </summary>
			public byte[] ek;
			/// <summary>
			/// The decapsulation key byte array.
			/// </summary>
			public byte[] dk;
		}

		/// <summary>
		/// Generate a encapsulation and decapsulation key pair for algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <param name="paramstr">Optional string parameter.</param>
		/// <returns>Struct composed of encapsulation key (<c>ek</c>) and decapsulation key (<c>dk</c>) byte array.</returns>
		public static KeyPair KeyGen( Alg alg, string paramstr = "" )
		{
			int nAlg = (int)alg;
			// compute size of output buffer
			int ret = KEM_KeyGen( null, (int)0, paramstr, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpOutput = new byte[ret];
			ret = KEM_KeyGen( lpOutput, ret, paramstr, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );

			// The native output is the encapsulation key followed by the decapsulation key, split
			// using the sizes reported for alg.
			int nEkLen = Kem.EncapKeySize( alg );
			int nDkLen = Kem.DecapKeySize( alg );
			var kp = new KeyPair();
			kp.ek = new byte[nEkLen];
			kp.dk = new byte[nDkLen];
			Buffer.BlockCopy(lpOutput, (int)0, kp.ek, (int)0, nEkLen );
			Buffer.BlockCopy(lpOutput, nEkLen, kp.dk, (int)0, nDkLen );

			return kp;
		}

		/// <summary>
		/// The public struct for encapsulation output.
		/// </summary>
		public struct EncapOutput
		{
			/// <summary>
			/// Shared key byte array.
			/// </summary>
			public byte[] ss;
			/// <summary>
			/// Cipher text byte array.
			/// </summary>
			public byte[] ct;
		}

		/// <summary>
		/// Generate a shared key and cipher text from an encapsulation key <paramref name="ek"/> using
		/// algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <param name="ek">Encapsulation key byte array.</param>
		/// <param name="paramstr">Optional string parameter.</param>
		/// <returns>Struct composed of cipher text (<c>ct</c>) and shared key (<c>ss</c>) byte array.</returns>
		public static EncapOutput Encaps( Alg alg, byte[] ek, string paramstr = "" )
		{
			int nAlg = (int)alg;
			// compute size of output buffer
			int ret = KEM_Encaps( null, (int)0, ek, ek.Length, paramstr, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpOutput = new byte[ret]; 
			ret = KEM_Encaps(lpOutput, ret, ek, ek.Length, paramstr, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );

			// The output holds the shared key first and the cipher text after it. For example, a
			// 32-byte shared key puts the cipher text at offset 32. Swapping these two sizes would
			// split the buffer wrongly.
			int nShLen = SharedKeySize( alg );
			int nCtLen = CipherTextSize( alg );
			var eo = new EncapOutput();
			eo.ss = new byte[nShLen];
			eo.ct = new byte[nCtLen];
			Buffer.BlockCopy(lpOutput, (int)0, eo.ss, (int)0, nShLen );
			Buffer.BlockCopy(lpOutput, nShLen, eo.ct, (int)0, nCtLen );

			return eo;
		}

		/// <summary>
		/// Generate a shared key from a cipher text <paramref name="ct"/> and decapsulation key
		/// <paramref name="dk"/> using algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (Section 5.1).</param>
		/// <param name="ct">Cipher text byte array.</param>
		/// <param name="dk">Decapsulation key byte array.</param>
		/// <returns>Shared key byte array.</returns>
		public static byte[] Decaps( Alg alg, byte[] ct, byte[] dk )
		{
			int nAlg = (int)alg;
			// compute size of output buffer
			int ret = KEM_Decaps( null, (int)0, ct, ct.Length, dk, dk.Length, "", nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpOutput = new byte[ret]; 
			ret = KEM_Decaps(lpOutput, ret, ct, ct.Length, dk, dk.Length, "", nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			return lpOutput;
		}
	}
}
/*---DllDocKind Wrapper-end---*/
