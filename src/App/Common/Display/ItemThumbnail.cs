/*
 * Points a UISprite at an item's sprite by id and exposes its width and a scale setter.
 */
using UnityEngine;

namespace App.Common.Display
{
	/// <summary>An item's icon: the sprite "item_ITEMID".</summary>
	public class ItemThumbnail : MonoBehaviour
	{
		[SerializeField] private UISprite _sprite;

		public int width { get { return _sprite.width; } }

		public void Init(int itemId)
		{
			// Item id 201 gives item_201.
			_sprite.spriteName = "item_" + itemId;
		}

		public void SetScale(float x, float y)
		{
			transform.localScale = new Vector3(x, y, 1f);
		}
	}
}
