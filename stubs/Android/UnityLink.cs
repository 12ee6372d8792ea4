// Stand-in for the native link's Java side (QUALARO_UnityLink.unity2JavaEvent): the SYSTEM, STORE and SOCIAL modules of a device.
using System;
using System.IO;
using System.Security.Cryptography;
using LitJson;
using UnityEngine;

namespace Android {
	public static class UnityLink {
		/// <summary>Answers one JSON command at once; asynchronous results also go to the NativeLink object next frame.</summary>
		public static string Event (string json) {
			JsonData req = JsonMapper.ToObject (json);
			string module = (string)req["module"], command = (string)req["command"];
			var reply = new JsonData ();
			reply["result"] = "SUCCESS";
			reply["module"] = module;
			reply["command"] = command;
			reply["is_editor"] = "NO";
			bool async = true;
			switch (module + "/" + command) {
			case "SYSTEM/GET_VERSION_NAME": reply["version_name"] = Application.version; async = false; break;
			case "SYSTEM/CHECK_CUSTOM_DEVICE": reply["is_rooted"] = "NO"; async = false; break;
			case "SYSTEM/GET_FREE_BYTES":
				async = false;
				try { reply["free_bytes"] = new DriveInfo (Path.GetFullPath ((string)req["path"])).AvailableFreeSpace.ToString (); }
				catch (IOException e) { Fail (reply, e.Message); }
				break;
			case "SYSTEM/REQUEST_PERMISSION":
				reply["permission"] = (int)req["permission"];
				if ((int)req["permission"] == 0) reply["grant"] = 0;
				else Fail (reply, "UNKNOWN_PERMISSION");
				break;
			case "STORE/INIT_PAYMENT_SERVICE": break;
			case "STORE/GET_PRODUCTS":
				reply["products"] = JsonMapper.ToObject ("[]");
				foreach (var (id, price) in Store.CATALOGUE) reply["products"].Add (JsonMapper.ToObject (JsonMapper.ToJson (new { product_id = id, price = "¥" + price })));
				break;
			case "STORE/PURCHASE":
				if (!Store.Paid) { Fail (reply, "USER_CANCELED"); break; }
				reply["receipt"] = Store.Receipt = JsonMapper.ToJson (new {
					productId = (string)req["product_id"], purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds (),
					purchaseState = 0, purchaseToken = Convert.ToHexString (RandomNumberGenerator.GetBytes (16)).ToLowerInvariant () });
				break;
			case "STORE/CONSUME":
				if (!Store.Receipt.Contains ("\"" + (string)req["product_id"] + "\"")) Fail (reply, "ITEM_NOT_OWNED");
				else Store.Receipt = "";
				break;
			case "STORE/RESTORE":
				if (Store.Receipt == "") Fail (reply, "ITEM_NOT_OWNED");
				else reply["receipt"] = Store.Receipt;
				break;
			case "STORE/GET_RECEIPT": reply["receipt"] = Store.Receipt; async = false; break;
			case "STORE/RESET_RECEIPT": Store.Receipt = ""; async = false; break;
			case "SOCIAL/SHARE": Debug.Log ("share: " + (string)req["message"]); break;
			default: Fail (reply, "UNKNOWN_COMMAND"); async = false; break;
			}
			string answer = reply.ToJson ();
			if (async) EngineLoop.UnitySendMessage ("QUALARO_NativeLink", "Unity2NativeEventCallback", answer);
			return answer;
		}

		static void Fail (JsonData reply, string reason) {
			reply["result"] = "ERROR";
			reply["reason"] = reason;
		}
	}

	/// <summary>The billing account: unpaid unless a test's own call sets Paid (until the engine resets); the last purchase's receipt is kept in memory until consumed.</summary>
	public static class Store {
		/// <summary>The store's products (matching the game's jewel shop rows) and their prices in yen.</summary>
		internal static readonly (string id, int price)[] CATALOGUE = { ("jewel_010", 120), ("jewel_060", 600) };
		public static bool Paid;
		internal static string Receipt = "";
		static Store () { EngineLoop.AddResetHook (() => { Paid = false; Receipt = ""; }); }
	}
}
