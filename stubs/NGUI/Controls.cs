// Stand-in for NGUI's value controls (UIInput, UIProgressBar, UISlider): they hold a value and run their EventDelegate lists.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate> ();
	public List<EventDelegate> onChange = new List<EventDelegate> ();
	[SerializeField] protected string mValue = "";

	public string value {
		get { return mValue; }
		set {
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring (0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			Run (onChange);
		}
	}

	public void Submit () { Run (onSubmit); }

	void Run (List<EventDelegate> list) {
		if (current != null || !isActiveAndEnabled) return;
		current = this;
		try { EventDelegate.Execute (list); } finally { current = null; }
	}
}

public class UIProgressBar : UIWidgetContainer {
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate> ();
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }

	/// <summary>
	/// Setting the value runs onChange but leaves the foreground widget unchanged; NGUI's bar also
	/// resizes or fills that widget to match.
	/// </summary>
	public float value {
		get { return mValue; }
		set {
			float v = Mathf.Clamp01 (value);
			if (mValue == v) return;
			mValue = v;
			if (current != null || !isActiveAndEnabled) return;
			current = this;
			try { EventDelegate.Execute (onChange); } finally { current = null; }
		}
	}
}

public class UISlider : UIProgressBar { }
