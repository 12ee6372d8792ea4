/*
 * Drives one gacha tab: a horizontally paged scroll view with one GachaCategoryPage per gacha
 * master, plus the tab's background, badge, pager and empty-state label. Setup finds the child
 * objects by path and builds the pages from the master list. It then wires the scroll helper's
 * callback, and a delayed SetFirstIndex call scrolls back to the first page. Show and Hide switch
 * the tab between the visible and hidden state. Subclasses override ExecGacha, _UpdateLatestIcon
 * and the Show/Hide textures. When the scroll view stops moving, the base class calls
 * _UpdateLatestIcon.
 */
using UnityEngine;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Display.Base;
using Qualaro.Unity.Helper;
using App.Common.Global;
using App.Common.Data;

namespace App.Gacha.Main
{
	public class GachaCategory : QUALARO_MonoBehaviour
	{
		protected GachaMainView _mainView;
		protected UITexture _bg;
		protected QUALARO_UIScrollViewHelper _scrollViewHelper;
		protected UIDragScrollView _dragScrollView;
		protected GameObject _badge;
		protected UILabel _lblEmpty;
		protected GameObject _pagerObj;

		List<GachaMaster> _masters = new List<GachaMaster>();
		protected List<GachaCategoryPage> _pages = new List<GachaCategoryPage>();

		public GachaCategory()
		{

		}

		/// <summary>
		/// Counts masters, not built pages; after Setup both counts match.
		/// </summary>
		public int numPages { get { return _masters.Count; } }

		/// <summary>
		/// Maps the scroll helper's current cell to its page. It returns null when the cell index
		/// is at or past the page count, for example always when there are no masters.
		/// </summary>
		public GachaCategoryPage nowPage
		{
			get
			{
				var index = _scrollViewHelper.cellIndex;
				return index < _pages.Count ? _pages[index] : null;
			}
		}

		/// <summary>
		/// Returns the template page that already sits under Pages/Grid; the argument is not used.
		/// Setup reuses this object for the first master and clones it for the rest.
		/// </summary>
		protected GameObject CreatePage(Transform tm)
		{
			return transform.Find("Pages/Grid/GachaCategoryPage").gameObject;
		}
		//================================================================================
		// 全PageのImageセットが完了しているか.
		//================================================================================
		public bool IsImageSetFinished()
		{
			// Returns true only when every page has received all its banner textures; with no
			// pages it returns true at once.
			for(int i=0; i<_pages.Count; i++)
			{
				if(!_pages[i].IsImageSetFinished())
				{
					return false;
				}
			}
			return true;
		}
		//================================================================================
		// 最初の設定
		//================================================================================
		public virtual void Setup(GachaMainView gachaMainView, List<GachaMaster> masters)
		{	
			// Setup must run before any other member, since every cached reference below is null
			// until then.
			_mainView = gachaMainView;
			_masters = masters;

			_bg = transform.Find("SprBG").GetComponent<UITexture>();
			var scrollView = transform.Find("Pages").gameObject;
			_scrollViewHelper = scrollView.GetComponent<QUALARO_UIScrollViewHelper>();
			var centerOnChild = _scrollViewHelper.transform.Find("Grid").GetComponent<UICenterOnChild>();
			var wrapContent = _scrollViewHelper.transform.Find("Grid").GetComponent<UIWrapContent>();
			var uiScrollView = scrollView.GetComponent<UIScrollView>();
			_dragScrollView = transform.Find("DragScroll").GetComponent<UIDragScrollView>();
			_badge = transform.Find("Badge").gameObject;
			_lblEmpty = transform.Find("LblEmpty").GetComponent<UILabel>();
			_pagerObj = transform.Find("PagerObj").gameObject;

			_scrollViewHelper.resetAlpha = true;

			//なにかしらのガチャがある場合
			var numPages = _masters.Count;
			if (numPages > 0)
			{
				var parentObj = _scrollViewHelper.grid.transform;
				var page = CreatePage(parentObj);

				// Example with three masters: the template becomes page_<id0>, and two clones
				// become page_<id1> and page_<id2>. Each is registered with the scroll helper in
				// master order, so cell index i matches _pages[i] and _masters[i].
				for (int i = 0; i < numPages; ++i)
				{
					if(i==0)
					{
						page.name = "page_" + _masters[i].gachaId;
						page.GetComponent<GachaCategoryPage>().SetUp(this, _masters[i]);
						_scrollViewHelper.AddElement(page);
						_pages.Add(page.GetComponent<GachaCategoryPage>());
					}
					else
					{
						var clone = GameObject.Instantiate(page);
						// The clone is moved under the same grid parent with the same scale so it
						// lays out next to the template.
						clone.transform.parent = page.transform.parent;
						clone.transform.localScale = page.transform.localScale;
						clone.name = "page_" + _masters[i].gachaId;
						clone.GetComponent<GachaCategoryPage>().SetUp(this, _masters[i]);
						_scrollViewHelper.AddElement(clone);
						_pages.Add(clone.GetComponent<GachaCategoryPage>());
					}
				}
			}
			else
			{
				// Puts the tab's GameObject name on a new line above the label's existing text, so
				// "X" on an object named "Tab" becomes "Tab\nX".
				_lblEmpty.text = this.name + "\n" + _lblEmpty.text;
			}

			_scrollViewHelper.grid.enabled = true;
			_scrollViewHelper.SetPager();
			_scrollViewHelper.onCallback = this._OnSVHEvent;

			centerOnChild.enabled = true;
			wrapContent.enabled = true;

			// Unity's Invoke finds the method by name 0.5 seconds later, so renaming SetFirstIndex
			// breaks this call without a compile error.
			Invoke("SetFirstIndex", 0.5f);
		}

