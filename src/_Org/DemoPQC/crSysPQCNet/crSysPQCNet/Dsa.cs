using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CryptoSysPQC
{
	/// <summary>
	/// Digital Signature Algorithm module.
	/// </summary>
	public class Dsa
	{
		/// <summary>
		/// Algorithm identifiers.
		/// </summary>
		public enum Alg
		{
			/// <summary>
			/// ML-DSA-44 identifier
			/// </summary>
			ML_DSA_44 = 32,
			/// <summary>
			/// ML-DSA-65 identifier
			/// </summary>
			ML_DSA_65 = 33,
			/// <summary>
			/// ML-DSA-87 identifier
			/// </summary>
			ML_DSA_87 = 34,
			/// <summary>
			/// SLH-DSA-SHA2-128s identifier
			/// </summary>
			SLH_DSA_SHA2_128S = 50,
			/// <summary>
			/// SLH-DSA-SHA2-128f identifier
			/// </summary>
			SLH_DSA_SHA2_128F = 51,
			/// <summary>
			/// SLH-DSA-SHA2-192s identifier
			/// </summary>
			SLH_DSA_SHA2_192S = 52,
			/// <summary>
			/// SLH-DSA-SHA2-192f identifier
			/// </summary>
			SLH_DSA_SHA2_192F = 53,
			/// <summary>
			/// SLH-DSA-SHA2-256s identifier
			/// </summary>
			SLH_DSA_SHA2_256S = 54,
			/// <summary>
			/// SLH-DSA-SHA2-256f identifier
			/// </summary>
			SLH_DSA_SHA2_256F = 55,
			/// <summary>
			/// SLH-DSA-SHAKE-128s identifier
			/// </summary>
			SLH_DSA_SHAKE_128S = 58,
			/// <summary>
			/// SLH-DSA-SHAKE-128f identifier
			/// </summary>
			SLH_DSA_SHAKE_128F = 59,
			/// <summary>
			/// SLH-DSA-SHAKE-192s identifier
			/// </summary>
			SLH_DSA_SHAKE_192S = 60,
			/// <summary>
			/// SLH-DSA-SHAKE-192f identifier
			/// </summary>
			SLH_DSA_SHAKE_192F = 61,
			/// <summary>
			/// SLH-DSA-SHAKE-256s identifier
			/// </summary>
			SLH_DSA_SHAKE_256S = 62,
			/// <summary>
			/// SLH-DSA-SHAKE-256f identifier
			/// </summary>
			SLH_DSA_SHAKE_256F = 63
		}

		/// <summary>
		/// Hash algorithm identifiers for pre-hash methods.
		/// </summary>
		public enum PreHashAlg
		{
			/// <summary>
			/// SHA-256 algorithm (32 bytes).
			/// </summary>
			Sha256 = 1,
			/// <summary>
			/// SHA-384 algorithm (48 bytes).
			/// </summary>
			Sha384 = 2,
			/// <summary>
			/// SHA-512 algorithm (64 bytes).
			/// </summary>
			Sha512 = 3,
			/// <summary>
			/// SHA-224 algorithm (28 bytes).
			/// </summary>
			Sha224 = 4,
			/// <summary>
			/// SHA-512/224 algorithm (28 bytes).
			/// </summary>
			Sha512_224 = 5,
			/// <summary>
			/// SHA-512/256 algorithm (32 bytes).
			/// </summary>
			Sha512_256 = 6,
			/// <summary>
			/// SHA3-224 algorithm (28 bytes).
			/// </summary>
			Sha3_224 = 7,
			/// <summary>
			/// SHA3-256 algorithm (32 bytes).
			/// </summary>
			Sha3_256 = 8,
			/// <summary>
			/// SHA3-384 algorithm (48 bytes).
			/// </summary>
			Sha3_384 = 9,
			/// <summary>
			/// SHA3-512 algorithm (64 bytes).
			/// </summary>
			Sha3_512 = 10,
			/// <summary>
			/// SHAKE128 with 256 bits security (32 bytes).
			/// </summary>
			Shake128_256 = 11,
			/// <summary>
			/// SHAKE256 with 512 bits security (64 bytes).
			/// </summary>
			Shake256_512 = 12
		}

		/// <summary>
		/// Algorithm processing options.
		/// </summary>
		[Flags]
		public enum SigOpts
		{
			/// <summary>
			/// Default mode.
			/// </summary>
			Default = 0,
			/// <summary>
			/// Deterministic mode (zero randomness).
			/// </summary>
			Deterministic = 1 << 13,
			/// <summary>
			/// Process message directly as internal value.
			/// </summary>
			Internal = 1 << 26,
			/// <summary>
			/// Use Mu as the message representative.
			/// </summary>
			ExternalMu = 1 << 27,
		}

		/// <summary>
		/// Verify and VerifyPreHash read this code as "signature does not match" and return false.
		/// Every other negative code throws.
		/// </summary>
		private const int SIGNATURE_ERROR = (int)-22;

		/// <summary>
		/// This is the same native PQC_AlgName entry that Kem binds. The algorithm id passed in
		/// nOptions picks the name returned.
		/// </summary>
		[DllImport("diCrPQC.dll", EntryPoint = "PQC_AlgName")]
		static extern int DSA_AlgName(StringBuilder szOutput, int nOutChars, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_PublicKeySize(int nAlg);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_PrivateKeySize(int nAlg);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_SignatureSize(int nAlg);

		/// <summary>
		/// The native functions here are called twice. With a null buffer and zero length they
		/// return the byte count needed; the second call fills the buffer. A result of zero or less
		/// is an error code.
		/// </summary>
		[DllImport("diCrPQC.dll")]
		static extern int DSA_KeyGen(byte[] lpOutput, int nOutBytes, string paramstr, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_Sign(byte[] lpOutput, int nOutBytes, byte[] lpMsg, int nMsgLen, byte[] lpPrivateKey, int nKeyLen, byte[] lpContext, int nCtxLen, string szParams, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_SignPreHash(byte[] lpOutput, int nOutBytes, byte[] lpMsg, int nMsgLen, int nHashAlg, byte[] lpPrivateKey, int nKeyLen, byte[] lpContext, int nCtxLen, string szParams, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_Verify(byte[] lpSignature, int nSigLen, byte[] lpMsg, int nMsgLen, byte[] lpPublicKey, int nKeyLen, byte[] lpContext, int nCtxLen, string szParams, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_VerifyPreHash(byte[] lpSignature, int nSigLen, byte[] lpMsg, int nMsgLen, int nHashAlg, byte[] lpPublicKey, int nKeyLen, byte[] lpContext, int nCtxLen, string szParams, int nOptions);

		[DllImport("diCrPQC.dll")]
		static extern int DSA_PublicKeyFromPrivate(byte[] lpOutput, int nOutBytes, byte[] lpPrivateKey, int nKeyLen, int nOptions);
		/// <summary>
		/// Private constructor, because the class exposes only static members.
		/// </summary>
		Dsa() { }

		/// <summary>
		/// Return name of algorithm identified by <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <returns>Name of chosen algorithm.</returns>
		public static string AlgName( Alg alg )
		{
			int nAlg = (int)alg;
			int nOutChars = (int)128;
			StringBuilder sb = new StringBuilder( nOutChars );
			// A return of zero or less throws, so an empty name counts as a failure. Names are
			// limited to the 128-character buffer.
			int ret = DSA_AlgName( sb, sb.Capacity, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			return sb.ToString();
		}

		/// <summary>
		/// Return size in bytes of public key in <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <returns>Size of public key in bytes for algorithm <paramref name="alg"/>.</returns>
		public static int PublicKeySize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = DSA_PublicKeySize( nAlg );
			// Only a negative result is an error here, so a size of zero is passed back to the
			// caller. The sign-up and sign/verify methods instead treat zero as failure.
			if ( ret < (int)0 ) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// Return size in bytes of private key in <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <returns>Size of private key in bytes for algorithm <paramref name="alg"/>.</returns>
		public static int PrivateKeySize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = DSA_PrivateKeySize( nAlg );
			if ( ret < (int)0 ) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// Return size in bytes of signature in <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <returns>Size of signature in bytes for algorithm <paramref name="alg"/>.</returns>
		public static int SignatureSize( Alg alg )
		{
			int nAlg = (int)alg;
			int ret = DSA_SignatureSize( nAlg );
			if ( ret < (int)0 ) throw new PqcErrorException( ret );
			return ret;
		}

		/// <summary>
		/// The public struct for key pairs.
		/// </summary>
		public struct KeyPair
		{
			/// <summary>
			/// The public key byte array.
			/// </summary>
			public byte[] pk;
			/// <summary>
			/// The private key byte array.
			/// </summary>
			public byte[] sk;
		}

		/// <summary>
		/// Generate a public and private key pair for algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <param name="paramstr">Optional string parameter.</param>
		/// <returns>Struct composed of public key (<c>pk</c>) and private key (<c>sk</c>) byte array.</returns>
		public static KeyPair KeyGen( Alg alg, string paramstr = "" )
		{
			int nAlg = (int)alg;
			// The algorithm id travels in the nOptions argument. This first call only sizes the
			// output buffer.
			int ret = DSA_KeyGen( null, (int)0, paramstr, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpOutput = new byte[ret];
			ret = DSA_KeyGen( lpOutput, ret, paramstr, nAlg );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );

			// The native output is the public key followed by the private key, split using the
			// sizes reported for alg. For example, a public key size of 1312 puts the private key
			// at offset 1312.
			int nPubLen = Dsa.PublicKeySize( alg );
			int nPrivLen = Dsa.PrivateKeySize( alg );
			var kp = new KeyPair();
			kp.pk = new byte[nPubLen];
			kp.sk = new byte[nPrivLen];
			Buffer.BlockCopy( lpOutput, (int)0, kp.pk, (int)0, nPubLen );
			Buffer.BlockCopy( lpOutput, nPubLen, kp.sk, (int)0, nPrivLen );

			return kp;
		}

		/// <summary>
		/// Digital signature using algorithm <paramref name="alg"/> of message <paramref name="msg"/>
		/// using private key <paramref name="sk"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <param name="msg">Message to be signed.</param>
		/// <param name="sk">Private key in byte array.</param>
		/// <param name="opts">Optional flags (usually set to default).</param>
		/// <param name="context">Context for domain separation (possibly <c>null</c>).</param>
		/// <param name="paramstr">Optional string parameter to pass to signing function.</param>
		/// <returns>Signature in byte array.</returns>
		public static byte[] Sign( Alg alg, byte[] msg, byte[] sk, SigOpts opts = SigOpts.Default, byte[] context = null, string paramstr = "" )
		{
			// The algorithm id and SigOpts flags share one int. Alg values stay below 64 and the
			// flags sit at bits 13, 26 and 27, so the OR never mixes them.
			int nOpts = (int)alg | (int)opts;
			// A null context is sent as a null pointer with length 0.
			int nCtxLen = (context == null) ? (int)0 : (int)context.Length;
			// msg and sk must not be null, because their Length is read before the native call.
			int ret = DSA_Sign( null, (int)0, msg, (int)msg.Length, sk, (int)sk.Length, context, nCtxLen, paramstr, nOpts );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpSignature = new byte[ret];
			ret = DSA_Sign( lpSignature, ret, msg, (int)msg.Length, sk, (int)sk.Length, context, nCtxLen, paramstr, nOpts );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			return lpSignature;
		}

		/// <summary>
		/// Digital signature using algorithm <paramref name="alg"/> of message <paramref name="msg"/>
		/// using pre-hash method <paramref name="hashAlg"/> with private key <paramref name="sk"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <param name="msg">Message to be signed.</param>
		/// <param name="hashAlg">Choice of pre-hash algorithm.</param>
		/// <param name="sk">Private key in byte array.</param>
		/// <param name="opts">Optional flags (usually set to default).</param>
		/// <param name="context">Context for domain separation (possibly <c>null</c>).</param>
		/// <param name="paramstr">Optional string parameter to pass to signing function.</param>
		/// <returns>Signature in byte array.</returns>
		public static byte[] SignPreHash( Alg alg, byte[] msg, PreHashAlg hashAlg, byte[] sk, SigOpts opts = SigOpts.Default, byte[] context = null, string paramstr = "" )
		{
			// The id and flags are packed the same way as in Sign. hashAlg travels as its own
			// argument, not in the flags.
			int nOpts = (int)alg | (int)opts;
			int nCtxLen = (context == null) ? (int)0 : (int)context.Length;
			int ret = DSA_SignPreHash( null, (int)0, msg, (int)msg.Length, (int)hashAlg, sk, (int)sk.Length, context, nCtxLen, paramstr, nOpts );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpSignature = new byte[ret];
			ret = DSA_SignPreHash( lpSignature, ret, msg, (int)msg.Length, (int)hashAlg, sk, (int)sk.Length, context, nCtxLen, paramstr, nOpts );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			return lpSignature;
		}

		/// <summary>
		/// Verify signature <paramref name="sig"/> of algorithm <paramref name="alg"/> of message <paramref name="msg"/>
		/// using public key <paramref name="pk"/> and using context <paramref name="context"/> (possibly <c>null</c>).
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <param name="sig">Digital signature byte array to be verified.</param>
		/// <param name="msg">Message to be verified.</param>
		/// <param name="pk">Public key in byte array.</param>
		/// <param name="context">Context for domain separation (possibly <c>null</c>).</param>
		/// <param name="opts">Optional flags (usually set to default).</param>
		/// <returns><c>true</c> if valid signature, else <c>false</c>.</returns>
		public static bool Verify( Alg alg, byte[] sig, byte[] msg, byte[] pk, byte[] context = null, SigOpts opts = SigOpts.Default )
		{
			int nOpts = (int)alg | (int)opts;
			int nCtxLen = (context == null) ? (int)0 : (int)context.Length;
			// Verify always sends an empty parameter string; only VerifyPreHash accepts one.
			string paramstr = "";
			int ret = DSA_Verify( sig, (int)sig.Length, msg, (int)msg.Length, pk, (int)pk.Length, context, nCtxLen, paramstr, nOpts );
			// This check must come before the generic negative check, or a mismatched signature
			// would throw instead of returning false.
			if ( SIGNATURE_ERROR == ret ) return false;
			if ( ret < (int)0 ) throw new PqcErrorException( ret );
			// Any non-negative result means the signature verified.
			return true;
		}

		/// <summary>
		/// Verify signature <paramref name="sig"/> of algorithm <paramref name="alg"/> of message <paramref name="msg"/>
		/// using hashing method <paramref name="hashAlg"/> and public key <paramref name="pk"/> and using context
		/// <paramref name="context"/> (possibly <c>null</c>).
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <param name="sig">Digital signature byte array to be verified.</param>
		/// <param name="msg">Message to be verified.</param>
		/// <param name="hashAlg">Choice of pre-hash algorithm.</param>
		/// <param name="pk">Public key in byte array.</param>
		/// <param name="context">Context for domain separation (possibly <c>null</c>).</param>
		/// <param name="paramstr">Optional string parameter to pass to verification function.</param>
		/// <returns><c>true</c> if valid signature, else <c>false</c>.</returns>
		public static bool VerifyPreHash( Alg alg, byte[] sig, byte[] msg, PreHashAlg hashAlg, byte[] pk, byte[] context = null, string paramstr = "" )
		{
			int nCtxLen = (context == null) ? (int)0 : (int)context.Length;
			// Only the algorithm id is passed in nOptions. VerifyPreHash takes no SigOpts, unlike
			// Verify.
			int ret = DSA_VerifyPreHash( sig, (int)sig.Length, msg, (int)msg.Length, (int)hashAlg, pk, (int)pk.Length, context, nCtxLen, paramstr, (int)alg );
			if ( SIGNATURE_ERROR == ret ) return false;
			if ( ret < (int)0 ) throw new PqcErrorException( ret );
			return true;
		}

		/// <summary>
		/// Generate public key from private key <paramref name="sk"/> using algorithm <paramref name="alg"/>.
		/// </summary>
		/// <param name="alg">Choice of algorithm (sections 4 and 5 of FIPS 204).</param>
		/// <param name="sk">Private key byte array.</param>
		/// <returns>Public key in byte array.</returns>
		public static byte[] PublicKeyFromPrivate( Alg alg, byte[] sk )
		{
			// No option flags are passed, only the algorithm id.
			int nOpts = (int)alg;
			int ret = DSA_PublicKeyFromPrivate( null, (int)0, sk, (int)sk.Length, nOpts );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			byte[] lpPublicKey = new byte[ret];
			ret = DSA_PublicKeyFromPrivate( lpPublicKey, ret, sk, (int)sk.Length, nOpts );
			if ( ret <= (int)0 ) throw new PqcErrorException( ret );
			return lpPublicKey;
		}
	}
}
