/*
 * Turns a WPF window's logical position and size into a device-pixel rectangle, using the device
 * transform of the presentation source that currently hosts the window.
 */
namespace Ixtevik.Common
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// WPF ウィンドウの座標操作
    /// </summary>
    public static class WindowUtility
    {
        /// <summary>
        /// ウィンドウの表示範囲を物理(デバイス)ピクセルの矩形で取得する
        /// </summary>
        /// <param name="window">対象ウィンドウ</param>
        /// <param name="rect">物理座標の矩形</param>
        /// <returns>ウィンドウが表示されていない(PresentationSource がない)時は false</returns>
        public static bool GetWindowRectPhysical(Window window, out Rect rect)
        {
            rect = Rect.Empty;

            PresentationSource source = PresentationSource.FromVisual(window);
            if (source == null || source.CompositionTarget == null)
            {
                return false;
            }

            // 論理座標(1/96インチ単位)をデバイスの座標に変換する
            Matrix toDevice = source.CompositionTarget.TransformToDevice;
            // Both corners go through the same transform and the rectangle is built from the two
            // resulting points. For example, at a scale of 1.5, Left 100 with ActualWidth 200
            // becomes x 150 to 450.
            rect = new Rect(toDevice.Transform(new Point(window.Left, window.Top)), toDevice.Transform(new Point(window.Left + window.ActualWidth, window.Top + window.ActualHeight)));
            return true;
        }
    }
}
