/*
 * Two value types hold a tutorial step (index and time) and a character entry, whose constructor
 * supplies a default UI key.
 */
using UnityEngine;

public struct stSimpleTutorialProcess
{
	public int iIndex;
	public float fTime;

	public stSimpleTutorialProcess(int _iIndex, float _fTime)
	{
		iIndex = _iIndex;
		fTime = _fTime;
	}
}

public struct stNewCharacter
{
	public int iIndex;
	public bool bHave;
	public string strUI;

	public stNewCharacter(int _iIndex, bool _bHave, string _strUI = "")
	{
		iIndex = _iIndex;
		bHave = _bHave;
		strUI = _strUI;
		// Only an empty string is replaced here; a null strUI stays null.
		if(strUI == string.Empty)
		{
			strUI = "cha_get_set";
		}
	}
}
