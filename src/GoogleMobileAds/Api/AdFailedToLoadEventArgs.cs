using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Arguments for OnAdFailedToLoad events.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string Message { get; set; }
    }
}
