// Stand-in for NGUI's widgets and panel (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIAtlas): they hold their values; no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>
	/// Does nothing in this stub, while NGUI's snaps the widget's position to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect () { }
	public void SetDirty () { }
}

public abstract class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite {
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	/// <summary>
	/// Takes the sprite's width and height alone; NGUI's also adds the sprite's padding, scales by
	/// the atlas pixel size, and leaves sliced sprites with borders unsized.
	/// </summary>
	public override void MakePixelPerfect () {
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite (mSpriteName) : null;
		if (sp != null) { mWidth = sp.width; mHeight = sp.height; }
	}
}

public class UITexture : UIBasicSprite {
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public override void MakePixelPerfect () {
		if (mTexture != null) { mWidth = mTexture.width; mHeight = mTexture.height; }
	}
}

public class UILabel : UIWidget {
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
}

public class UIPanel : UIRect {
	public enum RenderQueue { Automatic, StartAt }

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector2 mClipOffset;
	[SerializeField] Vector4 mClipRange;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01 (value); } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	/// <summary>The clipped area before the offset: centre x, y and size width, height.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
}

[Serializable]
public class UISpriteData {
	public string name = "Sprite";
	public int width, height;
}

public class UIAtlas : MonoBehaviour {
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData> ();

	public UISpriteData GetSprite (string name) {
		if (mSprites != null && !string.IsNullOrEmpty (name))
			foreach (UISpriteData s in mSprites) if (s != null && s.name == name) return s;
		return null;
	}
}
