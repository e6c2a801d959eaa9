/*
 * Encrypts or decrypts a message stream in place with a symmetric algorithm chosen by name. The
 * transformed bytes are written back over the original ones, and the stream is rewound to where
 * they start. Both directions build the same key and vector, so a stream encrypted by one method
 * is restored by the other.
 */
using System.IO;
using System.Security.Cryptography;


namespace PelneLia.Client.EncryptionSink
{
	internal class EncryptionHelper
	{
		private EncryptionHelper()
		{
		}
		
		public static Stream ProcessOutboundStream(Stream inStream, 
			string algorithm, byte[] encryptionkey)
		{
			SymmetricAlgorithm encryptionAlg = SymmetricAlgorithm.Create(algorithm);
			byte[] initvec = null;

			// The vector is zero-filled: 16 bytes for Rijndael's block, 8 for any other name.
			if (algorithm == "Rijndael") {
				initvec = new byte[16];
			} else {
				initvec = new byte[8];
			}


			ICryptoTransform encryptor = encryptionAlg.CreateEncryptor(encryptionkey, initvec);

			// The whole length is read from the current position, so callers pass the stream at
			// its start. An empty stream is returned untouched.
			int Length = (int)inStream.Length;
			if (Length != 0) 
			{
				byte[] inData = new byte[Length];
				long  oldInStreamPos = inStream.Position;

				inStream.Read(inData, 0, Length);
				byte[] outData = encryptor.TransformFinalBlock(inData, 0, Length);

				inStream.Position = oldInStreamPos;
				inStream.Write(outData, 0, outData.Length);
				inStream.Position = oldInStreamPos;
			}
			encryptor.Dispose();
			encryptionAlg.Dispose();
			return inStream;
		}

		public static Stream ProcessInboundStream(Stream inStream, 
			string algorithm, byte[] encryptionkey)
		{
			SymmetricAlgorithm encryptionAlg = SymmetricAlgorithm.Create(algorithm);
			byte[] initvec = null;
			if (algorithm == "Rijndael") {
				initvec = new byte[16];
			} else {
				initvec = new byte[8];
			}

			ICryptoTransform decryptor = encryptionAlg.CreateDecryptor(encryptionkey, initvec);

			// Only the bytes after the current position are decrypted. An empty remainder just
			// rewinds the stream to its start.
			int readLength = (int)(inStream.Length -  inStream.Position);

			if (readLength != 0) 
			{
				byte[] inData = new byte[readLength];
				long oldInStreamPos = inStream.Position;

				inStream.Read(inData, 0, readLength);
				byte[] outData = decryptor.TransformFinalBlock(inData, 0, readLength);
	
				inStream.Position = oldInStreamPos;
				inStream.Write(outData, 0, outData.Length);
				// The plain text is shorter than the cipher text; the rest of it is cut off.
				inStream.SetLength(oldInStreamPos + outData.Length);
				inStream.Position = oldInStreamPos;
			} 
			else 
			{
				inStream.Position = 0;
			}
			decryptor.Dispose();
			encryptionAlg.Dispose();
			
			return inStream;
		}


	}
}
