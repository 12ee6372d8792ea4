/*
 * Debug scene view that sends one API request per button. OnTap maps the tapped GameObject's name
 * to a private method, and each method calls the matching static API function with fixed literal
 * arguments and its own ResponseCallback. Init runs the base setup, reports the view to the scene
 * and then calls API.InitData. The response handlers are static delegate fields, created once for
 * the type and shared by every instance, and none of them touches the view, so a repeated tap
 * resends the same literal request.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Common.Data;
using App.Common.Global;
using App.Common.Display;
using App.Common.Master;
using Qualaro.Unity.Base;
using Qualaro.Unity.Net;
using App.Common.Utils;
using App.Common.Loader;
using App.Common.Global.Web;
using LitJson;

namespace App.Work.APITest
{
	public class APITestView : QUALARO_SceneView
	{
		//=============================================================--
		// public variables

		private const string SQLITE_FILE_NAME = "sqlite_osomatsu2.sqlite";

		// private variables
		static private Dictionary<string, int> _apiHash = null;


		//=============================================================--
		// public functions
		public APITestView()
		{
		}

		public override void Init( QUALARO_Scene scene )
		{
			// The base setup runs first, then the scene is told the view is set up, and
			// API.InitData is called last of the three.
			base.Init( scene );

			_scene.OnSetupedSceneView( this );
			
			API.InitData();
		}

		public override void OnTap( GameObject target )
		{
			// The touch lock is requested before the base handler and the switch, so it applies to
			// every tap, including names that match no case.
			QUALARO_SingletonMonoBehaviour<AppTouch>.instance.DisabledTouch(0.5f);

			base.OnTap( target );
			
			// Dispatch is by exact, case-sensitive GameObject name; a name not listed here falls
			// out of the switch with no action.
			switch ( target.name )
			{
				case "CreateAccount":
					this._CreateAccount();
					break;
				case "ExecLogin":
					this._ExecLogin();
					break;
				case "ChangeUserData":
					this._ChangeUserData();
					break;
				case "GetLoginBonusData":
					this._GetLoginBonusData();
					break;
				case "ExecLoginBonus":
					this._ExecLoginBonus();
					break;
				case "GetMainData":
					this._GetMainData();
					break;
				case "PurchaseItem":
					this._PurchaseItem();
					break;
				case "PurchaseMatsu":
					this._PurchaseMatsu();
					break;
				case "UseItems":
					this._UseItems();
					break;
				case "UpdateItems":
					this._UpdateItems();
					break;
				case "EndPuzzle":
					this._EndPuzzle();
					break;
				case "EndScenario":
					this._EndScenario();
					break;
				case "PlayReword":
					this._PlayReword();
					break;
				case "GetCharacterData":
					this._GetCharacterData();
					break;
				case "UseItemsExp":
					this._UseItemsExp();
					break;
				case "UseItemsEvolution":
					this._UseItemsEvolution();
					break;
				case "GetGachaData":
					this._GetGachaData();
					break;
				case "ExecGacha":
					this._ExecGacha();
					break;
				case "GetFriendData":
					this._GetFriendData();
					break;
				case "GetFriendList":
					this._GetFriendList();
					break;
				case "SearchFriend":
					this._SearchFriend();
					break;
				case "ExecFriendCommand":
					this._ExecFriendCommand();
					break;
				case "GetMessageData":
					this._GetMessageData();
					break;
				case "GetPresentList":
					this._GetPresentList();
					break;
				case "GetPresent":
					this._GetPresent();
					break;
				case "HealLife":
					this._HealLife();
					break;
				case "SelectInitCharacter":
					this._SelectInitCharacter();
					break;
			}
		}

		//=============================================================--
		// protected functions

		//=============================================================--
		// private functions

		static API.ResponseCallback _CreateAccountCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			if (result == API.Result.SUCCESS)
			{

			}
		};

		private void _CreateAccount()
		{
			// All three arguments are string literals, so every tap sends the same account
			// request.
			API.CreateAccount(_CreateAccountCallback, "1031", "AAAAAAAAAAA", "MMMMMMMM");
		}

		/// <summary>
		/// As a static field this delegate is built once when the type initializes, and the same
		/// instance is handed to API on every tap.
		/// </summary>
		static API.ResponseCallback _ExecLoginCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _ExecLogin()
		{
			API.ExecLogin(_ExecLoginCallback);
		}

		static API.ResponseCallback _ChangeUserDataCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _ChangeUserData()
		{
			// A new UserInfo is filled on each tap with fixed values (user 46, nickname "i", empty
			// introduction, character 11001) and sent with the leading argument 1.
			UserInfo userData = new UserInfo();
			userData.userId = 46;
			userData.nickname = "i";
			userData.introduction = string.Empty;
			userData.characterId = 11001;
			API.ChangeUserData(_ChangeUserDataCallback, 1, userData);
		}

		static API.ResponseCallback _GetLoginBonusDataCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _GetLoginBonusData()
		{
			// This fetch, like GetMainData and GetGachaData, passes nothing but the callback.
			API.GetLoginBonusData(_GetLoginBonusDataCallback);
		}

		static API.ResponseCallback _ExecLoginBonusCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _ExecLoginBonus()
		{
			API.ExecLoginBonus(_ExecLoginBonusCallback, 1);
		}

		static API.ResponseCallback _GetMainDataCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _GetMainData()
		{
			API.GetMainData(_GetMainDataCallback);
		}

		static API.ResponseCallback _PurchaseItemCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _PurchaseItem()
		{
			API.PurchaseItem(_PurchaseItemCallback, 1, 1, 1);
		}

		static API.ResponseCallback _PurchaseMatsuCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _PurchaseMatsu()
		{
			// The payload is a hand-built JSON string literal with escaped quotes; it is passed to
			// PurchaseMatsu as one string and is not parsed in this view.
			string purchaseData = "{ \"packageName\":\"com.dalrenix.puzzmatsu\",\"productId\":\"com.dalrenix.puzzmatsu.matsu_001\",\"purchaseTime\":1477923193494,\"purchaseState\":0,\"purchaseToken\":\"PURCHASE_TOKEN_PLACEHOLDER\"}";

			API.PurchaseMatsu(_PurchaseMatsuCallback, 1, purchaseData);
		}

		static API.ResponseCallback _UseItemsCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _UseItems()
		{
			// The collection initializer builds a map with one entry, key 1004 to value 2,
			// followed by the flag true.
			API.UseItems(_UseItemsCallback, new Dictionary<int,int>(){{1004, 2}}, true);
		}

		static API.ResponseCallback _UpdateItemsCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _UpdateItems()
		{
			API.UpdateItems(_UpdateItemsCallback, 1, 1, 1, 1);
		}

		static API.ResponseCallback _EndPuzzleCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _EndPuzzle()
		{
			// Seven positional values follow the callback: six ints and the float 1f as the last
			// one.
			API.EndPuzzle(_EndPuzzleCallback, 1, 1, 2, 1, 1, 1, 1f);
		}

		static API.ResponseCallback _EndScenarioCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _EndScenario()
		{
			API.EndScenario(_EndScenarioCallback, 10001);
		}

		private void _PlayReword()
		{

		}

		private void _GetCharacterData()
		{

		}

		static API.ResponseCallback _UseItemsExpCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _UseItemsExp()
		{
			// 11001 is the same number ChangeUserData sends as characterId and SelectInitCharacter
			// sends first; UseItemsEvolution passes it too.
			API.UseItemsExp(_UseItemsExpCallback, 11001, 1);
		}

		static API.ResponseCallback _UseItemsEvolutionCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _UseItemsEvolution()
		{
			API.UseItemsEvolution(_UseItemsEvolutionCallback, 11001);
		}

		static API.ResponseCallback _GetGachaDataCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _GetGachaData()
		{
			API.GetGachaData(_GetGachaDataCallback);
		}

		static API.ResponseCallback _ExecGachaCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _ExecGacha()
		{
			API.ExecGacha(_ExecGachaCallback, 1, 1);
		}

		// 使用なし
		private void _GetFriendData()
		{

		}

		static API.ResponseCallback _GetFriendListCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _GetFriendList()
		{
			API.GetFriendList(_GetFriendListCallback, 1);
		}

		static API.ResponseCallback _SearchFriendCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _SearchFriend()
		{
			// The search text is a fixed literal, so each tap repeats the same search.
			API.SearchFriend(_SearchFriendCallback, "SU667U65");
		}

		//=============================================================--
		// フレンドリクエスト送信/祈願/ブロック/解除 API
		static API.ResponseCallback _ExecFriendCommandCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _ExecFriendCommand()
		{
			// The two ints 11111 and 1 are passed positionally after the callback.
			API.ExecFriendCommand(_ExecFriendCommandCallback, 11111, 1);
		}

		//=============================================================--
		// 使用なし
		private void _GetMessageData()
		{

		}

		static API.ResponseCallback _GetPresentListCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _GetPresentList()
		{
			// Unlike the other calls here, GetPresentList takes its int argument before the
			// callback.
			API.GetPresentList(0, _GetPresentListCallback);
		}

		static API.ResponseCallback _GetPresentCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _GetPresent()
		{
			// GetPresent receives 0, 1 and 0 after the callback.
			API.GetPresent(_GetPresentCallback, 0, 1, 0);
		}

		static API.ResponseCallback _HealLifeCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
			
		};

		private void _HealLife()
		{
			API.HealLife(_HealLifeCallback, 1);
		}

		static API.ResponseCallback _SelectInitCharacterCallback = delegate(API.Result result, QUALARO_NetConnection target)
		{
		};

		private void _SelectInitCharacter()
		{
			// Both ids go out in one call, 11001 first and 21001 second.
			API.SelectInitCharacter(_SelectInitCharacterCallback, 11001, 21001);
		}
	}
}
