/*
 * Checks the General, Rng and hex helpers and the size tables without any key material: library
 * version, description and module path, error text and the exception message built from it, names
 * and byte sizes of several parameter sets, random output, and hex in both directions.
 */
using System;
using CryptoSysPQC;
using Xunit;

namespace CryptoSysPQC.Tests
{
	public class GeneralTests
	{
		[Fact]
		public void LibraryInfo()
		{
			Assert.True( General.Version() > 0 );
			Assert.Contains( "BouncyCastle", General.DllInfo() );
			Assert.EndsWith( "diCrPQC.dll.so", General.ModuleName() );
			// ModuleName must name a file that exists, not only end with the library name.
			Assert.True( System.IO.File.Exists( General.ModuleName() ) );
		}

		[Fact]
		public void ErrorTextAndException()
		{
			Assert.Equal( "Signature is invalid", General.ErrorLookup( -22 ) );
			// An unknown code gives empty text rather than an exception.
			Assert.Equal( String.Empty, General.ErrorLookup( 12345 ) );
			var e = Assert.Throws<PqcErrorException>( () => Kem.AlgName( (Kem.Alg)99 ) );
			// The exception message is "ERROR", the negative code, a colon and then the looked-up
			// text.
			Assert.Matches( "^ERROR -[0-9]+: Invalid algorithm", e.Message );
		}

		[Fact]
		public void AlgorithmNamesAndSizes()
		{
			Assert.Equal( "ML-KEM-768", Kem.AlgName( Kem.Alg.ML_KEM_768 ) );
			Assert.Equal( "ML-DSA-65", Dsa.AlgName( Dsa.Alg.ML_DSA_65 ) );
			Assert.Equal( "SLH-DSA-SHAKE-128f", Dsa.AlgName( Dsa.Alg.SLH_DSA_SHAKE_128F ) );
			// In order: encapsulation key, decapsulation key, cipher text and shared key; the
			// shared key is 32 bytes for every ML-KEM set.
			Assert.Equal( new[] { 1568, 3168, 1568, 32 }, new[] { Kem.EncapKeySize( Kem.Alg.ML_KEM_1024 ), Kem.DecapKeySize( Kem.Alg.ML_KEM_1024 ), Kem.CipherTextSize( Kem.Alg.ML_KEM_1024 ), Kem.SharedKeySize( Kem.Alg.ML_KEM_1024 ) } );
			Assert.Equal( new[] { 1312, 2560, 2420 }, new[] { Dsa.PublicKeySize( Dsa.Alg.ML_DSA_44 ), Dsa.PrivateKeySize( Dsa.Alg.ML_DSA_44 ), Dsa.SignatureSize( Dsa.Alg.ML_DSA_44 ) } );
			// For SLH-DSA the private key is twice the public key, here 48 and 96 bytes for the
			// 192-bit fast set.
			Assert.Equal( new[] { 48, 96, 35664 }, new[] { Dsa.PublicKeySize( Dsa.Alg.SLH_DSA_SHA2_192F ), Dsa.PrivateKeySize( Dsa.Alg.SLH_DSA_SHA2_192F ), Dsa.SignatureSize( Dsa.Alg.SLH_DSA_SHA2_192F ) } );
			// A KEM id is no DSA id
			Assert.Throws<PqcErrorException>( () => Dsa.SignatureSize( (Dsa.Alg)Kem.Alg.ML_KEM_512 ) );
		}

		[Fact]
		public void RandomBytes()
		{
			byte[] a = Rng.Bytes( 32 );
			byte[] b = Rng.Bytes( 32 );
			Assert.Equal( 32, a.Length );
			// Two draws of 32 bytes must differ.
			Assert.NotEqual( a, b );
			Assert.NotEqual( new byte[32], a );
		}

		[Fact]
		public void HexBothWays()
		{
			byte[] b = { 0x00, 0x01, 0xAB, 0xFF };
			// ToHex writes upper case, while FromHex also accepts lower case.
			Assert.Equal( "0001ABFF", b.ToHex() );
			Assert.Equal( b, "0001abff".FromHex() );
			// An odd length ("ABC") or a non-hex digit ("0G") gives an empty array, not an
			// exception, so callers must check for empty output.
			Assert.Empty( "ABC".FromHex() );
			Assert.Empty( "0G".FromHex() );
			Assert.Equal( String.Empty, new byte[0].ToHex() );
		}
	}
}
