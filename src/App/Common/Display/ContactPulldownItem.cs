/*
 * One row of a ContactPulldown: it shows an option's text, uses its background sprite as the
 * selected highlight, and passes taps to the pulldown it belongs to.
 */
using UnityEngine;
using Qualaro.Unity.Display;

using App;
using App.Common.Global;
using App.Common.Display.Controls;

namespace App.Common.Display
{
	public class ContactPulldownItem : QUALARO_View
	{
		/**********************************/
		/* Const & Enum
		/**********************************/

		public const int HEIGHT = 65;

		/**********************************/
		/* Vars
		/**********************************/

		[SerializeField]
		private UISprite		_sprBackground;
		[SerializeField]
		private UILabel			_label;
		[SerializeField]
		private UISprite		_sprUnderLine;

		/**********************************/
		/* Properties
		/**********************************/

		public ContactPulldown pulldown
		{ get; set; }
		/// <summary>
		/// Read directly from the label, so it always matches the last Init.
		/// </summary>
		public string labelText
		{ get { return _label.text; } }

		/**********************************/
		/* Init
		/**********************************/

		public void Init( string option )
		{
			_label.text = option;
		}

		public override void OnTap( GameObject target )
		{
			AppTouch.instance.DisabledTouch(0.5f);
			// A row with no pulldown assigned ignores taps; ContactPulldown.Init assigns it for
			// every row it builds.
			if( pulldown != null )
			{
				pulldown.OnTapListItem( this );
			}
		}

		public void SetBackgroundEnabled( bool value )
		{
			// The background's active state is the whole highlight.
			_sprBackground.gameObject.SetActive( value );
		}
	}

}
