/*
 * Shows a top banner ad when the component starts: Start initializes the Mobile Ads SDK, then
 * creates, loads and shows a banner, and OnDestroy hides and destroys that same banner.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobManager : MonoBehaviour
{
    string android_banner_id = "YOUR_ANDROID_BANNER_AD_UNIT_ID";
    string ios_banner_id;

    BannerView bannerView;

    void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";

        //Google Mobile Ads Sdk
        MobileAds.Initialize(appId);
        
        RequestBannerAd();
        ShowBannerAd();
    }

    void OnDestroy()
    {
        bannerView.Hide();
        bannerView.Destroy();
    }

    public void RequestBannerAd()
    {
        // Each call builds a new BannerView and overwrites the field, so Show, Hide and OnDestroy
        // act only on the latest one.
        bannerView = new BannerView(android_banner_id, AdSize.SmartBanner, AdPosition.Top);

        AdRequest request = new AdRequest.Builder().Build();

        // Load the banner with the request.
        bannerView.LoadAd(request);
    }

    public void ShowBannerAd()
    {
        bannerView.Show();
    }
    public void HideBannerAd()
    {
        bannerView.Hide();
    }
}