		private void SetFirstIndex()
		{
			// Zeroes both the scroll view and grid offsets before scrolling to cell 0, so the
			// first page ends up centred.
			_scrollViewHelper.transform.localPosition = Vector3.zero;
			_scrollViewHelper.grid.transform.localPosition = Vector3.zero;
			_scrollViewHelper.ScrollTo(0);
		}
		protected virtual void _OnSVHEvent(QUALARO_UIScrollViewHelper.SVHEventType type, QUALARO_UIScrollViewHelper target)
		{
			// Only movement that has come to rest, whether stopped or fully scrolled, triggers the
			// latest-icon update; intermediate scroll events are ignored.
			if (type.Equals(QUALARO_UIScrollViewHelper.SVHEventType.MOVE_STOPPED) || type.Equals(QUALARO_UIScrollViewHelper.SVHEventType.SCROLL_ENDED))
			{
				_UpdateLatestIcon();
			}
		}

		protected virtual void _UpdateLatestIcon()
		{
		}

		public virtual void UpdateFromTutorialMode()
		{
			_scrollViewHelper.gameObject.SetActive(true);
			_dragScrollView.gameObject.SetActive(true);
			_pagerObj.SetActive(true);

			int numObj = _masters.Count;
			// Dragging is allowed only with two or more masters, and the empty label shows only
			// with zero.
			_dragScrollView.enabled = numObj > 1;
			_lblEmpty.gameObject.SetActive(numObj == 0);

		}

		public virtual void Show()
		{
			_scrollViewHelper.gameObject.SetActive(true);
			_dragScrollView.gameObject.SetActive(true);
			_pagerObj.SetActive(true);

			int numObj = _masters.Count;
			_dragScrollView.enabled = numObj > 1;
			_lblEmpty.gameObject.SetActive(numObj == 0);

			numObj = _pages.Count;
			for (int i=0; i<numObj; i++)
			{
				_pages[i].Redraw();
			}
			// The visible tab's background is placed at depth 51, above the hidden-tab depth of 50
			// set in Hide.
			_bg.depth = 51;
		}

		public virtual void Hide()
		{
			_scrollViewHelper.gameObject.SetActive(false);
			_dragScrollView.gameObject.SetActive(false);
			_dragScrollView.enabled = false;
			_lblEmpty.gameObject.SetActive(false);
			_pagerObj.SetActive(false);
			_bg.depth = 50;
		}

		public virtual void Next()
		{
			_scrollViewHelper.Next();
		}

		public virtual void Prev()
		{
			_scrollViewHelper.Prev();
		}

		public void UpdateDisplays()
		{
			var num = _pages.Count;
			for(var i=0; i<num; i++)
			{
				_pages[i].UpdateDisplay();
			}
		}

		public virtual void ExecGacha(int gachaId, int gachaType)
		{
		}

		#region intaractive
		public void DragEnabled(bool value)
		{
			_dragScrollView.enabled = value;
		}
		#endregion

		#region utility
		/// <summary>
		/// Loads from the Resources folder under Textures/Gacha. The `as` cast yields null if the
		/// asset is missing or not a texture.
		/// </summary>
		protected Texture _LoadTexture(string textureName)
		{
			return Resources.Load("Textures/Gacha/" + textureName) as Texture;
		}

		protected void _SetTexture(string textureName)
		{
			_bg.mainTexture = _LoadTexture(textureName);
			// Resizes the background widget to the loaded texture's native size.
			_bg.MakePixelPerfect();
		}
		#endregion
	}
}
