// Stand-in for NGUI's UITextList: keeps the lines added (up to paragraphHistory) and shows them in its label.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;
	protected List<string> mParagraphs = new List<string>();

	public void Add(string text)
	{
		mParagraphs.Add(text);
		if (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
	}

	public void Clear()
	{
		mParagraphs.Clear();
		if (textLabel != null) textLabel.text = "";
	}
}
