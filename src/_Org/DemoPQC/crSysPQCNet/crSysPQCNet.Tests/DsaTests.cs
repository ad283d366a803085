/*
 * Exercises the Dsa wrapper for a lattice set and a hash-based set, making a fresh key pair for
 * each algorithm inside every test. The tests check that key and signature lengths match the size
 * queries. They check that a signature verifies only with the same message, context, public key
 * and mode. They check that deterministic signing repeats while default signing does not. They
 * check that bad key lengths, contexts, hash ids and options raise PqcErrorException. Together
 * they pin down the message layout that sign and verify must share: the pure form prefixes the
 * context, and the internal option signs the bytes as given.
 */
using System;
using System.Text;
using CryptoSysPQC;
using Xunit;

namespace CryptoSysPQC.Tests
{
	/// <summary>Each test runs for ML-DSA-44 and SLH-DSA-SHAKE-128f.</summary>
	public class DsaTests
	{
		/// <summary>
		/// Every test loops over this array, so an id added here runs through the whole class.
		/// </summary>
		static readonly Dsa.Alg[] Algs = { Dsa.Alg.ML_DSA_44, Dsa.Alg.SLH_DSA_SHAKE_128F };
		static readonly byte[] Msg = Encoding.ASCII.GetBytes( "abc" );
		static readonly byte[] Ctx = Encoding.ASCII.GetBytes( "context" );

		[Fact]
		public void KeyGenSizes()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				Assert.Equal( Dsa.PublicKeySize( alg ), kp.pk.Length );
				Assert.Equal( Dsa.PrivateKeySize( alg ), kp.sk.Length );
			}
		}

		[Fact]
		public void SignAndVerifyWithContext()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				// Signed with Ctx; each assert below changes one input (message, context, no
				// context, public key, one signature bit, length) and expects false rather than an
				// exception.
				byte[] sig = Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.Default, Ctx );
				Assert.Equal( Dsa.SignatureSize( alg ), sig.Length );
				Assert.True( Dsa.Verify( alg, sig, Msg, kp.pk, Ctx ) );
				Assert.False( Dsa.Verify( alg, sig, Encoding.ASCII.GetBytes( "abd" ), kp.pk, Ctx ) );
				Assert.False( Dsa.Verify( alg, sig, Msg, kp.pk, Encoding.ASCII.GetBytes( "other" ) ) );
				// Omitting the context must fail too, so an absent context counts as a different
				// context rather than being ignored.
				Assert.False( Dsa.Verify( alg, sig, Msg, kp.pk ) );
				Assert.False( Dsa.Verify( alg, sig, Msg, Dsa.KeyGen( alg ).pk, Ctx ) );
				sig[10] ^= 1;
				Assert.False( Dsa.Verify( alg, sig, Msg, kp.pk, Ctx ) );
				// A signature one byte short gives false, not a throw, unlike the short key in
				// BadInputThrows.
				Assert.False( Dsa.Verify( alg, sig.AsSpan( 1 ).ToArray(), Msg, kp.pk, Ctx ) );
			}
		}

		[Fact]
		public void DeterministicAndDefault()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				// Deterministic signing repeats byte for byte for the same key and message, while
				// the default mode adds fresh randomness so two calls differ.
				Assert.Equal( Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.Deterministic ), Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.Deterministic ) );
				Assert.NotEqual( Dsa.Sign( alg, Msg, kp.sk ), Dsa.Sign( alg, Msg, kp.sk ) );
			}
		}

		[Fact]
		public void InternalSignatureVerifiesWithInternal()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				byte[] sig = Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.Internal );
				// An internal signature verifies only with the Internal option; the plain verify
				// on the next line must reject it.
				Assert.True( Dsa.Verify( alg, sig, Msg, kp.pk, null, Dsa.SigOpts.Internal ) );
				Assert.False( Dsa.Verify( alg, sig, Msg, kp.pk ) );
				// the pure signature is the internal one over 0 || len(ctx) || ctx || M
				byte[] sigPure = Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.Default, Ctx );
				// With Ctx "context" (7 bytes) and Msg "abc", the internal message is 00 07, the 7
				// context bytes and the 3 message bytes, 12 bytes in all, which is exactly what
				// the pure signature covered.
				byte[] prime = new byte[] { 0, (byte)Ctx.Length };
				Assert.True( Dsa.Verify( alg, sigPure, [.. prime, .. Ctx, .. Msg], kp.pk, null, Dsa.SigOpts.Internal ) );
			}
		}

		[Fact]
		public void PreHashVerifiesWithItsHashOnly()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				byte[] sig = Dsa.SignPreHash( alg, Msg, Dsa.PreHashAlg.Shake256_512, kp.sk, Dsa.SigOpts.Default, Ctx );
				Assert.True( Dsa.VerifyPreHash( alg, sig, Msg, Dsa.PreHashAlg.Shake256_512, kp.pk, Ctx ) );
				// The same signature fails under SHA3-512 and under plain verify, because the hash
				// choice and the pre-hash mode both form part of the signed message.
				Assert.False( Dsa.VerifyPreHash( alg, sig, Msg, Dsa.PreHashAlg.Sha3_512, kp.pk, Ctx ) );
				Assert.False( Dsa.Verify( alg, sig, Msg, kp.pk, Ctx ) );
			}
		}

		[Fact]
		public void PublicKeyFromPrivate()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				Assert.Equal( kp.pk, Dsa.PublicKeyFromPrivate( alg, kp.sk ) );
			}
		}

		[Fact]
		public void BadInputThrows()
		{
			foreach ( Dsa.Alg alg in Algs )
			{
				Dsa.KeyPair kp = Dsa.KeyGen( alg );
				// One byte shorter than the private key size, which both Sign and
				// PublicKeyFromPrivate must reject.
				byte[] shortKey = kp.sk.AsSpan( 1 ).ToArray();
				Assert.Throws<PqcErrorException>( () => Dsa.Sign( alg, Msg, shortKey ) );
				Assert.Throws<PqcErrorException>( () => Dsa.PublicKeyFromPrivate( alg, shortKey ) );
				// A context of 256 bytes is one past the limit, since its length is carried in a
				// single byte of the signed message, as the 00 07 prefix above shows.
				Assert.Throws<PqcErrorException>( () => Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.Default, new byte[256] ) );
				Assert.Throws<PqcErrorException>( () => Dsa.SignPreHash( alg, Msg, (Dsa.PreHashAlg)13, kp.sk ) );
				// Here the message text is asserted as well, so that an unsupported option is told
				// apart from other errors.
				var e = Assert.Throws<PqcErrorException>( () => Dsa.Sign( alg, Msg, kp.sk, Dsa.SigOpts.ExternalMu ) );
				Assert.Contains( "not supported", e.Message );
			}
		}
	}
}
