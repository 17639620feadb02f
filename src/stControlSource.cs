using UnityEngine;

/// <summary>A sound loaded in the sound editor: its name, object and AudioSource.</summary>
public class stControlSource
{
	public string strName;
	public GameObject obj;
	public AudioSource asSource;
	public bool bSelected;
}
