/*
 * Drives in-app purchasing on the native side: product lookup, payment service setup, purchase,
 * consume, restore and receipt handling. Asynchronous calls store the caller's delegate under the
 * command name, send the command through QUALARO_NativeLink.Unity2NativeEvent, and return true at
 * once. The real answer arrives later in RecieveMessage, which routes it by command to the stored
 * delegate. When the immediate native answer is marked as an editor reply, that same answer is
 * replayed into RecieveMessage after 0.5 seconds. GetReceipt and ClearReceipt use only the
 * immediate answer.
 */
using Qualaro.Unity.Native.Object;
using Qualaro.Unity.Utils;

namespace Qualaro.Unity.Native.Module
{
	public class QUALARO_StoreModule : QUALARO_LinkModule
	{
		public const string MOD_NAME = "STORE";

		/// <summary>
		/// 商品取得
		/// </summary>
		public const string CMD_GET_PRODUCTS = "GET_PRODUCTS";

		/// <summary>
		/// 初期化
		/// </summary>
		public const string CMD_INIT_PAYMENT_SERVICE = "INIT_PAYMENT_SERVICE";

		/// <summary>
		/// 注文開始
		/// </summary>
		public const string CMD_PURCHASE = "PURCHASE";

		/// <summary>
		/// 注文消化
		/// </summary>
		public const string CMD_CONSUME = "CONSUME";

		public const string CMD_RESTORE = "RESTORE";

		/// <summary>
		/// 注文用サインを取得
		/// </summary>
		public const string CMD_GET_RECEIPT = "GET_RECEIPT";

		/// <summary>
		/// 購入情報をクリア
		/// </summary>
		public const string CMD_RESET_RECEIPT = "RESET_RECEIPT";

		public enum ItemType {
			/// <summary>
			/// 消耗品
			/// </summary>
			INAPP = 0,

			/// <summary>
			/// 定期課金
			/// </summary>
			SUBSCRIPTION = 1
		}

		public QUALARO_StoreModule() : base(MOD_NAME)
		{
		}

		public override string SendMessage(QUALARO_LinkObject param)
		{
			return string.Empty;
		}

		/// <summary>
		/// Replies whose command has no case here, such as RESET_RECEIPT, are dropped. A
		/// GET_RECEIPT reply is passed to _RestoreCallback, so it reaches the delegate registered
		/// by Restore.
		/// </summary>
		public override string RecieveMessage(QUALARO_LinkObject param)
		{
			switch (param.commandName) {
				case CMD_GET_PRODUCTS:
					_GetProductsCallback(param);
					break;
				case CMD_INIT_PAYMENT_SERVICE:
					_InitPaymentServiceCallback(param);
					break;
				case CMD_PURCHASE:
					_StartPurchaseCallback(param);
					break;
				case CMD_CONSUME:
					_ConsumeCallback(param);
					break;
				case CMD_RESTORE:
					_RestoreCallback(param);
					break;
				case CMD_GET_RECEIPT:
					_RestoreCallback(param);
					break;
			}
			return string.Empty;
		}

