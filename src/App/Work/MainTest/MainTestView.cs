/*
 * Test menu scene view that opens one of four child layers per button. Init runs the base setup
 * and then reports the view to the scene. OnTap locks touch, forwards the tap and activates the
 * matching layer's GameObject. Each layer closes itself by deactivating its own GameObject, so
 * control passes back and forth between this view and the open layer.
 */
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display;
using Qualaro.Unity.Utils;
using App.Common.Display;
using App.Common.Global;

namespace App.Work.MainTest
{
	public class MainTestView : QUALARO_SceneView
	{
		//=============================================================--
		// public variables

		//=============================================================--
		// private variables
		[SerializeField] AdvertmentLayer _advertmentLayer;
		/// <summary>
		/// These layers are assigned in the inspector; if one is left unassigned, reading its
		/// gameObject when its button is tapped throws.
		/// </summary>
		[SerializeField] ShareLayer _shareLayer;
		[SerializeField] ScenarioLayer _scenarioLayer;
		[SerializeField] TutorialLayer _tutorialLayer;
		
		[SerializeField] UISprite _sprite;
		[SerializeField] TweenPosition _tweenPosition;

		//=============================================================--
		// public functions
		public MainTestView()
		{
		}

		public override void OnUpdate ( float delta )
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
				case "AdvertmentButton":
				{
					// Activation does not reset the layer, and Unity calls a component's Start
					// only the first time it is enabled, so AdvertmentLayer initializes ads only
					// once however often it is reopened.
					_advertmentLayer.gameObject.SetActive(true);
					break;
				}

				case "ShareButton":
				{
					_shareLayer.gameObject.SetActive(true);
					break;
				}

				case "ScenarioButton":
				{
					_scenarioLayer.gameObject.SetActive(true);
					break;
				}
				
				case "TutorialButton":
				{
					_tutorialLayer.gameObject.SetActive(true);
					break;
				}
			}
		}

		//=============================================================--
		// protected functions

		//=============================================================--
		// private functions

	}
}
