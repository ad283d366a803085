// Stand-in for the maker's native library diCrPQC.dll, which no registry serves.
// Written from its callers, the DllImport declarations of the CryptoSysPQC wrapper classes:
// each export has the name and C signature that they call. The cryptography is handed to the
// NuGet package BouncyCastle.Cryptography (FIPS 203/204/205). Errors are negative return values,
// whose text PQC_ErrorLookup gives. Published with NativeAOT as a native shared library.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace DiCrPQC
{
	/// <summary>One algorithm id: its BouncyCastle parameters, name and sizes in bytes.</summary>
	/// <param name="Output">The cipher text size for ML-KEM, the signature size for ML-DSA and SLH-DSA.</param>
	sealed record Alg( object Params, string Name, int PublicKey, int PrivateKey, int Output );

	static unsafe partial class Exports
	{
		const int VERSION = 10000;	// VVRRBB: 1.0.0

		internal const int BAD_ALG = -1;
		internal const int BAD_LENGTH = -2;
		internal const int SHORT_BUF = -3;
		internal const int BAD_HEX = -4;
		internal const int BAD_CONTEXT = -5;
		internal const int BAD_HASH = -6;
		internal const int NOT_SUPPORTED = -7;
		internal const int FAILED = -8;
		internal const int SIGNATURE_ERROR = -22;

		static readonly Dictionary<int, string> Errors = new Dictionary<int, string>
		{
			[BAD_ALG] = "Invalid algorithm identifier",
			[BAD_LENGTH] = "Data has the wrong length for the algorithm",
			[SHORT_BUF] = "Output buffer is too short",
			[BAD_HEX] = "Invalid hexadecimal string",
			[BAD_CONTEXT] = "Context is longer than 255 bytes",
			[BAD_HASH] = "Invalid pre-hash algorithm",
			[NOT_SUPPORTED] = "Option not supported by this stand-in",
			[FAILED] = "Cryptographic operation failed",
			[SIGNATURE_ERROR] = "Signature is invalid",
		};

		// FIPS 205 writes the s/f suffix in lower case, BouncyCastle's names in upper case.
		static Alg Kem( MLKemParameters p, int ek, int dk, int ct ) => new Alg( p, p.Name, ek, dk, ct );
		static Alg Dsa( MLDsaParameters p, int pk, int sk, int sig ) => new Alg( p, p.Name, pk, sk, sig );
		static Alg Slh( SlhDsaParameters p, int n, int sig ) => new Alg( p, p.Name[..^1] + char.ToLowerInvariant( p.Name[^1] ), 2 * n, 4 * n, sig );

		static readonly Dictionary<int, Alg> Algs = new Dictionary<int, Alg>
		{
			[16] = Kem( MLKemParameters.ml_kem_512, 800, 1632, 768 ),
			[17] = Kem( MLKemParameters.ml_kem_768, 1184, 2400, 1088 ),
			[18] = Kem( MLKemParameters.ml_kem_1024, 1568, 3168, 1568 ),
			[32] = Dsa( MLDsaParameters.ml_dsa_44, 1312, 2560, 2420 ),
			[33] = Dsa( MLDsaParameters.ml_dsa_65, 1952, 4032, 3309 ),
			[34] = Dsa( MLDsaParameters.ml_dsa_87, 2592, 4896, 4627 ),
			[50] = Slh( SlhDsaParameters.slh_dsa_sha2_128s, 16, 7856 ),
			[51] = Slh( SlhDsaParameters.slh_dsa_sha2_128f, 16, 17088 ),
			[52] = Slh( SlhDsaParameters.slh_dsa_sha2_192s, 24, 16224 ),
			[53] = Slh( SlhDsaParameters.slh_dsa_sha2_192f, 24, 35664 ),
			[54] = Slh( SlhDsaParameters.slh_dsa_sha2_256s, 32, 29792 ),
			[55] = Slh( SlhDsaParameters.slh_dsa_sha2_256f, 32, 49856 ),
			[58] = Slh( SlhDsaParameters.slh_dsa_shake_128s, 16, 7856 ),
			[59] = Slh( SlhDsaParameters.slh_dsa_shake_128f, 16, 17088 ),
			[60] = Slh( SlhDsaParameters.slh_dsa_shake_192s, 24, 16224 ),
			[61] = Slh( SlhDsaParameters.slh_dsa_shake_192f, 24, 35664 ),
			[62] = Slh( SlhDsaParameters.slh_dsa_shake_256s, 32, 29792 ),
			[63] = Slh( SlhDsaParameters.slh_dsa_shake_256f, 32, 49856 ),
		};

		/// <summary>The algorithm whose id is in the low byte of <paramref name="opts"/>, if it is a KEM one
		/// (<paramref name="kem"/>) or a DSA one; else null.</summary>
		static Alg Find( int opts, bool kem )
		{
			return Algs.TryGetValue( opts & 0xFF, out Alg a ) && ( a.Params is MLKemParameters ) == kem ? a : null;
		}

		static int Size( int alg, bool kem, Func<Alg, int> size )
		{
			Alg a = Find( alg, kem );
			return a == null ? BAD_ALG : size( a );
		}

		static byte[] In( byte* p, int n ) => p == null || n <= 0 ? new byte[0] : new ReadOnlySpan<byte>( p, n ).ToArray();

		/// <summary>Returns <paramref name="size"/> for a null output or a length of 0; else writes what
		/// <paramref name="make"/> gives and returns its length.</summary>
		static int Out( byte* p, int n, int size, Func<byte[]> make )
		{
			if ( p == null || n <= 0 ) return size;
			if ( n < size ) return SHORT_BUF;
			try
			{
				byte[] data = make();
				data.CopyTo( new Span<byte>( p, n ) );
				return data.Length;
			}
			catch ( Exception )
			{
				return FAILED;
			}
		}

		/// <summary>Writes at most <paramref name="nChars"/> bytes of <paramref name="s"/> in UTF-8 and a NUL;
		/// returns the length written, or the whole length for a null output.</summary>
		static int OutString( byte* p, int nChars, string s )
		{
			byte[] b = Encoding.UTF8.GetBytes( s );
			if ( p == null || nChars <= 0 ) return b.Length;
			int k = Math.Min( b.Length, nChars );
			b.AsSpan( 0, k ).CopyTo( new Span<byte>( p, k ) );
			p[k] = 0;
			return k;
		}

		[UnmanagedCallersOnly( EntryPoint = "PQC_Version" )]
		static int PQC_Version() => VERSION;

		[UnmanagedCallersOnly( EntryPoint = "PQC_DllInfo" )]
		static int PQC_DllInfo( byte* output, int nOutChars, int opts )
		{
			return OutString( output, nOutChars, $"Version={VERSION};Stand-in for diCrPQC, cryptography by BouncyCastle.Cryptography;Platform={RuntimeInformation.RuntimeIdentifier}" );
		}

		[StructLayout( LayoutKind.Sequential )]
		struct DlInfo
		{
			public byte* FileName;
			public void* FileBase;
			public byte* SymbolName;
			public void* SymbolAddress;
		}

		[DllImport( "libc.so.6" )]
		static extern int dladdr( void* address, DlInfo* info );

		[UnmanagedCallersOnly( EntryPoint = "PQC_ModuleName" )]
		static int PQC_ModuleName( byte* output, int nLen, int reserved )
		{
			DlInfo info;
			if ( dladdr( (delegate* unmanaged<byte*, int, int, int>)&PQC_ModuleName, &info ) == 0 ) return FAILED;
			return OutString( output, nLen, Marshal.PtrToStringUTF8( (IntPtr)info.FileName ) );
		}

		[UnmanagedCallersOnly( EntryPoint = "PQC_ErrorLookup" )]
		static int PQC_ErrorLookup( byte* output, int nOutChars, int code )
		{
			return Errors.TryGetValue( code, out string text ) ? OutString( output, nOutChars, text ) : 0;
		}

		[UnmanagedCallersOnly( EntryPoint = "PQC_AlgName" )]
		static int PQC_AlgName( byte* output, int nOutChars, int opts )
		{
			return Algs.TryGetValue( opts & 0xFF, out Alg a ) ? OutString( output, nOutChars, a.Name ) : BAD_ALG;
		}

		[UnmanagedCallersOnly( EntryPoint = "KEM_EncapKeySize" )]
		static int KEM_EncapKeySize( int alg ) => Size( alg, true, a => a.PublicKey );

		[UnmanagedCallersOnly( EntryPoint = "KEM_DecapKeySize" )]
		static int KEM_DecapKeySize( int alg ) => Size( alg, true, a => a.PrivateKey );

		[UnmanagedCallersOnly( EntryPoint = "KEM_CipherTextSize" )]
		static int KEM_CipherTextSize( int alg ) => Size( alg, true, a => a.Output );

		[UnmanagedCallersOnly( EntryPoint = "KEM_SharedKeySize" )]
		static int KEM_SharedKeySize( int alg ) => Size( alg, true, a => 32 );

		[UnmanagedCallersOnly( EntryPoint = "DSA_PublicKeySize" )]
		static int DSA_PublicKeySize( int alg ) => Size( alg, false, a => a.PublicKey );

		[UnmanagedCallersOnly( EntryPoint = "DSA_PrivateKeySize" )]
		static int DSA_PrivateKeySize( int alg ) => Size( alg, false, a => a.PrivateKey );

		[UnmanagedCallersOnly( EntryPoint = "DSA_SignatureSize" )]
		static int DSA_SignatureSize( int alg ) => Size( alg, false, a => a.Output );

		[UnmanagedCallersOnly( EntryPoint = "RNG_Bytes" )]
		static int RNG_Bytes( byte* output, int nOut, byte* seed, int seedLen )
		{
			SecureRandom rng = SecureRandom.GetInstance( "SHA256PRNG" );
			if ( seed != null && seedLen > 0 ) rng.SetSeed( In( seed, seedLen ) );
			rng.NextBytes( new Span<byte>( output, Math.Max( nOut, 0 ) ) );
			return 0;
		}

		[UnmanagedCallersOnly( EntryPoint = "UTIL_HexFromBytes" )]
		static int UTIL_HexFromBytes( byte* output, int nOutChars, byte* input, int n )
		{
			return OutString( output, nOutChars, Convert.ToHexString( In( input, n ) ) );
		}

		[UnmanagedCallersOnly( EntryPoint = "UTIL_HexToBytes" )]
		static int UTIL_HexToBytes( byte* output, int outLen, byte* hex )
		{
			string s = hex == null ? "" : Marshal.PtrToStringUTF8( (IntPtr)hex );
			if ( s.Length % 2 != 0 ) return BAD_HEX;
			byte[] b = new byte[s.Length / 2];
			if ( Convert.FromHexString( s, b, out _, out _ ) != System.Buffers.OperationStatus.Done ) return BAD_HEX;
			return Out( output, outLen, b.Length, () => b );
		}
	}
}
