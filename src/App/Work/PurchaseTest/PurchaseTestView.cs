/*
 * Debug scene view that drives the native store module directly. Each button handler looks up the
 * module registered as STORE through QUALARO_NativeLink, creates a callback that ignores its
 * result, and makes a single call: get products, init the payment service, purchase, consume or
 * restore. The handlers keep no state between taps, so this view lets the calls be made in any
 * order, and any order the store itself needs is left to the tester.
 */
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Native.Object;
using Qualaro.Unity.Utils;
using App.Common.Global;

namespace App.Work.PurchaseTest
{
	public class PurchaseTestView : QUALARO_SceneView
	{
		//=============================================================--
		// public variables

		//=============================================================--
		// private variables

		//=============================================================--
		// public functions
		public PurchaseTestView()
		{

		}

		public override void OnUpdate( float delta )
		{
			base.OnUpdate( delta );
		}

		public override void Init( QUALARO_Scene scene )
		{
			base.Init( scene );

			_scene.OnSetupedSceneView( this );
		}

		public override void OnTap( GameObject target )
		{
			QUALARO_SingletonMonoBehaviour<AppTouch>.instance.DisabledTouch(0.5f);
			
			base.OnTap( target );

			switch ( target.name )
			{
				case "BtnGetProducts":
					this.BtnGetProductsEvent();
					break;

				case "BtnInitPaymentService":
					this.BtnInitPaymentServiceEvent();
					break;

				case "BtnPurchase":
					this.BtnPurchaseEvent();
					break;

				case "BtnConsume":
					this.BtnConsumeEvent();
					break;

				case "BtnRestore":
					this.BtnRestoreEvent();
					break;
			}
		}

		//=============================================================--
		// protected functions

		//=============================================================--
		// private functions

		private void BtnGetProductsEvent()
		{
			// The module is looked up again on every tap rather than cached; the key STORE has to
			// match the name it was registered under.
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>("STORE");
			QUALARO_NativeEventDelegate _CallBack = delegate(QUALARO_LinkObject param)
			{
			};

			store.GetProducts(_CallBack);
		}

		private void BtnInitPaymentServiceEvent()
		{
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>("STORE");
			QUALARO_NativeEventDelegate _CallBack = delegate(QUALARO_LinkObject param)
			{
			};

			store.InitPaymentService(_CallBack);
		}

		private void BtnPurchaseEvent()
		{
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>("STORE");
			QUALARO_NativeEventDelegate _CallBack = delegate(QUALARO_LinkObject param)
			{
			};

			// android.test.purchased is the reserved Android static test product id, bought here
			// as an in-app (INAPP) item.
			store.Purchase("android.test.purchased", QUALARO_StoreModule.ItemType.INAPP, _CallBack);
		}

		private void BtnConsumeEvent()
		{
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>("STORE");
			QUALARO_NativeEventDelegate _CallBack = delegate(QUALARO_LinkObject param)
			{
			};

			// Consume uses the same id that BtnPurchase buys, so a purchase followed by a consume
			// lets the test item be bought again.
			store.Consume("android.test.purchased", _CallBack);
		}

		private void BtnRestoreEvent()
		{
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>("STORE");
			QUALARO_NativeEventDelegate _CallBack = delegate(QUALARO_LinkObject param)
			{
			};

			store.Restore(_CallBack);
		}
	}
}
