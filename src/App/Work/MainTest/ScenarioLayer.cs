/*
 * Debug layer that loads a scenario text file from local assets and plays it. ScenarioButton hides
 * itself, sends a GET for the file named in the input label, and on success hands the text to
 * OsomatsuScerioPlayer. The button comes back when the player's completion callback runs, or at
 * once if the load fails. CloseButton deactivates the whole layer.
 */
using Qualaro.Unity.Display;
using UnityEngine;
using System.IO;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Display;
using App.Common.Global;
using App.Common.Master;
using App.Common.Utils;
using LitJson;

namespace App.Work.MainTest
{  
	public class ScenarioLayer : QUALARO_View
	{
		[SerializeField] UIInput _input;

		[SerializeField] UILabel _inputLabel;
		
		public void Start()
		{
			
		}
		
		public override void OnUpdate( float delta )
		{
			base.OnUpdate( delta );
		}

		public override void OnTap( GameObject target )
		{
			QUALARO_SingletonMonoBehaviour<AppTouch>.instance.DisabledTouch(0.5f);

			base.OnTap( target );

			switch ( target.name )
			{
				case "CloseButton":
					this.gameObject.SetActive(false);
					break;

				case "ScenarioButton":
				{
					// Hiding the tapped button blocks a second load while one is in flight; both
					// FINISHED branches below re-enable the same captured target.
					target.SetActive(false);
					
					// The path is localPathRoot + "assets/xj/v5/" + label text, so a label of
					// a.txt requests localPathRoot followed by assets/xj/v5/a.txt; only the
					// FINISHED event is handled.
					var request = QUALARO_NetConnection.Create(QUALARO_NetConnection.RequestType.GET, QUALARO_AssetManager.localPathRoot + "assets/xj/v5/" + _inputLabel.text, null, (type, nc) =>
					{
						if( type == QUALARO_NetConnection.EventType.FINISHED )
						{
							if( nc.isSuccess )
							{
								string scenarioText = nc.responseText;
								OsomatsuScerioPlayer.Create(scenarioText, () =>
								{
									target.SetActive(true);
								});
							}
							else
							{
								target.SetActive(true);
							}
						}
					});
					request.Request();
					
					break;
				}
			}
		}
	}
}
