/*
 * Runs each Ixtevik.Common feature once, in sequence, and prints the results to the console. A
 * string makes a round trip through encryption with one key and IV. Anonymous channel records are
 * searched by signal level, and the DPI is queried for a window rectangle. Two power objects are
 * then created and disposed in using blocks. No step depends on another step's result.
 */
namespace Ixtevik.Common.Example
{
    using System;
    using System.Text;
    using System.Windows;

    using Ixtevik.Common.Extensions;
    using Ixtevik.Common.PowerManager;

    /// <summary>
    /// Ixtevik.Common を呼び出し側として使う例
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // 設定値の暗号化と復号
            byte[] key = Encoding.ASCII.GetBytes("Ixtevik-example-key-24b!");
            // Both the encrypt and decrypt calls receive these same key and IV arrays, the pair
            // the round trip relies on.
            byte[] iv = Encoding.ASCII.GetBytes("8bytesIV");
            string encrypted = CryptUtility.EncryptString("録画予約 21:00 BS1", key, iv);
            Console.WriteLine("encrypted: " + encrypted);
            Console.WriteLine("decrypted: " + CryptUtility.DecryptString(encrypted, key, iv));

            // 受信レベルの最も低い/高いチャンネル
            var channels = new[] { new { Name = "BS1", Level = 62 }, new { Name = "BS4", Level = 48 }, new { Name = "CS2", Level = 71 } };
            // Both selectors compare Level, so the values being chosen between are 62, 48 and 71.
            Console.WriteLine("weakest: " + channels.FindMin(c => c.Level).Name + ", strongest: " + channels.FindMax(c => c.Level).Name);

            // ウィンドウ位置のモニターの DPI
            DeviceUtility.DpiSetting dpi;
            // WPF Rect takes x, y, width and height, so this covers 100 to 900 across and 100 to
            // 700 down.
            bool found = DeviceUtility.GetDpiSetting(new Rect(100, 100, 800, 600), out dpi);
            Console.WriteLine("dpi at (100,100): " + found + " " + dpi.x + " x " + dpi.y);

            // 録画中はスリープさせない
            using (var request = new PowerRequest("Ixtevik example: recording"))
            {
                request.SystemRequired = true;
                Console.WriteLine("system required: " + request.SystemRequired);
                // The request is switched off again before the using block disposes it.
                request.SystemRequired = false;
            }

            // サスペンド/レジューム通知の登録
            using (var notification = new PowerSuspendResumeNotification())
            {
                // The handler is attached before Start, and the object is disposed at the end of
                // the block, so the example only shows whether registration succeeded.
                notification.ApmSuspend += (sender, e) => Console.WriteLine("suspending");
                Console.WriteLine("suspend/resume notification registered: " + notification.Start());
            }
        }
    }
}
