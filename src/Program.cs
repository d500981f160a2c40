/*
 * Command-line tool that turns a word into a self-contained AES-256 token (/a) and back (/r).
 * Encryption can first check that the word ends in a date, then encrypts Shift_JIS bytes with a
 * fresh key and IV. The Base64 forms of the IV and key, with padding trimmed, are put in front of
 * the ciphertext. Decryption slices those fixed-width prefixes back out, restores the padding and
 * reverses the steps.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace TransAes256Bit
{
    class TransAes256Bit
    {
        static void Main(string[] args)
        {
            string ret = null;

            // Exactly one switch and one word are required; anything else prints usage and
            // returns.
            if(args.Length != 2){
                Console.WriteLine("usage TransAes256Bit.exe { /a | /r } PasswordWords");
                return;
            }

            try {
                if ("/a".Equals(args[0]))
                {
                    ret = EncryptWords(args[1]);
                }
                else if ("/r".Equals(args[0]))
                {
                    ret = DecryptWords(args[1]);
                }
                else
                {
                    Console.WriteLine("usage TransAes256Bit.exe { /a | /r } PasswordWords");
                    return;
                }
                Console.WriteLine(ret);
            } catch (Exception e)
            {
                // Failures such as a malformed token or a failed date check are printed here
                // instead of propagating.
                Console.WriteLine("Message: " + e.Message);
                Console.WriteLine("Source: " + e.Source);
                Console.WriteLine("StackTrace: " + e.StackTrace);
                Console.WriteLine("InnerException: " + e.InnerException);
            }
            
        }

        public static string EncryptWords(string words)
        {
            // The single-argument form always runs the trailing-date check.
            return EncryptWords(words, false);
        }

        public static string EncryptWords(string words, bool noCheckFlg)
        {
            if (words == null || "".Equals(words)) { return words; }
            if (!noCheckFlg) { DateCheck(words); }

            using AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider();
            // The Key and IV read below are generated for these sizes: 32 key bytes and 16 IV
            // bytes.
            aesProvider.KeySize = 256;              // AESの鍵長を256bit指定 初期値：256bit
            aesProvider.BlockSize = 128;            // AESのブロックサイズは128bit 初期値：128bit

            //KeyとIVを作成する
            byte[] key = aesProvider.Key;
            byte[] iv = aesProvider.IV;

            //暗号化したい文字列をバイト配列に変換する
            byte[] plainText = Encoding.GetEncoding("shift_jis").GetBytes(words);

            //文字列をバイト配列を暗号化する
            using ICryptoTransform encryptor = aesProvider.CreateEncryptor();
            byte[] cipherText = encryptor.TransformFinalBlock(plainText, 0, plainText.Length);

            //暗号化されたバイト配列をBase64文字列に変換する
            string sbuf = Convert.ToBase64String(cipherText);
            // Trailing '=' is dropped and restored on decrypt. The prefixes work the same way:
            // 16-byte IV → 24 chars ending '==' (22 kept), 32-byte key → 44 chars ending '=' (43
            // kept), a 65-character header.
            while (sbuf.EndsWith("="))
            {
                // =を削除
                sbuf = sbuf.Substring(0, sbuf.Length - 1);
            }

            // IVとKEYとを先頭に連結
            return Convert.ToBase64String(iv).Substring(0, 22) + Convert.ToBase64String(key).Substring(0, 43) + sbuf;
        }

        public static string DecryptWords(string words)
        {
            if (words == null || "".Equals(words)) { return words; }

            using AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider();
            aesProvider.KeySize = 256;              // AESの鍵長を256bit指定 初期値：256bit
            aesProvider.BlockSize = 128;            // AESのブロックサイズは128bit 初期値：128bit

            byte[] iv, key;

            // IVとKEYとを先頭から分解取得
            iv = Convert.FromBase64String(words.Substring(0, 22) + "==");
            // Re-adding '==' and '=' recovers the 16-byte IV and 32-byte key; input shorter than
            // 65 characters throws.
            key = Convert.FromBase64String(words.Substring(22, 43) + "=");
            aesProvider.Key = key;
            aesProvider.IV = iv;

            // 4の倍数の文字数になるようにパディングを付加
            string data = words.Substring(65);
            // For example, 22 remaining chars get two '=' to reach 24.
            while((data.Length % 4) != 0)
            {
                data = data + "=";
            }

            // 復号化
            byte[] cipherText = Convert.FromBase64String(data);
            using ICryptoTransform decryptor = aesProvider.CreateDecryptor();
            byte[] plainText = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);
            // Must match EncryptWords' Shift_JIS encoding for the text to round-trip.
            return Encoding.GetEncoding("shift_jis").GetString(plainText);
        }

        private static void DateCheck(string words)
        {
            // Words under eight characters skip the check.
            if (words.Length < 8) { return; }

            string date = words.Substring(words.Length - 8);
            // The last eight characters are read as yyyyMMdd and reshaped to yyyy/MM/dd for
            // DateTime.Parse, which uses the current culture.
            date = string.Format("{0}/{1}/{2}", date.Substring(0, 4), date.Substring(4, 2), date.Substring(6, 2));

            try
            {
                DateTime.Parse(date);
            }
            catch (FormatException ex)
            {
                // The original exception is kept as the inner exception.
                throw new FormatException("末尾8文字は日付を設定してください。", ex);
            }
        }
    }
}
