// Stand-in for PelneLia.Server.Service, the application on the .NET smart card (no card here).
// The modular routines run through ClientApp's own static routines of the same names, which hold
// the card's algorithms; Multiply and Power compute as the card's RSA engine does.
using System;
using System.Security.Cryptography;
using PelneLia.Client;

namespace PelneLia.Server
{
    public class Service : MarshalByRefObject
    {
        public byte[] ArrAddSimple(byte[] a, byte[] b, byte[] modulus)
        {
            return ClientApp.ArrAddSimple(a, b, modulus);
        }

        public byte[] ArrSubSimple(byte[] a, byte[] b, byte[] modulus)
        {
            return ClientApp.ArrSubSimple(a, b, modulus);
        }

        public byte[] ArrMultiObecneOpt2(byte[] a, byte[] b)
        {
            return ClientApp.ArrMultiObecneOpt2(a, b);
        }

        public byte[] CombaOpt(byte[] a, byte[] b, int size)
        {
            return ClientApp.CombaOpt(a, b, size);
        }

        /// <summary>a * b mod n, most significant byte first.</summary>
        public byte[] Multiply(byte[] a, byte[] b, byte[] n)
        {
            return ((new BigInteger(a) * new BigInteger(b)) % new BigInteger(n)).getBytes();
        }

        /// <summary>a ^ e mod n, most significant byte first.</summary>
        public byte[] Power(byte[] a, byte[] e, byte[] n)
        {
            return new BigInteger(a).modPow(new BigInteger(e), new BigInteger(n)).getBytes();
        }

        /// <summary>As many random bytes as the given array holds.</summary>
        public byte[] RandomGen(byte[] buffer)
        {
            byte[] random = new byte[buffer.Length];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                generator.GetBytes(random);
            return random;
        }
    }
}