		/// <summary>
		/// A null callback still replaces any earlier GET_PRODUCTS delegate, because _AddCallback
		/// stores the null and _Notify then skips it.
		/// </summary>
		public bool GetProducts(QUALARO_NativeEventDelegate callback = null)
		{
			_AddCallback(CMD_GET_PRODUCTS, callback);
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_GET_PRODUCTS);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			var obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				QUALARO_Action.CallWaitForSeconds(0.5f, () => {
					RecieveMessage(obj);
				} );
			}
			return true;
		}

		/// <summary>
		/// 製品情報を初期化.
		/// </summary>
		public bool ClearReceipt(QUALARO_NativeEventDelegate callback = null)
		{
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_RESET_RECEIPT);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			var obj = QUALARO_LinkObject.Create(result);
			return true;
		}


		/// <summary>
		/// Gets the receipt.
		/// </summary>
		/// <returns>The receipt.</returns>
		public string GetReceipt(QUALARO_NativeEventDelegate callback = null)
		{
			// Runs synchronously. The receipt comes straight from the answer's receipt field when
			// result is SUCCESS, and otherwise an empty string is returned.
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_GET_RECEIPT);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			QUALARO_LinkObject obj = QUALARO_LinkObject.Create(result);
			if (obj.isSuccess) {
				return (string)obj["receipt"];
			}
			return string.Empty;
		}

		protected void _GetProductsCallback(QUALARO_LinkObject param)
		{
			_Notify(CMD_GET_PRODUCTS, param);
		}

		/// <summary>
		/// 課金システム初期化
		/// </summary>
		/// <param name="callback">Callback.</param>
		public bool InitPaymentService(QUALARO_NativeEventDelegate callback = null)
		{
			// A second call made before the first reply replaces the first delegate, so only the
			// latest caller is notified.
			_AddCallback(CMD_INIT_PAYMENT_SERVICE, callback);
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_INIT_PAYMENT_SERVICE);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			var obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				QUALARO_Action.CallWaitForSeconds(0.5f, () => {
					RecieveMessage(obj);
				} );
			}
			return true;
		}

		protected void _InitPaymentServiceCallback(QUALARO_LinkObject param)
		{
			_Notify(CMD_INIT_PAYMENT_SERVICE, param);
		}

		/// <summary>
		/// The request carries product_id and item_type. item_type is the enum's integer value: 0
		/// for INAPP and 1 for SUBSCRIPTION.
		/// </summary>
		public bool Purchase(string productId, ItemType type, QUALARO_NativeEventDelegate callback = null)
		{
			_AddCallback(CMD_PURCHASE, callback);
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_PURCHASE);
			json.AddData("product_id", productId);
			json.AddData("item_type", (int)type);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			var obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				// In the editor, a fixed receipt JSON string is attached under receipt before the
				// reply is replayed, so listeners that read that field get a value.
				obj.AddData("receipt", "{\"packageName\":\"com.example.sampleapp\",\"productId\":\"com.example.sampleapp.item_001\",\"purchaseTime\":1477923193494,\"purchaseState\":0,\"purchaseToken\":\"PURCHASE_TOKEN_PLACEHOLDER\"}");
				Qualaro.Unity.Utils.QUALARO_Action.CallWaitForSeconds(0.5f, () => {
					RecieveMessage(obj);
				} );
			}
			return true;
		}

		protected void _StartPurchaseCallback(QUALARO_LinkObject param)
		{
			_Notify(CMD_PURCHASE, param);
		}

		/// <summary>
		/// Only product_id is sent. The consume result is reported later through the CONSUME
		/// delegate.
		/// </summary>
		public bool Consume(string productId, QUALARO_NativeEventDelegate callback = null)
		{
			_AddCallback(CMD_CONSUME, callback);
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_CONSUME);
			json.AddData("product_id", productId);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			var obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				QUALARO_Action.CallWaitForSeconds(0.5f, () => {
					RecieveMessage(obj);
				} );
			}
			return true;
		}

		protected void _ConsumeCallback(QUALARO_LinkObject param)
		{
			_Notify(CMD_CONSUME, param);
		}

		/// <summary>
		/// The restore result arrives asynchronously. On a device nothing is replayed here, so the
		/// delegate fires only when native code calls back.
		/// </summary>
		public bool Restore(QUALARO_NativeEventDelegate callback = null)
		{
			_AddCallback(CMD_RESTORE, callback);
			QUALARO_LinkObject json = QUALARO_LinkObject.Create(MOD_NAME, CMD_RESTORE);
			string result = QUALARO_NativeLink.Unity2NativeEvent(json);
			var obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				QUALARO_Action.CallWaitForSeconds(0.5f, () => {
					RecieveMessage(obj);
				} );
			}
			return true;
		}

		protected void _RestoreCallback(QUALARO_LinkObject param)
		{
			_Notify(CMD_RESTORE, param);
		}
	}
}
