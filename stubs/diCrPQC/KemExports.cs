// Stand-in for the maker's native library diCrPQC.dll: the ML-KEM (FIPS 203) exports, written from
// the callers in Kem.cs and handed to BouncyCastle.Cryptography. The optional params string is ignored.
using System;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Kems;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace DiCrPQC
{
	static unsafe partial class Exports
	{
		/// <summary>Writes ek ‖ dk.</summary>
		[UnmanagedCallersOnly( EntryPoint = "KEM_KeyGen" )]
		static int KEM_KeyGen( byte* output, int nOut, byte* szParams, int opts )
		{
			Alg a = Find( opts, true );
			if ( a == null ) return BAD_ALG;
			return Out( output, nOut, a.PublicKey + a.PrivateKey, () =>
			{
				var gen = new MLKemKeyPairGenerator();
				gen.Init( new MLKemKeyGenerationParameters( new SecureRandom(), (MLKemParameters)a.Params ) );
				AsymmetricCipherKeyPair kp = gen.GenerateKeyPair();
				return [.. ( (MLKemPublicKeyParameters)kp.Public ).GetEncoded(), .. ( (MLKemPrivateKeyParameters)kp.Private ).GetEncoded()];
			} );
		}

		/// <summary>Writes the shared key, then the cipher text (ss ‖ ct).</summary>
		[UnmanagedCallersOnly( EntryPoint = "KEM_Encaps" )]
		static int KEM_Encaps( byte* output, int nOut, byte* ek, int ekLen, byte* szParams, int opts )
		{
			Alg a = Find( opts, true );
			if ( a == null ) return BAD_ALG;
			if ( ekLen != a.PublicKey ) return BAD_LENGTH;
			byte[] key = In( ek, ekLen );
			return Out( output, nOut, 32 + a.Output, () =>
			{
				var p = (MLKemParameters)a.Params;
				var kem = new MLKemEncapsulator( p );
				kem.Init( MLKemPublicKeyParameters.FromEncoding( p, key ) );
				byte[] ssct = new byte[32 + a.Output];
				kem.Encapsulate( ssct, 32, a.Output, ssct, 0, 32 );
				return ssct;
			} );
		}

		/// <summary>Writes the shared key.</summary>
		[UnmanagedCallersOnly( EntryPoint = "KEM_Decaps" )]
		static int KEM_Decaps( byte* output, int nOut, byte* ct, int ctLen, byte* dk, int dkLen, byte* szParams, int opts )
		{
			Alg a = Find( opts, true );
			if ( a == null ) return BAD_ALG;
			if ( ctLen != a.Output || dkLen != a.PrivateKey ) return BAD_LENGTH;
			byte[] cipherText = In( ct, ctLen );
			byte[] key = In( dk, dkLen );
			return Out( output, nOut, 32, () =>
			{
				var p = (MLKemParameters)a.Params;
				var kem = new MLKemDecapsulator( p );
				kem.Init( MLKemPrivateKeyParameters.FromEncoding( p, key ) );
				byte[] ss = new byte[32];
				kem.Decapsulate( cipherText, 0, ctLen, ss, 0, 32 );
				return ss;
			} );
		}
	}
}
