using System;

namespace PriroTra.Win32 {

    /// <summary>
    /// Flags controlling how a window is animated when shown or hidden.
    /// </summary>
    [Flags]
    internal enum AnimateWindowFlag {
        /// <summary>
        /// Values are combined bitwise; one horizontal direction is paired with AwSlide in
        /// PopupForm.
        /// </summary>
        AwHorPositive = 1,
        AwHorNegative = 2,
        AwVerPositive = 4,
        AwVerNegative = 8,
        AwCenter = 16,
        AwHide = 65536,
        AwActivate = 131072,
        AwSlide = 262144,
        AwBlend = 524288
    }
}
