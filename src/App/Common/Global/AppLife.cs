/*
 * Tracks the player's lives through two life managers, one for normal play and one used while
 * isStop is set. Setup creates both managers and registers the singleton for updates, so it must
 * run before the first update and before any property reads a manager. Each OnUpdate calls
 * UpdateData, which rereads the life info from AppData. It then rebuilds one manager's timing from
 * either the infinity end time or the last life update time. The properties report lives, seconds
 * to the next recovery and the infinity flag from those managers.
 */
using UnityEngine;
using Qualaro.Utils;
using Qualaro.Unity.Utils;
using App.Common.Data;

namespace App.Common.Global
{
	public class AppLife : QUALARO_SingletonMonoBehaviour<AppLife>
	{
		/**
		 *  メンバ変数
		 */
		private QUALARO_LifeManager _lifeManger;
		/// <summary>
		/// Mirrors _lifeManger but is rebuilt from lifeBack, and only while isStop is true.
		/// </summary>
		private QUALARO_LifeManager _lifeMangerBack;
		private LifeInfo _lifeInfo;
		private bool _isInfinity;
		/// <summary>
		/// Selects which manager UpdateData rebuilds: false uses _lifeManger with life, true uses
		/// _lifeMangerBack with lifeBack; UpdateData also returns this value.
		/// </summary>
		public bool isStop;

		// 回復秒数
		private int _recoverLifeTime = 1800;
		
		/**
		 *	セットアップ
		 */
		public static void Setup()
		{
			// Setup works on the shared singleton instance, not on a new object.
			AppLife instance = QUALARO_SingletonMonoBehaviour<AppLife>.instance;

			instance._lifeManger = new QUALARO_LifeManager();
			instance._lifeMangerBack = new QUALARO_LifeManager();
			// 更新登録
			QualaroUnity.updateManager.AddUpdater(instance, false, 100);
		}
		
		public override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			UpdateData();
		}

		/**
		 *	更新
		 */
		public bool UpdateData()
		{
			_lifeInfo = AppData.lifeData.GetMyInfo();
			string lastTime = QUALARO_DateUtil.UNIX_EPOCH_STR;

			// 無限が入っている場合初めにそれを計算する
			// その後残りのライフ時間を計算する
			if( _lifeInfo.lifeInfinityTime != null )
			{
				// Infinity lasts 60 minutes from lifeInfinityTime; that end time is given to the
				// manager, so its countdown reads "00:00" once infinity is over.
				var infinityTime = QUALARO_DateUtil.DateStringToDateTime(_lifeInfo.lifeInfinityTime);
				lastTime = QUALARO_DateUtil.DateTimeToDateString( infinityTime.AddMinutes( 60 ), "yyyy-MM-dd HH:mm:ss" );

				// ポーズ中は回復しない
				if(!isStop)
				{
					// 通常ライフ
					_lifeManger.Setup( lastTime, 5, 3600 );
                    // A countdown of "00:00" is taken to mean infinity has expired, and the
                    // manager is rebuilt for normal recovery.
                    if (_lifeManger.secondToNextString_mmdd == "00:00")
                    {
                        // 無限が終了したので無限を消す
                        _isInfinity = false;
                        //初めにライフの差分を計算して歯抜けになっている部分を時間差分計算してセットする
                        int lifeRest = 5 - _lifeInfo.life;
                        infinityTime = QUALARO_DateUtil.DateStringToDateTime(_lifeInfo.lifeUpdateTime);
                        // Each missing life adds 30 minutes to lifeUpdateTime: with life 2,
                        // lifeRest is 3 and the manager starts from lifeUpdateTime plus 90
                        // minutes, recovering one life every _recoverLifeTime seconds.
                        lastTime = QUALARO_DateUtil.DateTimeToDateString(infinityTime.AddMinutes(lifeRest * 30), "yyyy-MM-dd HH:mm:ss");
                        _lifeManger.Setup( lastTime, 5, _recoverLifeTime );
                    }else
                    {
                        // 無限中です
                        _isInfinity = true;
                    }

				}
				else
				{
					// バックグラウンド1
					_lifeMangerBack.Setup( lastTime, 5, 3600 );
					// This branch never sets _isInfinity to true, so while stopped the flag keeps
					// the value the last non-stopped update left.
					if( _lifeMangerBack.secondToNextString_mmdd == "00:00" )
					{
						// 無限が終了したので無限を消す
						_isInfinity = false;
						//変更部分　無限終了したらライフ差分を計算してセットする対応　追加

						int lifeRest = 5 - _lifeInfo.lifeBack;
						infinityTime = QUALARO_DateUtil.DateStringToDateTime(_lifeInfo.lifeUpdateTime);
						lastTime = QUALARO_DateUtil.DateTimeToDateString( infinityTime.AddMinutes(lifeRest*30), "yyyy-MM-dd HH:mm:ss" );
							
						_lifeMangerBack.Setup( lastTime, 5, _recoverLifeTime );
					}
				}
			}
			else if( _lifeInfo.lifeUpdateTime != null && isStop)
			{
 				// 無限じゃない場合残りのライフ時間を計算
				_isInfinity = false;
				//現在のライフの差分を計算する方法に変更
				int lifeRest = 5 - _lifeInfo.lifeBack;
				// Without an infinity time, only the back manager is rebuilt and only while
				// stopped; when not stopped, _lifeManger is left as it was.
				lastTime = QUALARO_DateUtil.DateTimeToDateString(QUALARO_DateUtil.DateStringToDateTime( _lifeInfo.lifeUpdateTime ).AddMinutes(lifeRest*30), "yyyy-MM-dd HH:mm:ss");
				_lifeMangerBack.Setup( lastTime, 5, _recoverLifeTime );
			}

			return isStop;
		}
		
		/**
		 *	プロパティ
		 */
		public QUALARO_LifeManager lifeManager{ get{ return QUALARO_SingletonMonoBehaviour<AppLife>.instance._lifeManger; } }
		
		public int recoverLifeTime
		{
			get
			{
				return _recoverLifeTime;
			}
			set
			{
				if( _lifeManger != null )
				{
					// The new interval goes into the existing manager at once, and UpdateData uses
					// it for later rebuilds.
					_lifeManger.oneRecoverSecond = value;
				}
				_recoverLifeTime = value;
			}
		}

		public int currentLife{
			get
			{
				if( _lifeManger != null )
				{
					// During infinity both life getters report 5 whatever the manager holds;
					// before Setup they report 0.
					if( isInfinity ) return 5;
					return _lifeManger.currentLife;
				}
				else
				{
					return 0;
				}
			}
		}

		public int currentLifeBack{
			get
			{
				if( _lifeMangerBack != null )
				{
					if( isInfinity ) return 5;
					return _lifeMangerBack.currentLife;
				}
				else
				{
					return 0;
				}
			}
		}

		public int secondToNext{
			get
			{
				if( _lifeManger != null )
				{
					return _lifeManger.secondToNext;
				}
				else
				{
					return 0;
				}
			}
		}
		public int secondToNextBack{
			get
			{
				if( _lifeMangerBack != null )
				{
					return _lifeMangerBack.secondToNext;
				}
				else
				{
					return 0;
				}
			}
		}

		public string secondToNextString{
			get
			{
				// Unlike the other getters this has no null check, so Setup must have run.
				return _lifeManger.secondToNextString_mmdd;
			}
		}

		public bool isInfinity{
			get
			{
				return _isInfinity;
			}
		}
	}
}
