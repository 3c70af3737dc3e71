using System;
namespace InTheHand.WindowsMobile.PocketOutlook {
    /// <summary>
    /// Contains DateTime constants to be used with PocketOutlook items.
    /// </summary>
    public class OutlookDateTime {
        /// <summary>
        /// A minimum DateTime value
        /// </summary>
        public static readonly DateTime MinValue = new DateTime(1984, 1, 1, 0, 0, 0);

        /// <summary>
        /// A maximum DateTime value
        /// </summary>
        public static readonly DateTime MaxValue = new DateTime(3000, 12, 31, 23, 59, 59);

        /// <summary>
        /// A DateTime value representing no date.
        /// </summary>
        public static readonly DateTime None = DateTime.MaxValue;

        private OutlookDateTime() { }
    }
}
