/*
 * Debug layer with one share action: ShareButton calls AppSocial.ShareTwitterPuzzle with the fixed
 * values 1, 1, 1 and a static callback that ignores its int result, and CloseButton deactivates
 * the layer.
 */
using Qualaro.Unity.Display;
using UnityEngine;
using Qualaro.Unity.Net;
using Qualaro.Unity.Timer;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Display;
using App.Common.Global;
using App.Common.Loader;
using App.Common.Master;
using App.Common.Utils;

namespace App.Work.MainTest
{  
	public class ShareLayer : QUALARO_View
	{
		[SerializeField] UIInput _input;

		[SerializeField] UILabel _inputLabel;
		
		/// <summary>
		/// Static, so one delegate instance serves every tap on every instance of the layer.
		/// </summary>
		private static AppSocial.Callback _ShareTwitterCallback = delegate(int result)
		{
		};
		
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

				case "ShareButton":
				{
					AppSocial.ShareTwitterPuzzle(1, 1, 1, _ShareTwitterCallback);
					break;
				}
			}
		}
	}
}
