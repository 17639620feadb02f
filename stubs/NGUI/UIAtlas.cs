// Stand-in for NGUI's UIAtlas, UISpriteData and UIFont: an atlas holds the names of its sprites; no art.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
	public string name = "Sprite";
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; ++i)
			if (spriteList[i].name == name) return spriteList[i];
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}
