/*
 * Internal interfaces for platform ad clients. An ad loader raises a loaded or failed event after
 * LoadAd. The banner and native express clients share the same five lifecycle events and the same
 * create, load, show, hide and destroy calls. A custom native template client exposes a loaded
 * ad's template id, text, image bytes and asset names, and records clicks and impressions.
 */
using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Interface to encapsulate all ad loading functionality.
    /// </summary>
    internal interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Success counterpart of OnAdFailedToLoad for custom native template ads.
        /// </summary>
        event EventHandler<CustomNativeEventArgs>
            OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    /// <summary>
    /// Interface to encapsulate all banner ad functionality.
    /// </summary>
    internal interface IBannerClient
    {
        /// <summary>
        /// Lifecycle events cover load success or failure, opening, closing and leaving the
        /// application.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateBannerView(string adUnitId, AdSize adSize,
                              AdPosition position);

        void LoadAd(AdRequest request);

        void ShowBannerView();

        void HideBannerView();

        void DestroyBannerView();
    }

    /// <summary>
    /// Interface for the native API.
    /// </summary>
    internal interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        /// <summary>
        /// Returns the image asset for the key as raw bytes, which the caller must decode itself.
        /// </summary>
        byte[] GetImageByteArray(string key);

        System.Collections.Generic.List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }

    /// <summary>
    /// Interface to encapsulate native express ad functionality.
    /// </summary>
    internal interface INativeExpressAdClient
    {
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Takes the same parameters as the banner client's create call: ad unit id, size and
        /// position.
        /// </summary>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize,
                              AdPosition position);

        void LoadAd(AdRequest request);

        void ShowNativeExpressAdView();

        void HideNativeExpressAdView();

        void DestroyNativeExpressAdView();
    }
}
