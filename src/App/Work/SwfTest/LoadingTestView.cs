using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;
using App.Common.Display;
using App.Common.Global;

namespace App.Work.SwfTest
{
	/// <summary>
	/// Shows the loading overlay and walks its download counter from 0 up to 10 so the progress bar
	/// can be checked by eye.
	/// </summary>
	public class LoadingTestView : QUALARO_SceneView
	{
		//=============================================================--
		// public variables

		//=============================================================--
		// public functions
		public LoadingTestView()
		{
		}
		
		public override void OnUpdate ( float delta )
		{
			base.OnUpdate( delta );
		}
		
		public override void Init( QUALARO_Scene scene )
		{
			base.Init(scene);

			// The overlay is shown before the coroutine starts so it is already up during the
			// first one-second wait.
			LoadingView.Show(LoadingView.Type.PROCESSING, false);
			StartCoroutine( this._Progress() );
			
			_scene.OnSetupedSceneView( this );
		}

		public override void OnTap( GameObject target )
		{
			// Touch is only blocked here; base.OnTap is not called, so taps reach no handler.
			QUALARO_SingletonMonoBehaviour<AppTouch>.instance.DisabledTouch(0.5f);
		}

		//=============================================================--
		// protected functions

		//=============================================================--
		// private functions
		private IEnumerator callback()
		{
			yield return new WaitForSeconds(3f);

			LoadingView.Hide(true);
		}
		
		private IEnumerator _Progress()
		{
			yield return new WaitForSeconds(1f);

			LoadingView.SetDownloadCount( 0, 10 );
			LoadingView.SetProgressBarVisible( true );

			int count = 0;
			// The counter is pre-incremented, so the values shown are 1 through 10 of the total
			// of 10 set above; at 0.6 s a step this takes about 6 s.
			while( count < 10 )
			{
				LoadingView.SetDownloadCount( ++ count );
				yield return new WaitForSeconds(0.6f);
			}

			LoadingView.Hide(true);
		}
	}
}
