/*
 * Runs ML-KEM key generation, encapsulation and decapsulation through the Kem wrapper for all
 * three sets, checking each length against its size query and that both sides agree on the shared
 * key. It then tries two broken cipher texts: one with a flipped bit and one a byte short.
 */
using System;
using CryptoSysPQC;
using Xunit;

namespace CryptoSysPQC.Tests
{
	public class KemTests
	{
		[Fact]
		public void RoundTripAllSets()
		{
			foreach ( Kem.Alg alg in new[] { Kem.Alg.ML_KEM_512, Kem.Alg.ML_KEM_768, Kem.Alg.ML_KEM_1024 } )
			{
				Kem.KeyPair kp = Kem.KeyGen( alg );
				Assert.Equal( Kem.EncapKeySize( alg ), kp.ek.Length );
				Assert.Equal( Kem.DecapKeySize( alg ), kp.dk.Length );
				Kem.EncapOutput eo = Kem.Encaps( alg, kp.ek );
				Assert.Equal( Kem.CipherTextSize( alg ), eo.ct.Length );
				Assert.Equal( Kem.SharedKeySize( alg ), eo.ss.Length );
				Assert.Equal( eo.ss, Kem.Decaps( alg, eo.ct, kp.dk ) );
			}
		}

		[Fact]
		public void ChangedCipherTextGivesAnotherKey()
		{
			Kem.KeyPair kp = Kem.KeyGen( Kem.Alg.ML_KEM_768 );
			Kem.EncapOutput eo = Kem.Encaps( Kem.Alg.ML_KEM_768, kp.ek );
			// Decapsulation does not fail on a changed cipher text; it still returns a 32-byte
			// key, only a different one, so a caller learns of tampering only when the keys
			// disagree.
			eo.ct[5] ^= 1;
			byte[] ss = Kem.Decaps( Kem.Alg.ML_KEM_768, eo.ct, kp.dk );
			Assert.Equal( 32, ss.Length );
			Assert.NotEqual( eo.ss, ss );
		}

		[Fact]
		public void TruncatedCipherTextThrows()
		{
			Kem.KeyPair kp = Kem.KeyGen( Kem.Alg.ML_KEM_512 );
			Kem.EncapOutput eo = Kem.Encaps( Kem.Alg.ML_KEM_512, kp.ek );
			// A wrong length, by contrast, throws, and its message says "wrong length".
			var e = Assert.Throws<PqcErrorException>( () => Kem.Decaps( Kem.Alg.ML_KEM_512, eo.ct.AsSpan( 1 ).ToArray(), kp.dk ) );
			Assert.Contains( "wrong length", e.Message );
		}
	}
}
