// Stands in for the Google Mobile Ads plugin (GoogleMobileAds.Api): a banner request and its
// destruction are printed.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) { System.Console.WriteLine("Ad banner requested"); }
        public void Destroy() { System.Console.WriteLine("Ad banner destroyed"); }
    }
}
