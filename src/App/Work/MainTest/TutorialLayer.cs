/*
 * Debug layer that starts the tutorial sequence whose number is typed into the input. ShareButton
 * parses the text, converts it to TutorialManager.Sequence and calls TutorialManager.Begin with
 * _OnTutorialSequenceEvent as the event handler. CloseButton deactivates the layer.
 */
using Qualaro.Unity.Display;
using UnityEngine;
using App.Common.Global;
using App.Common.Master;
using App.Common.Utils;
using App.Common.Tutorial;

namespace App.Work.MainTest
{  
	public class TutorialLayer : QUALARO_View
	{
		[SerializeField] UIInput _input;

		[SerializeField] UILabel _inputLabel;
		
		public void Start()
		{
			
		}

		public override void OnUpdate(float delta)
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
					// Empty or non-numeric input starts nothing; the value goes through uint
					// before being cast to the Sequence enum.
					int number;
					if (!int.TryParse(_input.value, out number))
					{
						break;
					}
					// In the default unchecked context a negative number wraps at the uint step:
					// -1 becomes 4294967295 before the enum cast.
					TutorialManager.Sequence sequence = (TutorialManager.Sequence)(uint)number;
					TutorialManager.Begin(sequence, _OnTutorialSequenceEvent);
					break;
				}
			}
		}

		private void _OnTutorialSequenceEvent(string type , TutorialSequenceData sequenceData)
		{
			
		}
	}
}
