/*
 * Extracts the RSA modulus and exponent from a Base64 public key by parsing it twice with Mono's
 * ASN1 class, reached through reflection. Element 1 of the outer structure holds the key bits.
 * With its first byte removed, it parses as a sequence whose elements 0 and 1 are the modulus and
 * exponent.
 */
using System;
using System.Reflection;

/// <summary>
/// Parses the modulus and exponent out of a Base64 encoded ASN.1 public key.
/// </summary>
internal class RSA
{
	public RSA()
	{
	}

    public static void SimpleParseASN1(string publicKey, ref byte[] modulus, ref byte[] exponent)
    {
        byte[] bytes = Convert.FromBase64String(publicKey);

		// Resolved at runtime, so the method depends on Mono.Security.ASN1 being loadable in the
		// running environment.
		Type classType = Type.GetType("Mono.Security.ASN1");
		ConstructorInfo cInfo = classType.GetConstructor(new Type[]{typeof(byte[])});
		PropertyInfo propValue = classType.GetProperty("Value");
		PropertyInfo propItem = classType.GetProperty("Item");

		object instance = cInfo.Invoke(new object[]{bytes});
		object item1 = propItem.GetValue(instance, new object[]{1});
		byte[] bitString = (byte[])propValue.GetValue(item1, null);

		// A DER BIT STRING starts with an unused-bits count byte; dropping it leaves the encoded
		// key sequence.
		byte[] byteArray = new byte[bitString.Length-1];
		Array.Copy(bitString, 1, byteArray, 0, bitString.Length-1);

		instance = cInfo.Invoke(new object[]{byteArray});
		object item0 = propItem.GetValue(instance, new object[]{0});
		object item1_ = propItem.GetValue(instance, new object[]{1});

		modulus = (byte[])propValue.GetValue(item0, null);
		exponent = (byte[])propValue.GetValue(item1_, null);
    }
}
