// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): only the types the scripts use and
// src/GoogleMobileAds does not hold. An interstitial counts as loaded once requested; showing it prints a line.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() => loaded;
        public void Show() => UnityEngine.Debug.Log("[Ads] Interstitial " + adUnitId + " shown");
    }

    /// <summary>A custom native ad, as CustomNativeEventArgs hands it on; nothing here loads one.</summary>
    public class CustomNativeTemplateAd { }
}
