using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Contains data provided when a custom native ad is received.
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the received `CustomNativeTemplateAd`.
        /// </summary>
        /// <value>The native ad.</value>
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
