/*
 * Encrypts a string with Triple DES and returns it as comma-separated hex byte text, and reverses
 * that text back into the original string. EncryptString takes the text's UTF-16 bytes, encrypts
 * them with the given key and IV, and formats the result. DecryptString expects exactly that
 * comma-separated form and the same key and IV. Neither method keeps state between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Ixtevik.Common
{
    /// <summary>
    /// 暗号化関連の機能
    /// </summary>
    public class CryptUtility
    {
        /// <summary>
        /// 文字列を暗号化し文字列として返す。
        /// 実装上の注意点
        /// ・暗号化した文字列をファイルに保存する場合は、エンコードを適切(unicodeやutf8)に設定することで文字化けを回避できる
        /// ・暗号化した文字列をファイルから読み込む場合は、同様に適切なエンコードで読み込む必要がある
        /// </summary>
        /// <param name="source">変換元文字列</param>
        /// <param name="desKey">暗号化鍵</param>
        /// <param name="desIV">初期化ベクタ(8バイト固定)</param>
        /// <returns>暗号化した文字列</returns>
        public static string EncryptString(string source, Byte[] desKey, Byte[] desIV)
        {
            // 変換対象をbyte配列に保存
            byte[] inbuf = Encoding.Unicode.GetBytes(source);
            // Triple DES works in 8-byte blocks, so the IV must be 8 bytes. The key must be 16 or
            // 24 bytes, or CreateEncryptor throws. By default the provider uses CBC mode with
            // PKCS7 padding.
            TripleDESCryptoServiceProvider service = new TripleDESCryptoServiceProvider();

            // 暗号化後のデータ保存用文字列
            string retval = string.Empty;

            // 暗号化したデータを保存するストリーム
            using (MemoryStream outStream = new MemoryStream())
            {
                // 対象文字列を暗号化したデータを出力するストリーム
                ICryptoTransform encryptor = service.CreateEncryptor(desKey, desIV);
                // Disposing the CryptoStream writes the final padded block, so ToArray must run
                // after this using block. ToArray still works even though disposing also closes
                // outStream.
                using (CryptoStream cs = new CryptoStream(outStream, encryptor, CryptoStreamMode.Write))
                {
                    // 暗号化したデータ出力
                    cs.Write(inbuf, 0, inbuf.Length);
                }

                // 暗号化したデータを文字列に変換
                byte[] encdata = outStream.ToArray();
                // For example, "ab" is 4 UTF-16 bytes, padded to one 8-byte block, so the result
                // is 8 hex pairs such as "1A,2B,…" (23 characters).
                retval = BitConverter.ToString(encdata).Replace("-", ",");
            }

            return retval;
        }

        /// <summary>
        /// 文字列を復号し文字列として返す。
        /// 実装上の注意点
        /// ・暗号化した文字列をファイルに保存する場合は、エンコードを適切(unicodeやutf8)に設定することで文字化けを回避できる
        /// ・暗号化した文字列をファイルから読み込む場合は、同様に適切なエンコードで読み込む必要がある
        /// </summary>
        /// <param name="source">変換元文字列</param>
        /// <param name="desKey">復号鍵</param>
        /// <param name="desIV">初期化ベクタ(8バイト固定)</param>
        /// <returns>復号した文字列</returns>
        public static string DecryptString(string source, Byte[] desKey, Byte[] desIV)
        {
            // 復号対象として渡された文字列リストをarrayに変換
            byte[] encdata = PixUtility.StringToByteArray(source, ',');
            TripleDESCryptoServiceProvider service = new TripleDESCryptoServiceProvider();
            string retval = string.Empty;
            using (MemoryStream outStream = new MemoryStream())
            {
                // 復号したデータを出力するストリーム
                ICryptoTransform decryptor = service.CreateDecryptor(desKey, desIV);
                using (CryptoStream cs = new CryptoStream(outStream, decryptor, CryptoStreamMode.Write))
                {
                    // 復号したデータ出力
                    cs.Write(encdata, 0, encdata.Length);
                }

                // 復号したデータを文字列に変換
                byte[] decdata = outStream.ToArray();
                // The decrypted bytes must be decoded as UTF-16, matching Encoding.Unicode in
                // EncryptString.
                retval = UnicodeEncoding.Unicode.GetString(decdata);
            }
            return retval;
        }
    }
}
