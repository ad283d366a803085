using System;
using System.Text;
using CryptoSysPQC;

// An ML-KEM-768 exchange and an ML-DSA-65 sign and verify through the CryptoSysPQC wrapper classes.
Console.WriteLine( "Library: " + General.DllInfo() );

Kem.Alg kemAlg = Kem.Alg.ML_KEM_768;
Console.WriteLine( Kem.AlgName( kemAlg ) );
Kem.KeyPair kp = Kem.KeyGen( kemAlg );					// the receiver's key pair
Kem.EncapOutput eo = Kem.Encaps( kemAlg, kp.ek );		// the sender's shared key and cipher text
byte[] ss = Kem.Decaps( kemAlg, eo.ct, kp.dk );		// the receiver's shared key
Console.WriteLine( "Sender's shared key:   " + eo.ss.ToHex() );
Console.WriteLine( "Receiver's shared key: " + ss.ToHex() );

Dsa.Alg dsaAlg = Dsa.Alg.ML_DSA_65;
Console.WriteLine( Dsa.AlgName( dsaAlg ) );
Dsa.KeyPair keys = Dsa.KeyGen( dsaAlg );
byte[] msg = Encoding.UTF8.GetBytes( "Hello, post-quantum world" );
byte[] sig = Dsa.Sign( dsaAlg, msg, keys.sk );
Console.WriteLine( "Verify: " + Dsa.Verify( dsaAlg, sig, msg, keys.pk ) );
msg[0] ^= 1;
Console.WriteLine( "Verify changed message: " + Dsa.Verify( dsaAlg, sig, msg, keys.pk ) );
