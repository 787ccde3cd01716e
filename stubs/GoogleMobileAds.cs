// Stand-in for the mobile ads plug-in (GoogleMobileAds.Api): no ad is fetched or shown. It keeps the
// banner's state and writes a line on each change, so a run shows what the game asked of it.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string appId;

        public static void Initialize(string appId)
        {
            MobileAds.appId = appId;
            Console.WriteLine("ads: initialised with app id " + appId);
        }
    }

    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("smart banner");
        readonly string name;

        AdSize(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        public readonly string adUnitId;
        public readonly AdSize size;
        public readonly AdPosition position;
        public bool loaded, shown, destroyed;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = size;
            this.position = position;
            Write("a " + size + " at the " + position.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// The request is ignored and loaded turns true at once, where the plug-in loads in the
        /// background and reports the result through its events.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Write("request loaded");
        }

        public void Show()
        {
            shown = true;
            Write("shown");
        }

        public void Hide()
        {
            shown = false;
            Write("hidden");
        }

        public void Destroy()
        {
            destroyed = true;
            Write("destroyed");
        }

        void Write(string change)
        {
            Console.WriteLine("banner " + adUnitId + ": " + change);
        }
    }
}
