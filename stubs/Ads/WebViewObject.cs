// Stand-in for the web view plugin's WebViewObject: prints the URL it opens; no drawing.
using UnityEngine;

public class WebViewObject : MonoBehaviour {
	public void Init () { }
	public void LoadURL (string url) { Debug.Log ("web view: " + url); }
	public void SetVisibility (bool v) { }
}
