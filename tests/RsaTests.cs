// RSA.SimpleParseASN1 (internal to the game's assembly, so called by reflection): modulus and exponent out of a
// Base64 SubjectPublicKeyInfo made here, read through Mono.Security.ASN1 found by name.
using System;
using System.Reflection;
using Xunit;

public class RsaTests : GameTest {
    [Fact]
    public void SimpleParseASN1ReadsModulusAndExponentOfAPublicKey() {
        using (System.Security.Cryptography.RSA key = System.Security.Cryptography.RSA.Create(2048)) {   // a Google Play key's size
            System.Security.Cryptography.RSAParameters p = key.ExportParameters(false);
            object[] args = { Convert.ToBase64String(key.ExportSubjectPublicKeyInfo()), null, null };
            // Reflection writes the out parameters back into args, so modulus and exponent arrive
            // in args[1] and args[2].
            typeof(GameManager).Assembly.GetType("RSA").GetMethod("SimpleParseASN1", BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
            byte[] modulus = new byte[p.Modulus.Length + 1];   // the DER INTEGER: a leading 0, as the top bit is set
            Array.Copy(p.Modulus, 0, modulus, 1, p.Modulus.Length);
            Assert.Equal(modulus, (byte[])args[1]);
            // The exponent's top bit is clear, so its DER bytes equal the exported ones with no
            // leading 0.
            Assert.Equal(p.Exponent, (byte[])args[2]);
        }
    }
}
