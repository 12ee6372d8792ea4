// Stand-in for UniSWF's MovieClipBehaviour / MovieClipOverlayCameraBehaviour (make and hold the MovieClip; no drawing).
using System;
using UnityEngine;
using pumpkin.display;

// Global namespace, as in UniSWF: PuzzleTrapManager names MovieClipBehaviour without importing pumpkin.*.
public class MovieClipBehaviour : MonoBehaviour {
	public string swf;
	public string symbolName;
	public Vector2 drawScale = Vector2.one;
	public MeshRenderer meshRenderer;
	public MeshFilter meshFilter;
	[NonSerialized] public MovieClip movieClip;

	// With no swf or symbol set the clip is blank (one frame), a container for clips added by code.
	public virtual void Awake() {
		meshFilter = GetComponent<MeshFilter>();
		if (!meshFilter) meshFilter = gameObject.AddComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
		if (!meshRenderer) meshRenderer = gameObject.AddComponent<MeshRenderer>();
		movieClip = new MovieClip(swf, symbolName);
	}

	public virtual void Update() { }
}

public class MovieClipOverlayCameraBehaviour : MonoBehaviour {
	public DisplayObjectContainer stage = new DisplayObjectContainer();
}
