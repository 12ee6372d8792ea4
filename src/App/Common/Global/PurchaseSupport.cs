using System;
using App.Common.Data;

namespace App.Common.Global
{
	/// <summary>Store purchases the server has not yet accepted.</summary>
	public static class PurchaseSupport
	{
		public enum Result
		{
			SUCCESS,
			FAILURE,
		}

		/// <summary>Hands the saved receipt to the server again; once accepted it is no longer kept.</summary>
		public static void ExecuteBySaveReceipt(Action<Result> callback)
		{
			ReceiptInfo info = AppData.shopData.GetSavedReceiptInfo();
			if (info == null)
			{
				callback(Result.SUCCESS);
				return;
			}
			API.PurchaseMatsu(delegate(API.Result result, Qualaro.Unity.Net.QUALARO_NetConnection target) {
				if (result == API.Result.SUCCESS)
					AppData.shopData.SetSavedReceiptInfo(null);
				callback(result == API.Result.SUCCESS ? Result.SUCCESS : Result.FAILURE);
			}, info.num, info.receipt);
		}
	}
}
