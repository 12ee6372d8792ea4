/*
 * Serializable record of a BMFont's name, size, descriptor asset and textures.
 */
using System;
using UnityEngine;

namespace pumpkin.src
{
	[Serializable]
	public class BMFontDefinition
	{
		public string fontName;
		public int size;
		public TextAsset fontAsset;
		public Texture[] textures;
	}
}
