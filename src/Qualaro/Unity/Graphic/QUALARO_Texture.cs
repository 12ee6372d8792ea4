using UnityEngine;

namespace Qualaro.Unity.Graphic {
	public static class QUALARO_Texture {
		/// <summary>A texture of the size of one atlas sprite, named after it.</summary>
		public static Texture2D CreateSpriteTexture2DFromUIAtlas(UIAtlas atlas, string spriteName, bool mipmap) {
			UISpriteData sprite = atlas.GetSprite(spriteName);
			Texture2D texture = new Texture2D(sprite.width, sprite.height);
			texture.name = spriteName;
			return texture;
		}
	}
}
