/*
 * Keeps a list of server entries parsed from a JSON payload and applies the chosen entry to global
 * settings. SetServerInfo rebuilds the list, GetServerInfo finds entries by their iIndex field,
 * and SelectServerOK stores the chosen index and sets the account URL, time URL and save file.
 * Lookups done before SetServerInfo fall back to the unassigned m_sTempServerInfo field.
 */
using UnityEngine;

using System.Collections.Generic;
using SimpleJSON;
using System;

using UnityEngine.UI;


public class SelectServerManager : MonoBehaviour {
	public static SelectServerManager newInstance { get { return CSingletonMono<SelectServerManager>.newInstance; } }

	CUI m_CUI;
	stServerInfo m_sTempServerInfo;
	int m_iServerIndex = 0;

	List<stServerInfo> m_lstServerInfo = new List<stServerInfo>();

	void OnDestroy()
    {
        
    }

	// Use this for initialization
	void Awake () {
		// Keeps the loaded list and selected index alive across scene changes.
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {

    }

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetServerInfo(string data)
    {
		m_lstServerInfo.Clear ();

		JSONNode node = JSON.Parse (data);

		// The payload is read as an array of groups, each holding records; records whose
		// strSection is not "SERVER_INFO" are skipped.
		for (int i = 0; i < node.Count; i++) {

			for (int l = 0; l < node [i].Count; l++) {
				
				string strSection = node[i][l]["strSection"];
				
				switch (strSection) {
				case "SERVER_INFO":
				{
					stServerInfo stCharInfo = new stServerInfo();

					// A missing or non-numeric field makes Parse throw, which leaves the list only
					// partly rebuilt.
					stCharInfo.iIndex			= int.Parse(node[i][l]["iIndex"]);
					stCharInfo.btDefault       	= byte.Parse(node[i][l]["btDefault"]);
					// Only the value 1 counts as active; 0 or 2 both give false.
					stCharInfo.bActive          = ( byte.Parse(node[i][l]["bActive"])==1? true : false);
					stCharInfo.strName         	= node[i][l]["strName"];
					stCharInfo.iNameCode       	= int.Parse(node[i][l]["iNameCode"]);
					stCharInfo.btOrder       	= byte.Parse(node[i][l]["btOrder"]);
					stCharInfo.strAddress       = node[i][l]["strAddress"];
					stCharInfo.strSaveFile      = node[i][l]["strSaveFile"];
					stCharInfo.strSaveFileRetail= node[i][l]["strSaveFileRetail"];
					stCharInfo.strCountry       = node[i][l]["strCountry"];

					m_lstServerInfo.Add(stCharInfo);
				}

				break;
				}
			}
		}

    }

	public stServerInfo GetServerInfo(int iIndex)
    {
		// If two entries share an iIndex, the first one added wins.
		for (int i = 0; i < m_lstServerInfo.Count; i++) {

			if(m_lstServerInfo[i].iIndex == iIndex)
			{
				return m_lstServerInfo[i];
			}

		}

		return m_sTempServerInfo;
    }

	public bool IsHaveServer()
	{
		return (m_lstServerInfo.Count > 0);
	}

	public int ServerCount()
	{
		return m_lstServerInfo.Count;
	}
	
	public List<stServerInfo> GetServerList()
	{
		return m_lstServerInfo;
	}

	public void SelectServerOK(int iIndex)
	{
		SelectServerManager pServerSelect = CSingletonMono<SelectServerManager>.newInstance;
		
		pServerSelect.iServerIndex = iIndex;
		
		stServerInfo stServerInfo = pServerSelect.GetServerInfo(iIndex);
		
		CDefine.ACCOUNT_URL = stServerInfo.strAddress;		

		// Swaps the script name, e.g. ".../index.php" gives ".../servertime.php"; other addresses
		// leave TIME_URL1 unchanged.
		if( stServerInfo.strAddress.Contains("index.php") )
		{
			CDefine.TIME_URL1 = stServerInfo.strAddress.Replace("index.php", "servertime.php");
		}
		else if( stServerInfo.strAddress.Contains("index_ios.php") )
		{
			CDefine.TIME_URL1 = stServerInfo.strAddress.Replace("index_ios.php", "servertime_ios.php");
		}

		CSingleton<CFileControl>.Instance.SetSaveFile(stServerInfo.strSaveFileRetail);
	}
	
	public stServerInfo GetCurrentServer()
	{
		SelectServerManager pServerSelect = CSingletonMono<SelectServerManager>.newInstance;		
		
		// The index comes from the singleton, but the search runs on this instance's list.
		stServerInfo stServerInfo = GetServerInfo(pServerSelect.iServerIndex);

		return stServerInfo;
	}

	public int iServerIndex
	{
		get
		{
			return m_iServerIndex;
		}
		set
		{
			m_iServerIndex = value;
		}
	}
}
