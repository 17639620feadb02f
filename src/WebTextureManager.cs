using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Puts a picture from the web on a UITexture. A picture is kept under persistentDataPath/strFolder
/// after its first download and read from there afterwards.
/// </summary>
public class WebTextureManager : CSingletonMono<WebTextureManager>
{
	private CUI m_CUI = null;

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	public void DownloadEditUITexture(string strUIName, string strURL, string strFolder)
	{
		StartCoroutine(Download(strUIName, strURL, strFolder));
	}

	private IEnumerator Download(string strUIName, string strURL, string strFolder)
	{
		string strDirectory = Path.Combine(Application.persistentDataPath, strFolder.TrimStart('/'));
		string strFile = Path.Combine(strDirectory, Path.GetFileName(strURL));
		WWW www = new WWW(File.Exists(strFile) ? "file://" + strFile : strURL);
		yield return www;
		if (string.IsNullOrEmpty(www.error) == false || m_CUI == null)
			yield break;
		if (File.Exists(strFile) == false)
		{
			Directory.CreateDirectory(strDirectory);
			File.WriteAllBytes(strFile, www.bytes);
		}
		m_CUI.EditUITexture(strUIName, www.texture);
	}
}
