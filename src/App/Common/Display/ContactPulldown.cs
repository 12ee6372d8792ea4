/*
 * Drop-down picker built from a string array. Init turns the template item into the first row and
 * clones it for the rest, starts the first-open sequence, and resets to no selection. Taps on
 * BtnArrow toggle the list and taps on Blocker close it. Display slides _listContent between y
 * -127 (open) and y 240 (closed), with touch locked until the slide ends. Each row reports a tap
 * to OnTapListItem, which records the choice, highlights that row, closes the list and raises
 * onSelectPulldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using App;
using App.Common.Global;
using App.Common.Display.Controls;

using Qualaro.Unity;
using Qualaro.Unity.Display;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Base;

namespace App.Common.Display
{
	public class ContactPulldown : QUALARO_View
	{
		/**********************************/
		/* Const & Enum
		/**********************************/

		public delegate void OnClosePulldown( ContactPulldown pulldown );
		public delegate void OnOpenPulldown( ContactPulldown pulldown );
		public delegate void OnSelectPulldown( ContactPulldown pulldown );

		/**********************************/
		/* Vars
		/**********************************/
		[SerializeField]
		private UISprite			_blocker;
		[SerializeField]
		private UIPanel				_foreUIPanel;

		[SerializeField]
		private UISprite 			_btnArrow;
		[SerializeField]
		private UILabel 			_selectedLabel;

		[SerializeField]
		private UIScrollView 		_scrollView;
		[SerializeField]
		private UIGrid 				_uiGrid;
		[SerializeField]
		private GameObject			_listContent;
		[SerializeField]
		private ContactPulldownItem	_originalListItem;
		/// <summary>
		/// Rows in creation order. Index 0 is the template object itself, not a clone.
		/// </summary>
		private List<ContactPulldownItem> _listItems = new List<ContactPulldownItem>();
		/// <summary>
		/// Null means nothing is chosen, and selectedItemText then returns an empty string.
		/// </summary>
		private ContactPulldownItem _selectedListItem = null;

		/// <summary>
		/// Set as soon as Display is called, before the slide finishes, so it reflects the
		/// requested state rather than the on-screen position.
		/// </summary>
		private bool						_showing = false;
		private GameObject 					_parent = null;
		private bool 						_isFirstShowing = false;
		private bool 						_isSecondShowing = false;
		private bool						_isInit = false;

		/**********************************/
		/* Properties
		/**********************************/

		public string selectedItemText
		{ get { return _selectedListItem == null ? string.Empty : _selectedListItem.labelText; } }

		/**********************************/
		/* Delegate
		/**********************************/

		public OnOpenPulldown onOpenPulldown { get; set; }
		public OnClosePulldown onClosePulldown { get; set; }
		public OnSelectPulldown onSelectPulldown { get; set; }

		/**********************************/
		/* Init
		/**********************************/

		public void Init( string[] options )
		{
			// A null array is treated as empty: no rows are built, the template is left untouched,
			// and _OnOpend disables scrolling because the count is 0.
			if( options == null )
				options = new string[0];

			int leng = options.Length;
			GameObject go = null;
			for( int i = 0; i < leng; ++i )
			{
				// Reusing the template for the first option means no unused template row stays
				// visible among the real ones.
				if( i == 0 )
				{
					go = _originalListItem.gameObject;
				}
				else
				{
					go = GameObject.Instantiate( _originalListItem.gameObject );
					// Clones go under the template's parent so the same UIGrid lays them out.
					QUALARO_GOUtil.AddChild( _originalListItem.transform.parent, go.transform );
				}
				go.SetActive( true );
				// Names must be unique because UpdateListItemState matches the selected row by
				// name, not by reference.
				go.name = "PulldownListItem" + i;
				ContactPulldownItem item = go.GetComponent<ContactPulldownItem>();
				item.pulldown = this;
				item.Init( options[i] );
				_listItems.Add( item );
			}
			_uiGrid.enabled = true;
			_scrollView.ResetPosition();
			// On the first call, _isInit is still false, so this runs the one-time slide to the
			// closed position before onOpenPulldown fires.
			StartCoroutine( _OnOpend() );
			this.SetDefault();
		}

		private IEnumerator ShowListItems()
		{
			if( !_isFirstShowing )
				yield break;
			yield return null;
			_scrollView.gameObject.SetActive( false );
			yield return null;
			_scrollView.gameObject.SetActive( true );
			yield return null;
		}

		public override void OnTap( GameObject target )
		{
			// Blocks further taps for half a second so one tap cannot toggle the list twice.
			AppTouch.instance.DisabledTouch(0.5f);
			string name = target.name;
			if( name.Equals( "BtnArrow" ) )
			{
				this.Display( !_showing );
			}
			else if( name.Equals( "Blocker" ) )
			{
				this.Display( false );
			}
		}

		private void _ChangeArrowButton( bool value )
		{
			_btnArrow.spriteName = "80_pulldown_btn_" + (value ? "on" : "off");
		}

		public void Display( bool value )
		{
			// A repeated request returns here, so no second slide starts and Lock is never called
			// without a matching Unlock.
			if( _showing == value )
				return;
			_showing = value;

			// Held until the MoveTo callback of whichever branch runs; both callbacks call Unlock.
			QUALARO_TouchInterceptor.Lock();
			if( _showing )
			{
				QUALARO_ActionParameter ap = new QUALARO_ActionParameter();
				if( !_isFirstShowing )
				{
					ap.duration		= 0.3f;
				}
				else
				{
					ap.duration		= 0.05f;
				}
				ap.from			= _listContent.transform.localPosition;
				// Open position; the close branch uses y 240.
				ap.to			= new Vector3( 0, -127, 0 );
				ap.callback		= delegate( GameObject target )
				{
					if( !_isFirstShowing )
					{
						this._ChangeArrowButton( true );
					}
					StartCoroutine( this._OnOpend() );
					QUALARO_TouchInterceptor.Unlock();
					return;
				};
				QUALARO_Action.MoveTo( _listContent, ap );
			}
			else
			{
				QUALARO_ActionParameter ap = new QUALARO_ActionParameter();
				if( !_isFirstShowing )
				{
					ap.duration		= 0.3f;
				}
				else
				{
					ap.duration		= 0.05f;
				}
				ap.from			= _listContent.transform.localPosition;
				ap.to			= new Vector3( 0, 240, 0 );
				ap.callback		= delegate( GameObject target )
				{
					if( !_isFirstShowing )
					{
						this._ChangeArrowButton( false );
					}
					if( !_isFirstShowing )
					{
						StartCoroutine( ShowHide( this._parent ) );
					}
					// Raised only after the close slide has ended, so it comes after
					// onSelectPulldown when closing follows a row tap.
					if( onClosePulldown != null )
					{
						onClosePulldown( this );
					}
					QUALARO_TouchInterceptor.Unlock();
					return;
				};
				QUALARO_Action.MoveTo( _listContent, ap );
			}
		}

		/// <summary>
		/// Waits one frame so the grid layout is applied before ResetPosition. Scrolling is enabled
		/// only above four rows: five rows scroll, four do not.
		/// </summary>
		private IEnumerator _OnOpend()
		{
			yield return null;
			_scrollView.ResetPosition();
			_scrollView.enabled = ( _listItems.Count > 4 );
			// Runs once per instance. After 0.5 s it slides the list to the closed position and
			// polls each frame until the slide's callback sets closed, so onOpenPulldown fires
			// only after that slide completes.
			if( !_isInit )
			{
				yield return new WaitForSeconds(0.5f);
				_isInit = true;
				bool			closed = false;
				QUALARO_ActionParameter	param;
				param			= new QUALARO_ActionParameter();
				param.duration		= 0.3f;
				param.from			= _listContent.transform.localPosition;
				param.to			= new Vector3( 0, 240, 0 );
				param.callback		= delegate( GameObject target )
				{
					closed	= true;
					return;
				};
				QUALARO_Action.MoveTo( _listContent, param );
				while( !closed )
				{
					yield return null;
				}
			}

			if( onOpenPulldown != null )
			{
				onOpenPulldown( this );
			}
		}

		public void SetDefault()
		{
			// Clears the choice, shows the prompt text in grey, removes every row highlight and
			// resets the arrow sprite.
			_selectedListItem = null;
			if( _selectedLabel )
			{
				_selectedLabel.text = "選択してください(必須)";
				_selectedLabel.color = new Color( 0.5f, 0.5f, 0.5f, 1);
			}
			this.UpdateListItemState( null );
			this._ChangeArrowButton( false );
		}
		public void UpdateListItemState( ContactPulldownItem selectedItem )
		{
			int leng = _listItems.Count;
			for( int i = 0; i < leng; ++i )
			{
				// Only the row whose name equals the selected row's name is highlighted; a null
				// selection clears all of them.
				_listItems[i].SetBackgroundEnabled( selectedItem != null && selectedItem.name.Equals( _listItems[i].name ) );
			}
		}

		public void OnTapListItem( ContactPulldownItem item )
		{
			_selectedListItem = item;
			_selectedLabel.text = _selectedListItem.labelText;
			// The chosen text is drawn in blue (RGB 1, 73, 148 out of 255), in contrast to the
			// grey prompt.
			_selectedLabel.color = new Color( 1/255.0f, 73/255.0f, 148/255.0f, 1);
			this.UpdateListItemState( _selectedListItem );
			// Closing starts before onSelectPulldown is raised, but onClosePulldown waits for the
			// slide, so listeners see the select event first.
			this.Display( false );

			if( onSelectPulldown != null )
			{
				onSelectPulldown( this );
			}
		}

		public IEnumerator ShowHide( GameObject parent, bool flg = false )
		{
			yield return null;
		}
	}
}
