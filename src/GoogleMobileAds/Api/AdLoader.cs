using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A determines if the response is successful or not.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// The purchase attempt failed.
        /// </summary>
        Failure,

        /// <summary>
        /// The purchase was successful.
        /// </summary>
        Success,

        /// <summary>
        /// The user cancelled the purchase.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The product requested for purchase was invalid.
        /// </summary>
        InvalidProduct
    }


    /// <summary>
    /// A type of ad that can be requested from AdLoader.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Represents Google custom native template ads, created by a developer.
        /// </summary>
        CustomTemplate
    }

    /// <summary>
    /// Represents the gender of the user.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is the zero value, so a Gender that is never set reads as Unknown.
        /// </summary>
        Unknown,
        Male,
        Female
    }


    /// <summary>
    /// Note, this interface is not meant to be implemented as it
    /// may change in future Mobile Ads SDK versions.
    /// </summary>
    public interface ICustomInAppPurchase
    {

        string ProductId { get; }

        /// <summary>
        /// Reports how a purchase given to ProcessInAppPurchase ended, using one of the four
        /// PurchaseResolutionType values.
        /// </summary>
        void RecordResolution(PurchaseResolutionType resolution);
    }

    /// <summary>
    /// Note, this interface is not meant to be implemented as it
    /// may change in future Mobile Ads SDK versions.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Receives a completed purchase. Calling FinishPurchase on the result lets the store
        /// transaction end.
        /// </summary>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Returns whether the given sku counts as a valid purchase for this processor.
        /// </summary>
        bool IsValidPurchase(string sku);

        string AndroidPublicKey { get; }
    }

    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// The product identifier of the purchase that has completed.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Finish the purchase. Signals to AdMob it is okay to end the transaction with the store.
        /// </summary>
        void FinishPurchase();
    }

	/// <summary>
	/// A custom processor receives each purchase and reports the outcome through that purchase's
	/// RecordResolution.
	/// </summary>
	public interface ICustomInAppPurchaseProcessor {
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
