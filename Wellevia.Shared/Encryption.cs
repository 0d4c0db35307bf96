using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Wellevia.Shared
{
    /// <summary>
    /// Rijndael encryption with the Key and Vector fields. Encrypted text travels as three decimal
    /// digits per byte; see ByteArrToString.
    /// </summary>
    public class Encryption
    {
        private ICryptoTransform EncryptorTransform, DecryptorTransform;
        private System.Text.UTF8Encoding UTFEncoder;

        // static key for non database use (placeholder values)
        private Byte[] Key = new Byte[32];
        private Byte[] Vector = new Byte[16];

        /// <summary>
        /// Field initializers run before this body, so Key and Vector exist when the transforms are
        /// built. Both transforms are made once and reused by every Encrypt and Decrypt call on
        /// this instance.
        /// </summary>
        public Encryption()
        {
            //This is our encryption method
            RijndaelManaged rm = new RijndaelManaged();

            //Create an encryptor and a decryptor using our encryption method, key, and vector.
            EncryptorTransform = rm.CreateEncryptor(this.Key, this.Vector);
            DecryptorTransform = rm.CreateDecryptor(this.Key, this.Vector);

            //Used to translate bytes to text and vice versa
            UTFEncoder = new System.Text.UTF8Encoding();
        }

        /// Generates an encryption key.
        static public byte[] GenerateEncryptionKey()
        {
            //Generate a Key.
            RijndaelManaged rm = new RijndaelManaged();
            // With the RijndaelManaged defaults this is a 32-byte key.
            rm.GenerateKey();
            return rm.Key;
        }

        /// Generates a unique encryption vector
        static public byte[] GenerateEncryptionVector()
        {
            //Generate a Vector
            RijndaelManaged rm = new RijndaelManaged();
            // 16 bytes, the default 128-bit block size.
            rm.GenerateIV();
            return rm.IV;
        }

        //Encrypt some text and return a string suitable for passing in a URL.
        public string EncryptToString(string TextValue)
        {
            // The result holds only digits, so it needs no URL escaping. It is three times as long
            // as the ciphertext.
            return ByteArrToString(Encrypt(TextValue));
        }


        //Encrypt some text and return an encrypted byte array.
        public byte[] Encrypt(string TextValue)
        {
            //Translates our text value into a byte array.
            Byte[] bytes = UTFEncoder.GetBytes(TextValue);

            //Used to stream the data in and out of the CryptoStream.
            MemoryStream memoryStream = new MemoryStream();

            //We will have to write the unencrypted bytes to the stream,
            //then read the encrypted result back from the stream.
            #region Write the decrypted value to the encryption stream
            CryptoStream cs = new CryptoStream(memoryStream, EncryptorTransform, CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            // Pads the last block, so the output is a multiple of 16 bytes: 5 bytes of text give
            // 16, and 16 bytes give 32.
            cs.FlushFinalBlock();
            #endregion

            #region Read encrypted value back out of the stream
            // Writing left the position at the end, so without this rewind Read would return
            // nothing.
            memoryStream.Position = 0;
            byte[] encrypted = new byte[memoryStream.Length];
            memoryStream.Read(encrypted, 0, encrypted.Length);
            #endregion

            //Clean up.
            cs.Close();
            memoryStream.Close();

            return encrypted;
        }

        //Decrypt a string into a string.  This can be used to take an encrypted string submitted via the URL provide the original string.
        public String DecryptString(string EncryptedString)
        {
            // Accepts only the three-digit form that EncryptToString produces.
            return Decrypt(StrToByteArray(EncryptedString));
        }

        //Decrypt a byte array into a string
        public string Decrypt(byte[] EncryptedValue)
        {
            #region Write the encrypted value to the decryption stream
            MemoryStream encryptedStream = new MemoryStream();
            CryptoStream decryptStream = new CryptoStream(encryptedStream, DecryptorTransform, CryptoStreamMode.Write);
            decryptStream.Write(EncryptedValue, 0, EncryptedValue.Length);
            // Strips the padding. Ciphertext with a wrong length or bad padding throws
            // CryptographicException here.
            decryptStream.FlushFinalBlock();
            #endregion

            #region Read the decrypted value out of the encryption stream
            encryptedStream.Position = 0;
            Byte[] decryptedBytes = new Byte[encryptedStream.Length];
            encryptedStream.Read(decryptedBytes, 0, decryptedBytes.Length);
            decryptStream.Close();
            encryptedStream.Close();
            #endregion

            return UTFEncoder.GetString(decryptedBytes);
        }

        /// <summary>
        /// Reverses ByteArrToString: "005255" becomes {5, 255}. Empty input throws. A length that
        /// is not a multiple of three makes Substring throw on the last group. A group above 255
        /// makes byte.Parse throw OverflowException.
        /// </summary>
        public byte[] StrToByteArray(string str)
        {
            if (str.Length == 0)
                throw new Exception("Invalid string value in StrToByteArray");

            byte val;
            byte[] byteArr = new byte[str.Length / 3];
            int i = 0;
            int j = 0;
            do
            {
                val = byte.Parse(str.Substring(i, 3));
                byteArr[j++] = val;
                i += 3;
            }
            while (i < str.Length);
            return byteArr;
        }

        /// <summary>
        /// Each byte becomes exactly three zero-padded digits: {7, 42, 255} gives "007042255". The
        /// fixed width is what lets StrToByteArray split the string back.
        /// </summary>
        public string ByteArrToString(byte[] byteArr)
        {
            byte val;
            string tempStr = "";
            for (int i = 0; i <= byteArr.GetUpperBound(0); i++)
            {
                val = byteArr[i];
                if (val < 10)
                    tempStr += "00" + val.ToString();
                else if (val < 100)
                    tempStr += "0" + val.ToString();
                else
                    tempStr += val.ToString();
            }

            return tempStr;
        }
    }
}
