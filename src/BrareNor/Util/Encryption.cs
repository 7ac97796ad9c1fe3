/*
 * Hides four characters inside random filler or encrypts text with Rijndael, and reverses both.
 * Encrypt4Numbers writes the four characters into fixed positions of a 256-character alphanumeric
 * buffer, and Decrypt4Numbers reads the same positions back. Encrypt, EncryptAccount and Decrypt
 * all build a 128-bit CBC/PKCS7 cipher the same way from the key string, so Decrypt reads
 * Encrypt's Base64 output with the same key. EncryptAccount then swaps some characters for
 * underscores, so its output goes back through Decrypt only when the Base64 text held no '/'.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace BrareNor.Util
{
    class Encryption
    {
        /// <summary>
        /// Filler alphabet of 62 ASCII letters and digits; each buffer byte outside the four
        /// payload slots comes from here.
        /// </summary>
        private static readonly Byte[] letters = Encoding.ASCII.GetBytes(
            "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
        private static readonly int ENCRYPT_SIZE = 256;
        /// <summary>
        /// Payload positions inside the buffer; both 4Numbers methods must use the same positions
        /// in the same order, and each must stay below ENCRYPT_SIZE.
        /// </summary>
        private static readonly int[] ENCRYPT_INDEXES = new int[] { 5, 9, 159, 238 };
        /// <summary>
        /// Offset added per position on encrypt and subtracted on decrypt; byte casts wrap, so the
        /// two steps stay inverse for any offset.
        /// </summary>
        private static readonly Byte[] KEY_VALUE = new byte[] { 0, 0, 0, 0 };

        /// <summary>
        /// Returns empty for empty input, null for null or any length other than four, and
        /// otherwise a 256-character string.
        /// </summary>
        public static string Encrypt4Numbers(string str)
        {
            if (str != null && str.Equals(string.Empty))
            {
                return string.Empty;
            }

            if (str?.Length != 4)
            {
                return null;
            }

            // ASCII encoding turns any non-ASCII character into '?', so such input does not
            // round-trip.
            Byte[] nums = Encoding.ASCII.GetBytes(str);
            Byte[] buff = new Byte[ENCRYPT_SIZE];
            
            // The seed keeps only the low 16 bits of the tick count, so calls within the same tick
            // get identical filler.
            Random rand = new Random((int)DateTime.Now.Ticks & 0xFFFF);
            int letter_size = letters.Length;
            for (int i=0; i< ENCRYPT_SIZE; ++i)
            {
                buff[i] = letters[rand.Next(letter_size)];
            }

            // The payload must be written after the fill loop, or the loop would overwrite it.
            buff[ENCRYPT_INDEXES[0]] = (byte)(nums[0] + KEY_VALUE[0]);
            buff[ENCRYPT_INDEXES[1]] = (byte)(nums[1] + KEY_VALUE[1]);
            buff[ENCRYPT_INDEXES[2]] = (byte)(nums[2] + KEY_VALUE[2]);
            buff[ENCRYPT_INDEXES[3]] = (byte)(nums[3] + KEY_VALUE[3]);
            
            return Encoding.UTF8.GetString(buff);
        }

        public static string Decrypt4Numbers(string str)
        {
            if (str != null && str.Equals(string.Empty))
            {
                return string.Empty;
            }

            // Only input exactly ENCRYPT_SIZE characters long is read, such as the output of
            // Encrypt4Numbers.
            if (str?.Length != ENCRYPT_SIZE)
            {
                return null;
            }

            Byte[] source = Encoding.ASCII.GetBytes(str);
            Byte[] buff = new byte[4];
            // Reads the four slots in encrypt order and subtracts the same offsets, recovering the
            // original bytes.
            buff[0] = (byte)(source[ENCRYPT_INDEXES[0]] - KEY_VALUE[0]);
            buff[1] = (byte)(source[ENCRYPT_INDEXES[1]] - KEY_VALUE[1]);
            buff[2] = (byte)(source[ENCRYPT_INDEXES[2]] - KEY_VALUE[2]);
            buff[3] = (byte)(source[ENCRYPT_INDEXES[3]] - KEY_VALUE[3]);

            return Encoding.UTF8.GetString(buff);
        }

        /// <summary>
        /// Base64-decodes, decrypts with the derived key, then UTF-8 decodes; malformed Base64 or a
        /// wrong key throws from FromBase64String or TransformFinalBlock.
        /// </summary>
        public static string Decrypt(string textToDecrypt, string key)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            rijndaelCipher.KeySize = 0x80;
            rijndaelCipher.BlockSize = 0x80;
            byte[] encryptedData = Convert.FromBase64String(textToDecrypt);
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
            // The key is the UTF-8 bytes of the string, cut to 16 bytes or zero-padded up to 16;
            // "abc" gives 61 62 63 followed by 13 zero bytes.
            byte[] keyBytes = new byte[0x10];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            System.Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            // The same 16 bytes serve as IV, so encryptor and decryptor agree without the IV being
            // stored with the text.
            rijndaelCipher.IV = keyBytes;
            byte[] plainText = rijndaelCipher.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            return Encoding.UTF8.GetString(plainText);
        }

        public static string EncryptAccount(string textToEncrypt, string key)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            rijndaelCipher.KeySize = 0x80;
            rijndaelCipher.BlockSize = 0x80;
            byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[0x10];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            System.Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = keyBytes;
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = System.Text.Encoding.UTF8.GetBytes(textToEncrypt);
            string encryptedText = Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));

            // These are characters Windows forbids in file names; only '/' can occur in Base64
            // output.
            String[] sb = { "\\", "/", ":", ";", "*", "?", "\"", "<", ">", "|" };
            foreach (string str in sb)
                encryptedText = encryptedText.Replace(str, "_");
            return encryptedText;
        }
        /// <summary>
        /// Same cipher setup as EncryptAccount but returns plain Base64, which Decrypt accepts
        /// directly.
        /// </summary>
        public static string Encrypt(string textToEncrypt, string key)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;

            rijndaelCipher.KeySize = 0x80;
            rijndaelCipher.BlockSize = 0x80;
            byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[0x10];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            System.Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = keyBytes;
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = System.Text.Encoding.UTF8.GetBytes(textToEncrypt);
            string encryptedText = Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));

            return encryptedText;
        }
    }
}
