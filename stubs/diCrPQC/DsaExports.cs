// Stand-in for the maker's native library diCrPQC.dll: the ML-DSA and SLH-DSA (FIPS 204/205) exports,
// written from the callers in Dsa.cs and handed to BouncyCastle.Cryptography. The stand-in builds the
// message M' of FIPS 204/205 itself and hands it to BouncyCastle's internal sign and verify, since its
// public signers take neither the internal interface nor a pre-hash of the caller's choice.
// ExternalMu is not supported: BouncyCastle 2.7.0 can neither sign nor verify from mu.
// The optional params string is ignored.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace DiCrPQC
{
	static unsafe partial class Exports
	{
		const int DETERMINISTIC = 1 << 13;
		const int INTERNAL = 1 << 26;
		const int EXTERNAL_MU = 1 << 27;

		[UnsafeAccessor( UnsafeAccessorKind.Method, Name = "SignInternal" )]
		static extern byte[] SignInternal( MLDsaPrivateKeyParameters key, byte[] rnd, byte[] msg, int msgOff, int msgLen );

		[UnsafeAccessor( UnsafeAccessorKind.Method, Name = "SignInternal" )]
		static extern byte[] SignInternal( SlhDsaPrivateKeyParameters key, byte[] rnd, byte[] msg, int msgOff, int msgLen );

		[UnsafeAccessor( UnsafeAccessorKind.Method, Name = "VerifyInternal" )]
		static extern bool VerifyInternal( MLDsaPublicKeyParameters key, byte[] msg, int msgOff, int msgLen, byte[] sig );

		[UnsafeAccessor( UnsafeAccessorKind.Method, Name = "VerifyInternal" )]
		static extern bool VerifyInternal( SlhDsaPublicKeyParameters key, byte[] msg, int msgOff, int msgLen, byte[] sig );

		static AsymmetricKeyParameter PrivateKey( Alg a, byte[] sk ) => a.Params is MLDsaParameters p
			? MLDsaPrivateKeyParameters.FromEncoding( p, sk ) : SlhDsaPrivateKeyParameters.FromEncoding( (SlhDsaParameters)a.Params, sk );

		static byte[] PublicKeyOf( AsymmetricKeyParameter sk ) => sk is MLDsaPrivateKeyParameters k
			? k.GetPublicKeyEncoded() : ( (SlhDsaPrivateKeyParameters)sk ).GetPublicKeyEncoded();

		/// <summary>0, or the error code of an option, context or pre-hash id that cannot be used.</summary>
		static int CheckMessage( bool preHash, int hashAlg, int ctxLen, int opts )
		{
			if ( ( opts & EXTERNAL_MU ) != 0 ) return NOT_SUPPORTED;
			if ( ctxLen > 255 ) return BAD_CONTEXT;
			if ( preHash && ( hashAlg < 1 || hashAlg > 12 ) ) return BAD_HASH;
			return 0;
		}

		/// <summary>M' = 0 ‖ len(ctx) ‖ ctx ‖ M, or 1 ‖ len(ctx) ‖ ctx ‖ OID ‖ PH(M) for a pre-hash,
		/// or the message as given with the Internal option.</summary>
		static byte[] MessagePrime( byte[] msg, bool preHash, int hashAlg, byte[] ctx, int opts )
		{
			if ( ( opts & INTERNAL ) != 0 ) return msg;
			if ( !preHash ) return [0, (byte)ctx.Length, .. ctx, .. msg];
			// The NIST hash OIDs are numbered as Dsa.PreHashAlg; SHAKE128 gives 32 bytes, SHAKE256 64
			var oid = new DerObjectIdentifier( "2.16.840.1.101.3.4.2." + hashAlg );
			return [1, (byte)ctx.Length, .. ctx, .. oid.GetEncoded(), .. DigestUtilities.CalculateDigest( oid, msg )];
		}

		static int Sign( byte* output, int nOut, byte* msg, int msgLen, bool preHash, int hashAlg, byte* sk, int skLen, byte* ctx, int ctxLen, int opts )
		{
			Alg a = Find( opts, false );
			if ( a == null ) return BAD_ALG;
			if ( skLen != a.PrivateKey ) return BAD_LENGTH;
			int ret = CheckMessage( preHash, hashAlg, ctxLen, opts );
			if ( ret < 0 ) return ret;
			byte[] message = In( msg, msgLen ), key = In( sk, skLen ), context = In( ctx, ctxLen );
			return Out( output, nOut, a.Output, () =>
			{
				byte[] m = MessagePrime( message, preHash, hashAlg, context, opts );
				bool deterministic = ( opts & DETERMINISTIC ) != 0;
				var rng = new SecureRandom();
				AsymmetricKeyParameter sk = PrivateKey( a, key );
				if ( sk is MLDsaPrivateKeyParameters mk )
					return SignInternal( mk, deterministic ? new byte[32] : SecureRandom.GetNextBytes( rng, 32 ), m, 0, m.Length );
				return SignInternal( (SlhDsaPrivateKeyParameters)sk, deterministic ? null : SecureRandom.GetNextBytes( rng, a.PublicKey / 2 ), m, 0, m.Length );
			} );
		}

		/// <summary>0 for a valid signature, SIGNATURE_ERROR for one that does not verify.</summary>
		static int Verify( byte* sig, int sigLen, byte* msg, int msgLen, bool preHash, int hashAlg, byte* pk, int pkLen, byte* ctx, int ctxLen, int opts )
		{
			Alg a = Find( opts, false );
			if ( a == null ) return BAD_ALG;
			if ( pkLen != a.PublicKey ) return BAD_LENGTH;
			int ret = CheckMessage( preHash, hashAlg, ctxLen, opts );
			if ( ret < 0 ) return ret;
			if ( sigLen != a.Output ) return SIGNATURE_ERROR;
			try
			{
				byte[] m = MessagePrime( In( msg, msgLen ), preHash, hashAlg, In( ctx, ctxLen ), opts );
				byte[] key = In( pk, pkLen ), s = In( sig, sigLen );
				bool ok = a.Params is MLDsaParameters p
					? VerifyInternal( MLDsaPublicKeyParameters.FromEncoding( p, key ), m, 0, m.Length, s )
					: VerifyInternal( SlhDsaPublicKeyParameters.FromEncoding( (SlhDsaParameters)a.Params, key ), m, 0, m.Length, s );
				return ok ? 0 : SIGNATURE_ERROR;
			}
			catch ( Exception )
			{
				return FAILED;
			}
		}

		/// <summary>Writes pk ‖ sk.</summary>
		[UnmanagedCallersOnly( EntryPoint = "DSA_KeyGen" )]
		static int DSA_KeyGen( byte* output, int nOut, byte* szParams, int opts )
		{
			Alg a = Find( opts, false );
			if ( a == null ) return BAD_ALG;
			return Out( output, nOut, a.PublicKey + a.PrivateKey, () =>
			{
				IAsymmetricCipherKeyPairGenerator gen;
				if ( a.Params is MLDsaParameters p )
				{
					gen = new MLDsaKeyPairGenerator();
					gen.Init( new MLDsaKeyGenerationParameters( new SecureRandom(), p ) );
				}
				else
				{
					gen = new SlhDsaKeyPairGenerator();
					gen.Init( new SlhDsaKeyGenerationParameters( new SecureRandom(), (SlhDsaParameters)a.Params ) );
				}
				AsymmetricKeyParameter sk = gen.GenerateKeyPair().Private;
				byte[] encoded = sk is MLDsaPrivateKeyParameters k ? k.GetEncoded() : ( (SlhDsaPrivateKeyParameters)sk ).GetEncoded();
				return [.. PublicKeyOf( sk ), .. encoded];
			} );
		}

		[UnmanagedCallersOnly( EntryPoint = "DSA_PublicKeyFromPrivate" )]
		static int DSA_PublicKeyFromPrivate( byte* output, int nOut, byte* sk, int skLen, int opts )
		{
			Alg a = Find( opts, false );
			if ( a == null ) return BAD_ALG;
			if ( skLen != a.PrivateKey ) return BAD_LENGTH;
			byte[] key = In( sk, skLen );
			return Out( output, nOut, a.PublicKey, () => PublicKeyOf( PrivateKey( a, key ) ) );
		}

		[UnmanagedCallersOnly( EntryPoint = "DSA_Sign" )]
		static int DSA_Sign( byte* output, int nOut, byte* msg, int msgLen, byte* sk, int skLen, byte* ctx, int ctxLen, byte* szParams, int opts )
			=> Sign( output, nOut, msg, msgLen, false, 0, sk, skLen, ctx, ctxLen, opts );

		[UnmanagedCallersOnly( EntryPoint = "DSA_SignPreHash" )]
		static int DSA_SignPreHash( byte* output, int nOut, byte* msg, int msgLen, int hashAlg, byte* sk, int skLen, byte* ctx, int ctxLen, byte* szParams, int opts )
			=> Sign( output, nOut, msg, msgLen, true, hashAlg, sk, skLen, ctx, ctxLen, opts );

		[UnmanagedCallersOnly( EntryPoint = "DSA_Verify" )]
		static int DSA_Verify( byte* sig, int sigLen, byte* msg, int msgLen, byte* pk, int pkLen, byte* ctx, int ctxLen, byte* szParams, int opts )
			=> Verify( sig, sigLen, msg, msgLen, false, 0, pk, pkLen, ctx, ctxLen, opts );

		[UnmanagedCallersOnly( EntryPoint = "DSA_VerifyPreHash" )]
		static int DSA_VerifyPreHash( byte* sig, int sigLen, byte* msg, int msgLen, int hashAlg, byte* pk, int pkLen, byte* ctx, int ctxLen, byte* szParams, int opts )
			=> Verify( sig, sigLen, msg, msgLen, true, hashAlg, pk, pkLen, ctx, ctxLen, opts );
	}
}
