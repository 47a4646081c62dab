/*
 * Creates an IArthurAtsCtrl by wrapping a peer device's nativeDevice in an ArthurAtsCtrlWrapper,
 * and releases one by disposing it when it implements IDisposable.
 */
using System;

namespace Ixtevik.BMx.Cppcli.AirTuner {
    public sealed class CoreATCFactoryWrapper {
        #region ArthurAtsCtrl
        public static unsafe IArthurAtsCtrl CreateArthur(DMxPeerDeviceWrapper deviceWrapper) {
            return new ArthurAtsCtrlWrapper(deviceWrapper.nativeDevice);
        }

        public static void DeleteArthur(IArthurAtsCtrl ctrl) {
            if (ctrl is IDisposable) {
                ((IDisposable)ctrl).Dispose();
            }
        }
        #endregion
    }
}
