/*
 * Loads game assets and downloads patch content for a Unity client, keeping all of its state in
 * static fields. Init chooses the resource mode for the platform and sets the local paths.
 * DownLoadVersionPathXML then fetches the encrypted version list, keeps the previous list beside
 * it, and LoadVersionPathXML parses both lists into tables per category, keyed by entry key.
 * DownloadPatch and DownLoadAssetBundleOnce are coroutines that use CheckThisFileDownload to pick
 * entries, fetch them by WWW, and either unzip them under RESOURCE_PATH or take them through the
 * Unity cache. They report progress, completion and failure only through static flags that the
 * caller polls. Load checks its object cache first, then Resources, then the asset bundle that
 * matches the path, loading bundles from disk on demand through CheckPrefabInvalid.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public static class ResourceSwitcher
{
	// Private Part //////////////////////////////////////////////////////////
	#region 변수
	public class DefaultSetting
	{
		public string url = string.Empty;
		/// <summary>
		/// A port of 0 makes DownLoadVersionPathXML build the address without any ":port" part.
		/// </summary>
		public ushort port;
		public string addInfo_1 = string.Empty;
		public string addInfo_2 = string.Empty;
	}

	/// <summary>
	/// Also decides the path layout in PathSettingOfVersionPathXML. eResources reads only from
	/// Resources, while eAssetbundle falls back to registered bundles when Resources has no match.
	/// </summary>
	public enum eMode
	{
		eResources,
		eAssetbundle,
	}

	// The names that the table loaders give eXMLResourceMode's Android value when they pick the
	// WWW read: each is the mode that Init sets on Android.
	public static class XMLResourceMode { public const eMode LOCAL = eMode.eAssetbundle; }
	public static class EXMLResourceMode
	{
		public const eMode JAR_COMPRESSED_ZIP = eMode.eAssetbundle, NEW_USE_BY_WWW = eMode.eAssetbundle, INTERNAL = eMode.eAssetbundle,
			WWW_CONNECTION_AN = eMode.eAssetbundle, XRM_CRYPTOR = eMode.eAssetbundle, Asset = eMode.eAssetbundle;
	}
	public static class STREAMING_ASSETS_MODE { public const eMode INESCAPE = eMode.eAssetbundle; }
	public static class eXMLResourceType { public const eMode OnlyStreamingAssets = eMode.eAssetbundle, STREAMING_IN_APK = eMode.eAssetbundle; }
	public static class eXML_RESOURCE_MODE { public const eMode STREAMING = eMode.eAssetbundle; }
	public static class e_XMLReadMode { public const eMode ReadXML = eMode.eAssetbundle; }
	public static class XMLResource { public const eMode BINARY = eMode.eAssetbundle; }
	public static class X_EXML_RESOURCE_MODE { public const eMode X_LOCAL_XML = eMode.eAssetbundle; }
	public static class eXML_FILE_RESOURCE_MODE { public const eMode eXML_RESOURCE_MODE_USE_WWW = eMode.eAssetbundle; }
	public static class E_XML_RESOURCE_MODE { public const eMode LOAD_FROM_WWW = eMode.eAssetbundle; }
	public static class EXML_Resource_Mode { public const eMode FASTSTART = eMode.eAssetbundle; }
	public static class eTableLoadingMethod { public const eMode Resource = eMode.eAssetbundle; }
	public static class e_XMLResource_Reading_Mode { public const eMode ANDROID_WWW = eMode.eAssetbundle; }

	/// <summary>
	/// Read from an entry's "cashing" attribute as a byte: "0" gives none (the file is downloaded,
	/// unzipped and loaded from disk) and "1" gives cashing (the bundle goes through the Unity
	/// cache by version).
	/// </summary>
	public enum e_Cashing
	{ 
		none,
		cashing,
	}

	/// <summary>
	/// One entry of the version list. Its category comes from the parent element's name, and every
	/// field left out of the XML keeps its default: empty strings, or zero for numbers.
	/// </summary>
	public struct stUpdateInfo
	{
		public enum e_Type
		{
			patch,
			scene,
			xml,
			file,
			totalXml,
			/// <summary>
			/// Not a category. It counts the values before it, so LoadVersionPathXML builds exactly
			/// one inner table for each of patch, scene, xml, file and totalXml.
			/// </summary>
			max,
		}

		//------------------------------------------------
		public e_Type	eType;

		public int		iBuildVersion;
		public int		iVersion;
		
		/// <summary>
		/// The lookup key inside its category table, and also the key under which the loaded bundle
		/// is stored in m_dicAssetBundle.
		/// </summary>
		public string	strKey;
		
		public string	strFileName;
		public long		lFileSize;
		
		/// <summary>
		/// The archive's path, used relative to both the server address and RESOURCE_PATH. Its
		/// size, lAddressSize, is the figure that progress and total-size sums count.
		/// </summary>
		public string	strAddressName;
		public long		lAddressSize;

		/// <summary>
		/// The unpacked file under RESOURCE_PATH. CheckThisFileDownload compares its length with
		/// lCompleteSize, and CheckSceneInvalid and CheckPrefabInvalid load it with
		/// AssetBundle.LoadFromFile.
		/// </summary>
		public string	strCompleteName;
		public long		lCompleteSize;
		
		public string	strLastWriteTime;

		public e_Cashing eCashing;
	}

	/// <summary>
	/// Never assigned, so it stays a default struct (null strings, zero numbers). The
	/// Get*UpdateInfo methods return it for "not found", which is why callers test strKey with
	/// IsNullOrEmpty.
	/// </summary>
	private static stUpdateInfo m_sUpdateInfo;

	public static bool				m_bLoadDefaultSetting = false;
	public static string			m_strResetPatchTime = string.Empty;

	public static bool				m_bLoadVersionPathXML = false;

	/// <summary>
	/// Set from the "version" element of whichever list is parsed last. LoadVersionPathXML parses
	/// the current list after the previous one, so the current list wins when both set it.
	/// </summary>
	public static int				m_iBuildVersion = 0;

	public static int				m_iVersion = 0;
	/// <summary>
	/// Entries from the current version list, grouped by category. The table is empty until
	/// LoadVersionPathXML runs, and after that it holds one inner table for every category, even
	/// empty ones.
	/// </summary>
	private static Dictionary<stUpdateInfo.e_Type, Dictionary<string, stUpdateInfo>> m_dicUpdateInfo = new Dictionary<stUpdateInfo.e_Type, Dictionary<string, stUpdateInfo>>();

	private static int				m_iPrevVersion = 0;
	/// <summary>
	/// Entries from the previous version list. An entry whose iVersion differs here from the
	/// current list is downloaded again even if the local file size matches.
	/// </summary>
	private static Dictionary<stUpdateInfo.e_Type, Dictionary<string, stUpdateInfo>> m_dicPrevUpdateInfo = new Dictionary<stUpdateInfo.e_Type, Dictionary<string, stUpdateInfo>>();

	/// <summary>
	/// Set by CheckThisFileDownload when a plain or "/Map/" xml entry is missing, has the wrong
	/// size or has a changed version. They decide whether the matching totalXml archive is fetched,
	/// and nothing in this class clears them.
	/// </summary>
	private static bool				m_bNormalXml = false;
	private static bool				m_bMapXml = false;

	/// <summary>
	/// Loaded bundles keyed by stUpdateInfo.strKey. AddAssetBundle adds to it, Load reads from it,
	/// and the Unload methods call AssetBundle.Unload before removing entries.
	/// </summary>
	private static Dictionary<string, AssetBundle> m_dicAssetBundle = new Dictionary<string, AssetBundle>();

	private static bool				m_bVersionComplete		= false;
	private static bool				m_bXmlComplete			= false;
	private static bool				m_bTotalXmlComplete		= false;
	private static bool				m_bDownloadComplete		= false;

	private static bool				m_bDownLoadAssetBundleOnceOnce = false;
	private static string			m_strProgress			= string.Empty;
	private static string			m_strChekFileName		= string.Empty;
	private static float			m_fChekProgress			= 0.0f;
	private static float			m_fChekTotalProgress	= 0.0f;
	private static bool				m_bVersionFailed		= false;
	private static bool				m_bXmlFailed			= false;
	private static bool				m_bTotalXmlFailed		= false;
	private static bool				m_bPatchFailed			= false;

	private static string			SERVER_VERSION_NAME					= "1.0.0";
	private static string			CURRENT_VERSION_NAME				= "1.0.0";
	private static int				CURRENT_VERSION_CODE				= 206;
	private static string			PACKAGE_NAME						= string.Empty;

	/// <summary>
	/// Both stay empty in eResources mode, because only the eAssetbundle branch of
	/// PathSettingOfVersionPathXML sets them.
	/// </summary>
	private static string			PREV_PATCH_PATH_XML					= string.Empty;
	private static string			PATCH_PATH_XML						= string.Empty;
	public static string			RESOURCE_PATH						= string.Empty;

	public static string			STREAMING_ASSETS_PATH				= string.Empty;
	public static string			STREAMING_ASSETS_PATH_LANG			= string.Empty;
	/// <summary>
	/// DownLoadVersionPathXML compares the local version file with this value by byte length only.
	/// At its default of 0, an existing empty file counts as a match and no download happens.
	/// </summary>
	public static long				PATCH_FILE_SIZE						= 0L;

	/// <summary>
	/// The base URL for every patch download. DownLoadVersionPathXML rebuilds it from the "patch"
	/// default setting, which overrides any value given through SetAddress.
	/// </summary>
	private static string			m_strAddress						= string.Empty;

	//--Default Setting
	private static Dictionary<string, DefaultSetting>	m_dicDefaultAccessServer = new Dictionary<string, DefaultSetting>();

	//--Resources Mode
	private static Dictionary<string, UnityEngine.Object> m_dicResourceFactory = new Dictionary<string, UnityEngine.Object>();

	//--Patch File Name
	private static string			m_strFileName						= "VersionPath.zip";

	//--Language tablet loading.
	public static bool				DOWNLOAD_COMPLETE_LANGUAGE_TABLE	= false;
	/// <summary>
	/// Put in front of the percentage in m_strProgress, for example a head text plus "(45%)".
	/// </summary>
	public static string			LANGUAGE_TABLE_HEAD_TEXT			= string.Empty;

	//--Setting Mode
	private static ResourceSwitcher.eMode m_eResourceMode				= ResourceSwitcher.eMode.eResources;
	private static ResourceSwitcher.eMode m_eXMLResourceMode			= ResourceSwitcher.eMode.eResources;

	public static e_Cashing			m_eCashing							= e_Cashing.none;

	//--
	public static long				m_lDownLoadSize						= 0L;
	/// <summary>
	/// The total of every pending archive's lAddressSize. It is summed only once per session,
	/// guarded by m_bCheckDownLoadTotalSize, while m_lDownLoadSize keeps growing across calls, so
	/// the total progress ratio stays consistent between DownloadPatch calls.
	/// </summary>
	public static long				m_lDownLoadTotalSize				= 0L;
	private static bool				m_bCheckDownLoadTotalSize			= false;

	/// <summary>
	/// The xml and scene pairs give separate ratios, so the current-file progress during totalXml
	/// and scene downloads runs across the whole group instead of one file.
	/// </summary>
	private static long				m_lXmlDownLoadSize					= 0L;
	private static long				m_lXmlDownLoadTotalSize				= 0L;

	private static long				m_lSceneDownLoadSize				= 0L;
	private static long				m_lSceneDownLoadTotalSize			= 0L;
	#endregion

	// Public Part ///////////////////////////////////////////////////////////
	#region public 함수
	public static void Init()
	{
		// Platforms not listed here keep the default eResources mode for both fields.
		switch(Application.platform)
		{
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
				eResourceMode	= eMode.eAssetbundle;
				eXMLResourceMode= eMode.eAssetbundle;
				break;

			case RuntimePlatform.IPhonePlayer:
				eResourceMode	= eMode.eAssetbundle;
				eXMLResourceMode= eMode.eAssetbundle;
				break;

			case RuntimePlatform.Android:
				eResourceMode = eMode.eAssetbundle;
				eXMLResourceMode = eMode.eAssetbundle;
				break;
		}

		// Paths are worked out only here, so a later change through the eResourceMode setter does
		// not move them. Init must run before DownLoadVersionPathXML, which otherwise works with
		// empty paths.
		PathSettingOfVersionPathXML();
	}

	private static void PathSettingOfVersionPathXML()
	{
		// In eResources mode, only RESOURCE_PATH and the streaming paths are set.
		switch (m_eResourceMode)
		{
			case eMode.eResources:
				{
					STREAMING_ASSETS_PATH_LANG = STREAMING_ASSETS_PATH = Application.streamingAssetsPath + "/";
					
					switch(Application.platform)
					{
						case RuntimePlatform.WindowsEditor:
						case RuntimePlatform.OSXEditor:
							RESOURCE_PATH = Application.temporaryCachePath + "/";
							break;

						case RuntimePlatform.Android:
							RESOURCE_PATH = CSingleton<CFileControl>.Instance.GetAndroidFilePath() + "/";
							break;

						default:
							RESOURCE_PATH = Application.persistentDataPath + "/";
							break;
							
					}
				}
				break;

			case eMode.eAssetbundle:
				{
					switch(Application.platform)	
					{
						case RuntimePlatform.WindowsEditor:
						case RuntimePlatform.OSXEditor:
							// In the editor everything lives under the project's "AssetBundle
							// Pack" folder. On devices it lives under the writable data path, and
							// Android takes that path from CFileControl.
							PREV_PATCH_PATH_XML	= Application.dataPath + "/AssetBundle Pack/prev_" + m_strFileName;
							PATCH_PATH_XML		= Application.dataPath + "/AssetBundle Pack/" + m_strFileName;
							RESOURCE_PATH		= Application.dataPath + "/AssetBundle Pack/";

							STREAMING_ASSETS_PATH_LANG	= STREAMING_ASSETS_PATH
								= Application.dataPath + "/AssetBundle Pack/Assets/StreamingAssets/";
							break;

						case RuntimePlatform.IPhonePlayer:
							PREV_PATCH_PATH_XML = Application.persistentDataPath + "/prev_" + m_strFileName;
							PATCH_PATH_XML		= Application.persistentDataPath + "/" + m_strFileName;
							RESOURCE_PATH		= Application.persistentDataPath + "/";

							STREAMING_ASSETS_PATH_LANG	= STREAMING_ASSETS_PATH
								= Application.persistentDataPath + "/Assets/StreamingAssets/";
							break;

						case RuntimePlatform.Android:
							PREV_PATCH_PATH_XML = CSingleton<CFileControl>.Instance.GetAndroidFilePath() + "/prev_" + m_strFileName;
							PATCH_PATH_XML		= CSingleton<CFileControl>.Instance.GetAndroidFilePath() + "/" + m_strFileName;
							RESOURCE_PATH		= CSingleton<CFileControl>.Instance.GetAndroidFilePath() + "/";

							STREAMING_ASSETS_PATH_LANG	= STREAMING_ASSETS_PATH
								= CSingleton<CFileControl>.Instance.GetAndroidFilePath() + "/Assets/StreamingAssets/";
							break;

						default:
							PREV_PATCH_PATH_XML = Application.persistentDataPath + "/prev_" + m_strFileName;
							PATCH_PATH_XML		= Application.persistentDataPath + "/" + m_strFileName;
							RESOURCE_PATH		= Application.persistentDataPath + "/";

							STREAMING_ASSETS_PATH_LANG	= STREAMING_ASSETS_PATH
								= Application.persistentDataPath + "/Assets/StreamingAssets/";
							break;
					}
				}
				break;
		}
	}

	public static UnityEngine.Object Load(string pathGetFile)
	{
		// Defaults to GameObject, so prefab lookups can pass just the path.
		return Load(pathGetFile, typeof(GameObject));
	}

	public static UnityEngine.Object Load(string pathGetFile, Type systemTypeInstance)
	{
		// A null or empty path returns null without touching the cache, Resources or any bundle.
		if(pathGetFile == null)	
			return null;

		if(pathGetFile == string.Empty)
			return null;
			
		UnityEngine.Object objectReturn = null;

		// The cache is keyed by path only. A second call with the same path but another type gets
		// the object cached by the first call.
		if(m_dicResourceFactory.ContainsKey(pathGetFile))
		{
			objectReturn = m_dicResourceFactory[pathGetFile];
		}
		else
		{
			// Shaders are looked up by name with Shader.Find rather than by Resources path, which
			// lets AddAssetBundle rebind material shaders through this method.
			if(systemTypeInstance == typeof(Shader))
			{
				objectReturn = Shader.Find(pathGetFile);
			}
			else
			{
				switch (m_eResourceMode)
				{
					case eMode.eResources:
						objectReturn = Resources.Load(pathGetFile, systemTypeInstance);
						break;

					case eMode.eAssetbundle:
						// Resources is tried first even in bundle mode. Only a miss there sends
						// the lookup to the bundle, which CheckPrefabInvalid may load from disk
						// first.
						objectReturn = Resources.Load(pathGetFile, systemTypeInstance);
						if (objectReturn == null)
						{
							// Returns the bundle key, or an empty string when no patch entry or
							// file exists. The asset inside the bundle is then looked up by the
							// last path segment.
							string strKey = ResourceSwitcher.CheckPrefabInvalid(pathGetFile);
							string strFileName = Path.GetFileName(pathGetFile);

							if (m_dicAssetBundle.ContainsKey(strKey))
							{
								AssetBundle assetBundle = m_dicAssetBundle[strKey];
								objectReturn = assetBundle.LoadAsset(strFileName, systemTypeInstance);
							}
						}
						break;
				}
			}

			// Only hits are cached, so a miss is searched again on the next call, which picks up
			// bundles downloaded in between.
			if(objectReturn != null)
			{
				m_dicResourceFactory.Add(pathGetFile, objectReturn);
			}
		}

		return objectReturn;
	}

	private static bool LoadAssetBundlePass(string pathGetFile)
	{
		// True only when the path maps to a patch entry whose build version equals the current
		// version code.
		ResourceSwitcher.stUpdateInfo eUpdateInfo = ResourceSwitcher.GetPrefabUpdateInfo(pathGetFile);

		if (!string.IsNullOrEmpty(eUpdateInfo.strKey))
		{
			if (eUpdateInfo.iBuildVersion == ResourceSwitcher.GetCurrentVersionCode())
				return true;
		}

		return false;
	}

	public static void ClearResourceFactory()
	{
		List<string> lstDelet = new List<string>();

		// Keys are gathered first because removing from a Dictionary while enumerating its keys
		// throws. Shader entries stay, since AddAssetBundle relies on them to rebind materials.
		foreach (string strKey in m_dicResourceFactory.Keys)
		{
			if (m_dicResourceFactory[strKey].GetType() != typeof(Shader))
			{
				lstDelet.Add(strKey);
			}
		}

		for (int i = 0; i < lstDelet.Count; ++i)
		{
			m_dicResourceFactory[lstDelet[i]] = null;
			m_dicResourceFactory.Remove(lstDelet[i]);
		}

		lstDelet.Clear();
		lstDelet = null;
	}

	public static UnityEngine.Object Load(string path, string getFile, Type systemTypeInstance)
	{
		// Leading and trailing slashes are trimmed so exactly one separator joins the parts. For
		// example, "/UI/Popup/" and "Button" become "UI/Popup/Button".
		path = path.TrimEnd(new char[] { '/' });
		path = path.TrimStart(new char[] { '/' });

		return Load(path + "/" + getFile, systemTypeInstance);
	}

	public static void Unload(string path, bool bAllObjects)
	{
		// Does nothing when no bundle is stored under this key, so the unused-asset sweep and
		// garbage collection run only when something was unloaded.
		if (m_dicAssetBundle.ContainsKey(path))
		{
			AssetBundle assetBundle = m_dicAssetBundle[path];
			assetBundle.Unload(bAllObjects);
			m_dicAssetBundle.Remove(path);

			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}

	public static void UnloadTarget(string strScene, bool bAllObjects)
	{
		List<string> lstDeleteKey = new List<string>();
		foreach (string strKey in m_dicAssetBundle.Keys)
		{
			if (m_dicAssetBundle.ContainsKey(strKey))
			{
				// Matches by substring: "Town" selects keys such as "Town" and "Scene/Town01".
				// Removal waits until after the loop because changing the Dictionary during
				// enumeration throws.
				if (strKey.Contains(strScene))
				{
					lstDeleteKey.Add(strKey);

					AssetBundle pAssetBundle = m_dicAssetBundle[strKey];
					pAssetBundle.Unload(bAllObjects);
					pAssetBundle = null;
				}
			}
		}

		for (int i = 0; i < lstDeleteKey.Count; ++i)
		{
			m_dicAssetBundle.Remove(lstDeleteKey[i]);
		}
		lstDeleteKey.Clear();

		// Runs even when no key matched.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public static void UnloadAll(bool bAllObjects)
	{
		foreach(string strKey in m_dicAssetBundle.Keys)
		{
			if(m_dicAssetBundle.ContainsKey(strKey))
			{
				AssetBundle assetBundle = m_dicAssetBundle[strKey];
				assetBundle.Unload(bAllObjects);
				assetBundle = null;
			}
		}
		// Every bundle has been unloaded in the loop, so clearing the table afterwards leaves no
		// entries pointing at unloaded bundles.
		m_dicAssetBundle.Clear();

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public static IEnumerator DownloadAndCacheVersion (string in_BundleURL, int in_version)
	{
	    // The Unity cache cannot be used until Caching.ready. The bundle is stored in the cache
	    // under this URL and version, but it is not registered in m_dicAssetBundle.
	    while( !Caching.ready )
	        yield return null;

	    using (WWW www = WWW.LoadFromCacheOrDownload(in_BundleURL, in_version))
	    {
	        yield return www;
	        if (www.error != null)
	        {
	        }
	    }
	}

	public static void ClearCacheAssetBundle()
	{
		Caching.CleanCache();
	}

	public static void CurrentAssetBundleCachingInfo()
	{
		foreach(ResourceSwitcher.stUpdateInfo.e_Type eUpdateInfoType in m_dicUpdateInfo.Keys)
		{
			if(	  eUpdateInfoType != ResourceSwitcher.stUpdateInfo.e_Type.patch
				&&eUpdateInfoType != ResourceSwitcher.stUpdateInfo.e_Type.scene)
			{
				continue;
			}

			foreach(string strKey in m_dicUpdateInfo[eUpdateInfoType].Keys)
			{
				stUpdateInfo eUpdateInfo = m_dicUpdateInfo[eUpdateInfoType][strKey];

				if(eUpdateInfo.eCashing == ResourceSwitcher.e_Cashing.cashing)
				{
					// Uses the same URL form, address plus "/" plus addressName, and the same
					// iVersion as the cached branch of DownloadPatch, so the check looks up the
					// same cache entry.
					if(Caching.IsVersionCached(m_strAddress + "/" + eUpdateInfo.strAddressName, eUpdateInfo.iVersion))
					{
					}
				}
			}
		}
	}

	public static void PrintAllAssetBundleInfo(string strPath)
	{
		if (m_dicAssetBundle.ContainsKey(strPath))
		{
			AssetBundle pAssetBundle = m_dicAssetBundle[strPath];
			UnityEngine.Object[] objs = pAssetBundle.LoadAllAssets();

			foreach (UnityEngine.Object o in objs)
			{
				if (o.GetType() == typeof(GameObject))
				{
				}
			}
		}
		else
		{
		}
	}

	public static void LoadDefaultSettingXML()
	{
		// Each entry is added only if it is missing, so repeated calls keep earlier values,
		// including ones changed through GetDefaultSetting.
		if(!m_dicDefaultAccessServer.ContainsKey("patch"))
		{
			DefaultSetting info = new DefaultSetting();
			
			info.url		= CDefine.PATCH_SERVER_URL;
			info.port		= 0;
			info.addInfo_1	= "0_patch_android";

			m_dicDefaultAccessServer.Add("patch", info);
		}

		if(!m_dicDefaultAccessServer.ContainsKey("version"))
		{
			DefaultSetting info = new DefaultSetting();
			
			info.url		= CDefine.VERSION_SERVER_ADDRESS;
			info.port		= CDefine.VERSION_SERVER_PORT;
			info.addInfo_1	= "";

			m_dicDefaultAccessServer.Add("version", info);
		}

		if(!m_dicDefaultAccessServer.ContainsKey("chat"))
		{
			DefaultSetting info = new DefaultSetting();
			
			info.url		= CDefine.CHAT_SERVER_ADDRESS;
			info.port		= CDefine.CHAT_SERVER_PORT;
			info.addInfo_1	= string.Empty;

			m_dicDefaultAccessServer.Add("chat", info);
		}

		m_bLoadDefaultSetting = true;
	}

	public static IEnumerator DownLoadVersionPathXML()
	{
		m_bVersionFailed = false;

		DefaultSetting vinfo = null;
		// With url U, addInfo_1 "0_patch_android" and version code 206: port 0 gives
		// "U/0_patch_android/version206", and port 8080 gives "U:8080/0_patch_android/version206".
		// Without a "patch" entry, m_strAddress keeps its previous value.
		if (m_dicDefaultAccessServer.TryGetValue("patch", out vinfo))
		{
			// 서버 위치 정하기. //
			if (vinfo.port == 0)
				m_strAddress = vinfo.url + "/" + vinfo.addInfo_1 + "/version" + GetCurrentVersionCode();
			else
				m_strAddress = vinfo.url + ":" + vinfo.port + "/"  + vinfo.addInfo_1 + "/version" + GetCurrentVersionCode();
		}

		bool bSamePatchFile = false;
		if (File.Exists(PATCH_PATH_XML))
		{
			FileStream pFileStream = File.OpenRead(PATCH_PATH_XML);
			// A local file whose length equals PATCH_FILE_SIZE is taken as current and is not
			// downloaded. Copying it over the previous file makes both lists equal, so no entry
			// counts as version-changed.
			if (pFileStream.Length == PATCH_FILE_SIZE)
			{
				bSamePatchFile = true;

				File.Copy(PATCH_PATH_XML, PREV_PATCH_PATH_XML, true);
			}
			pFileStream.Close();
		}
			
		if (!bSamePatchFile)
		{
			// The old previous file is deleted first because File.Move below throws if its
			// destination already exists.
			if (File.Exists(PREV_PATCH_PATH_XML))
			{
				File.Delete(PREV_PATCH_PATH_XML);
			}

			// An empty file is deleted so that it cannot become the previous list.
			if (File.Exists(PATCH_PATH_XML))
			{
				FileStream file = File.OpenRead(PATCH_PATH_XML);
				if(file.Length == 0)
				{
					File.Delete(PATCH_PATH_XML);
				}

				file.Close();
			}

			m_strChekFileName = m_strFileName;
			// Progress is clamped to 1 each frame so that any UI reading fChekProgress never goes
			// past full.
			using (WWW wwwUrl = new WWW(m_strAddress + "/" + m_strFileName))
			{
				while (!wwwUrl.isDone)
				{
					yield return null;

					m_fChekProgress = wwwUrl.progress;
					if (1.0f <= m_fChekProgress)
					{
						m_fChekProgress = 1.0f;
					}
				}

				// On failure nothing is written, but the lists are still parsed and
				// m_bVersionComplete is still set. Callers must check bVersionFailed as well as
				// bVersionComplete.
				if (wwwUrl.error != null)
				{
					m_bVersionFailed = true;
				}
				else
				{
					m_fChekProgress = 1.0f;

					if (!Directory.Exists(RESOURCE_PATH))
					{
						Directory.CreateDirectory(RESOURCE_PATH);
					}

					// The list being replaced becomes the previous list. CheckThisFileDownload
					// compares entry versions against it.
					if (File.Exists(PATCH_PATH_XML))
					{
						File.Move(PATCH_PATH_XML, PREV_PATCH_PATH_XML);
					}

					File.WriteAllBytes(PATCH_PATH_XML, wwwUrl.bytes);
				}
			}
		}

		// Runs on every path, including failure, so the tables are rebuilt from whichever files
		// are on disk.
		LoadVersionPathXML();

		m_bVersionComplete = true;
	}

	private static void LoadVersionPathXML()
	{
		// Both tables are rebuilt with an empty inner table for every category. That way later
		// indexers such as m_dicUpdateInfo[scene] do not throw when a category is missing from the
		// XML.
		m_dicPrevUpdateInfo.Clear();
		for (int i = 0; i < (int)stUpdateInfo.e_Type.max; ++i)
		{
			m_dicPrevUpdateInfo.Add((stUpdateInfo.e_Type)i, new Dictionary<string, stUpdateInfo>());
		}

		m_dicUpdateInfo.Clear();
		for (int i = 0; i < (int)stUpdateInfo.e_Type.max; ++i)
		{
			m_dicUpdateInfo.Add((stUpdateInfo.e_Type)i, new Dictionary<string, stUpdateInfo>());
		}

		if (File.Exists(PREV_PATCH_PATH_XML))
		{
			XmlDocument Xmldoc = new XmlDocument();
			try
			{
				// CBitcryptor is tried first, and any exception falls back to CEncryptor. Both
				// files use a key made from the fixed prefix and PATCH_PATH_XML's name without
				// extension ("VersionPath"), even when the prev_ file is being read.
				Stream s = new MemoryStream(CBitcryptor.DecryptFileToByte(PREV_PATCH_PATH_XML, "YOUR_KEY_PREFIX" + Path.GetFileNameWithoutExtension(PATCH_PATH_XML)));
				XmlReader reader = XmlReader.Create(s);
				Xmldoc.Load(reader);
			}
			catch
			{
				Stream s = new MemoryStream(CEncryptor.DecryptFileToByte(PREV_PATCH_PATH_XML, "YOUR_KEY_PREFIX" + Path.GetFileNameWithoutExtension(PATCH_PATH_XML)));
				XmlReader reader = XmlReader.Create(s);
				Xmldoc.Load(reader);
			}

			// The previous list is parsed first, so the current list's ResetPatchTime and build
			// version overwrite the previous list's values when it sets them.
			LoadVersionPath(Xmldoc, ref m_strResetPatchTime, ref m_iPrevVersion, ref m_dicPrevUpdateInfo);
		}
		
		if (File.Exists(PATCH_PATH_XML))
		{
			XmlDocument Xmldoc = new XmlDocument();
			try
			{
				Stream s = new MemoryStream(CBitcryptor.DecryptFileToByte(PATCH_PATH_XML, "YOUR_KEY_PREFIX" + Path.GetFileNameWithoutExtension(PATCH_PATH_XML)));
				XmlReader reader = XmlReader.Create(s);
				Xmldoc.Load(reader);
			}
			catch
			{
				Stream s = new MemoryStream(CEncryptor.DecryptFileToByte(PATCH_PATH_XML, "YOUR_KEY_PREFIX" + Path.GetFileNameWithoutExtension(PATCH_PATH_XML)));
				XmlReader reader = XmlReader.Create(s);
				Xmldoc.Load(reader);
			}

			LoadVersionPath(Xmldoc, ref m_strResetPatchTime, ref m_iVersion, ref m_dicUpdateInfo);
		}

		m_bLoadVersionPathXML = true;
	}

	public static void LoadVersionPath(	XmlDocument	Xmldoc,
										ref string	strResetPatchTime,
										ref int		iVersion,
										ref	Dictionary<stUpdateInfo.e_Type, Dictionary<string, stUpdateInfo>> dicUpdateInfo)
	{
		// Only direct children of the root element are read. Element names outside the version and
		// category names are ignored.
		XmlElement versionPath			= (XmlElement)Xmldoc.DocumentElement;
		XmlNodeList childNode			= versionPath.ChildNodes;
		
		for(int i = 0; i < childNode.Count; ++i)
		{
			switch(childNode[i].Name)
			{
				case "version":
				{
					XmlAttributeCollection attr = null;
					string strAttributeName		= string.Empty;

					attr = childNode[i].Attributes;
					
					strAttributeName = "version";
					// A "version" element without a non-empty version attribute is skipped
					// completely, including its buildVersion and ResetPatchTime.
					if(attr[strAttributeName] == null || attr[strAttributeName].Value == string.Empty)
					{
						continue;
					}

					strAttributeName = "buildVersion";
					if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
					{
						// Written straight to the static field rather than to a parameter.
						// int.Parse throws on non-numeric text, and that exception leaves this
						// method.
						m_iBuildVersion	= int.Parse(attr[strAttributeName].Value);
					}

					strAttributeName = "version";
					if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
					{
						iVersion = int.Parse(attr[strAttributeName].Value);
					}

					strAttributeName = "ResetPatchTime";
					if (attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
					{
						strResetPatchTime = attr[strAttributeName].Value;
					}
				}
				break;

				case "patch":
				case "scene":
				case "xml":
				case "file":
				case "totalXml":
				{
					XmlNodeList nodeList		= childNode[i].ChildNodes;
					XmlAttributeCollection attr = null;
					string strAttributeName		= string.Empty;
	
					for(int count = 0; count < nodeList.Count; ++count)
					{
						attr = nodeList[count].Attributes;

						strAttributeName = "version";
						if(attr[strAttributeName] == null || attr[strAttributeName].Value == string.Empty)
						{
							continue;
						}

						// Only child elements with a non-empty version attribute become entries.
						// String fields start empty instead of null, so an entry read here never
						// has a null strKey.
						stUpdateInfo eUpdateInfo = new stUpdateInfo
						{
							strKey				= string.Empty,
							strFileName			= string.Empty,
							strAddressName		= string.Empty,
							strCompleteName		= string.Empty,
							strLastWriteTime	= string.Empty,
						};
						{
							strAttributeName = "buildVersion";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.iBuildVersion = int.Parse(attr[strAttributeName].Value);
							}

							strAttributeName = "version";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.iVersion = int.Parse(attr[strAttributeName].Value);
							}

							strAttributeName = "key";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.strKey = attr[strAttributeName].Value;
							}

							strAttributeName = "fileName";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.strFileName = attr[strAttributeName].Value;
							}
							strAttributeName = "fileSize";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.lFileSize = long.Parse(attr[strAttributeName].Value);
							}

							strAttributeName = "addressName";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.strAddressName = attr[strAttributeName].Value;
							}
							strAttributeName = "addressSize";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.lAddressSize = long.Parse(attr[strAttributeName].Value);
							}

							strAttributeName = "completeName";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.strCompleteName = attr[strAttributeName].Value;
							}
							strAttributeName = "completeSize";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.lCompleteSize = long.Parse(attr[strAttributeName].Value);
							}

							strAttributeName = "time";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								eUpdateInfo.strLastWriteTime = attr[strAttributeName].Value;
							}

							strAttributeName = "cashing";
							if(attr[strAttributeName] != null && attr[strAttributeName].Value != string.Empty)
							{
								// Parsed as a byte and then cast, so "1" gives cashing and "0"
								// gives none. Other numbers up to 255 produce an unnamed e_Cashing
								// value, which CheckThisFileDownload and the download branches
								// treat as not cashing.
								eUpdateInfo.eCashing = (e_Cashing)byte.Parse(attr[strAttributeName].Value);
							}
						}
						eUpdateInfo.eType = stUpdateInfo.e_Type.patch;

						switch(childNode[i].Name)
						{
							case "patch": eUpdateInfo.eType = stUpdateInfo.e_Type.patch; break;
							case "scene": eUpdateInfo.eType = stUpdateInfo.e_Type.scene; break;
							case "xml": eUpdateInfo.eType = stUpdateInfo.e_Type.xml; break;
							case "file": eUpdateInfo.eType = stUpdateInfo.e_Type.file; break;
							case "totalXml": eUpdateInfo.eType = stUpdateInfo.e_Type.totalXml; break;
						}

						// Dictionary.Add throws on a duplicate key within the same category. Two
						// entries that both lack a "key" attribute collide on the empty string.
						dicUpdateInfo[eUpdateInfo.eType].Add(eUpdateInfo.strKey, eUpdateInfo);
					}
				}
				break;
			}
		}

		// Empties the caller's document. Setting the parameter to null affects only this local
		// reference.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	private static bool IsInsideResourcePath(string strRelativePath)
	{
		// Both paths are made absolute, and the base gets a trailing separator. With RESOURCE_PATH
		// "/data/", "a/b.zip" resolves to "/data/a/b.zip" and passes, while "../x.zip" resolves to
		// "/x.zip" and fails. "/data2/..." cannot pass as a prefix of "/data/".
		string strBase = Path.GetFullPath(string.IsNullOrEmpty(RESOURCE_PATH) ? "." : RESOURCE_PATH);
		if (!strBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			strBase += Path.DirectorySeparatorChar;
		}

		string strFullPath = Path.GetFullPath(RESOURCE_PATH + strRelativePath);
		// Ordinal comparison, so letter case must match exactly. With an empty RESOURCE_PATH, both
		// paths resolve against the current directory.
		return strFullPath.StartsWith(strBase, StringComparison.Ordinal);
	}

	private static bool CheckThisFileDownload(ResourceSwitcher.stUpdateInfo sUpdateInfo)
	{
		// Cached entries always count as needed, because the Unity cache itself decides whether
		// LoadFromCacheOrDownload has to fetch them.
		if(sUpdateInfo.eCashing == ResourceSwitcher.e_Cashing.cashing)
		{
			return true;
		}

		// Server xml파일이 체크
		{
			// Single xml entries other than language_table.xml are never downloaded one by one.
			// They only mark the normal or "/Map/" group as stale, by the same missing, size or
			// version tests used below, and then return false.
			if (sUpdateInfo.eType == ResourceSwitcher.stUpdateInfo.e_Type.xml &&
				sUpdateInfo.strKey != "language_table.xml")
			{
				FileInfo fi = new FileInfo(RESOURCE_PATH + sUpdateInfo.strCompleteName);

				if (!fi.Exists)
				{
					if (sUpdateInfo.strFileName.Contains("/Map/"))
						m_bMapXml = true;
					else
						m_bNormalXml = true;
				}
				else if (sUpdateInfo.lCompleteSize != fi.Length)
				{
					if (sUpdateInfo.strFileName.Contains("/Map/"))
						m_bMapXml = true;
					else
						m_bNormalXml = true;
				}

				if (m_dicPrevUpdateInfo.ContainsKey(sUpdateInfo.eType) &&
					m_dicPrevUpdateInfo[sUpdateInfo.eType].ContainsKey(sUpdateInfo.strKey))
				{
					if (m_dicPrevUpdateInfo[sUpdateInfo.eType][sUpdateInfo.strKey].iVersion != sUpdateInfo.iVersion)
					{
						if (sUpdateInfo.strFileName.Contains("/Map/"))
							m_bMapXml = true;
						else
							m_bNormalXml = true;
					}
				}
				return false;
			}

			// A totalXml archive is fetched when its group was marked stale. The xml entries must
			// therefore have been checked before this entry for the flags to have any effect. If
			// the group is not marked, the entry still goes through the general file checks below.
			if (sUpdateInfo.eType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
			{
				if (sUpdateInfo.strFileName.Contains("/Map/"))
				{
					if (m_bMapXml)
						return true;
				}
				else
				{
					if (m_bNormalXml)
						return true;
				}
			}
		}

		bool bType = true;
		// Scene entries built for an older version code are never fetched. Equal or newer ones go
		// through the file checks.
		if(sUpdateInfo.eType == stUpdateInfo.e_Type.scene)
		{
			if (sUpdateInfo.iBuildVersion < ResourceSwitcher.GetCurrentVersionCode())
				bType = false;
		}

		if(bType)
		{
			// Worked example: an entry with lCompleteSize 5000 and a local file of 4800 bytes
			// returns true. A file of the right size is fetched again only when the previous list
			// has this key with a different iVersion.
			FileInfo fi = new FileInfo(RESOURCE_PATH + sUpdateInfo.strCompleteName);

			if(!fi.Exists)
			{
				return true;
			}
			else if(sUpdateInfo.lCompleteSize != fi.Length)
			{
				return true;
			}
			else if(m_dicPrevUpdateInfo.ContainsKey(sUpdateInfo.eType) &&
					m_dicPrevUpdateInfo[sUpdateInfo.eType].ContainsKey(sUpdateInfo.strKey))
			{
				if(m_dicPrevUpdateInfo[sUpdateInfo.eType][sUpdateInfo.strKey].iVersion != sUpdateInfo.iVersion)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	public static IEnumerator DownloadPatch(ResourceSwitcher.stUpdateInfo.e_Type	eUpdateInfoType)
    {
		// Only the failure flag for the requested group is reset. The completion flag is set at
		// the end whether or not the downloads failed.
		if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
		{
			m_bXmlFailed = false;	
		}
		else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
		{
			m_bTotalXmlFailed = false;	
		}
		else
		{
			m_bPatchFailed = false;
		}
		
	    while (!Caching.ready)
	        yield return null;
		
		int iCheckCount			= 0;
		int	iCheckTotalCount	= 0;

		if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
		{
			if(m_dicUpdateInfo.ContainsKey(stUpdateInfo.e_Type.xml))
			{
				iCheckTotalCount += m_dicUpdateInfo[stUpdateInfo.e_Type.xml].Count;
			}
		}
		else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
		{
			if (m_dicUpdateInfo.ContainsKey(stUpdateInfo.e_Type.totalXml))
			{
				iCheckTotalCount += m_dicUpdateInfo[stUpdateInfo.e_Type.totalXml].Count;
			}
		}
		else
		{
			// 총 다운로드할 용량체크 //
			if(m_dicUpdateInfo.ContainsKey(stUpdateInfo.e_Type.patch))
			{
				iCheckTotalCount += m_dicUpdateInfo[stUpdateInfo.e_Type.patch].Count;
			}
			if(m_dicUpdateInfo.ContainsKey(stUpdateInfo.e_Type.scene))
			{
				iCheckTotalCount += m_dicUpdateInfo[stUpdateInfo.e_Type.scene].Count;
			}
		}
		
		// Runs only on the first call in a session, and covers every category except file,
		// whatever group was requested. Because it calls CheckThisFileDownload on the xml entries,
		// it also sets the xml stale flags before totalXml is ever requested.
		if(!m_bCheckDownLoadTotalSize)
		{
			m_bCheckDownLoadTotalSize = true;

			foreach(ResourceSwitcher.stUpdateInfo.e_Type eUpdateInfoTypePass in m_dicUpdateInfo.Keys)
			{
				if(eUpdateInfoTypePass == ResourceSwitcher.stUpdateInfo.e_Type.file)
				{
					continue;
				}

				foreach(string strAssetBundleKey in m_dicUpdateInfo[eUpdateInfoTypePass].Keys)
				{
					ResourceSwitcher.stUpdateInfo sUpdateInfo = m_dicUpdateInfo[eUpdateInfoTypePass][strAssetBundleKey];
					
					if(CheckThisFileDownload(sUpdateInfo) == false)
					{
						continue;
					}

					// xml entries add nothing here. Only patch, scene and totalXml archives count
					// towards the total, which matches what the success path adds to
					// m_lDownLoadSize.
					switch(sUpdateInfo.eType)
					{
						case ResourceSwitcher.stUpdateInfo.e_Type.patch:
						{
							m_lDownLoadTotalSize		+= sUpdateInfo.lAddressSize;
						}
						break;

						case ResourceSwitcher.stUpdateInfo.e_Type.scene:
						{
							m_lDownLoadTotalSize		+= sUpdateInfo.lAddressSize;

							// 스토리 //
							m_lSceneDownLoadTotalSize	+= sUpdateInfo.lAddressSize;
						}
						break;

						case ResourceSwitcher.stUpdateInfo.e_Type.totalXml:
						{
							m_lDownLoadTotalSize		+= sUpdateInfo.lAddressSize;

							// 전체 XmlSize //
							m_lXmlDownLoadTotalSize		+= sUpdateInfo.lAddressSize;
						}
						break;
					}
				}
			}
		}

		List<stUpdateInfo> lstDownloadFile = new List<stUpdateInfo>();
		foreach(stUpdateInfo.e_Type eUpdateInfoTypePass in m_dicUpdateInfo.Keys)
		{
			if(eUpdateInfoTypePass == ResourceSwitcher.stUpdateInfo.e_Type.file)
			{
				continue;
			}
			// xml and totalXml each take only their own category. patch takes patch and scene. A
			// scene or file argument matches none of these branches, so every category except file
			// is taken.
			if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
			{
				if (eUpdateInfoTypePass != ResourceSwitcher.stUpdateInfo.e_Type.xml)
					continue;
			}
			else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
			{
				if (eUpdateInfoTypePass != ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
					continue;
			}
			else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.patch)
			{
				if (eUpdateInfoTypePass != ResourceSwitcher.stUpdateInfo.e_Type.patch && eUpdateInfoTypePass != ResourceSwitcher.stUpdateInfo.e_Type.scene)
					continue;
			}

			foreach(string strAssetBundleKey in m_dicUpdateInfo[eUpdateInfoTypePass].Keys)
            {
				ResourceSwitcher.stUpdateInfo sUpdateInfo = m_dicUpdateInfo[eUpdateInfoTypePass][strAssetBundleKey];

				if(CheckThisFileDownload(sUpdateInfo) == false)
				{
					continue;
				}

				lstDownloadFile.Add(sUpdateInfo);
			}
		}

		long lDownLoadingSize = 0L;
		foreach(ResourceSwitcher.stUpdateInfo sUpdateInfo in lstDownloadFile)
        {
            string strAddressDirectoryName						= Path.GetDirectoryName(sUpdateInfo.strAddressName).Replace("\\", "/") + "/";
            string strAddressFileName							= Path.GetFileName(sUpdateInfo.strAddressName);
            string strAddressFileNameWithoutExtension			= Path.GetFileNameWithoutExtension(sUpdateInfo.strAddressName);
           
            string strDirectoryName								= Path.GetDirectoryName(sUpdateInfo.strFileName).Replace("\\", "/") + "/";
            string strFileName									= Path.GetFileName(sUpdateInfo.strFileName);
            string strExtension									= Path.GetExtension(sUpdateInfo.strFileName);

			m_strChekFileName = sUpdateInfo.strAddressName;

			float fCurrentDownLoadSize = 0.0f;
			if(sUpdateInfo.eCashing == e_Cashing.none)
			{
				// An entry whose archive or file name would resolve outside RESOURCE_PATH is not
				// fetched. It marks the group as failed and the loop moves on to the next entry.
				if (!IsInsideResourcePath(sUpdateInfo.strAddressName) || !IsInsideResourcePath(sUpdateInfo.strFileName))
				{
					if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
					{
						m_bXmlFailed = true;
					}
					else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
					{
						m_bTotalXmlFailed = true;
					}
					else
					{
						m_bPatchFailed = true;
					}
					continue;
				}
				using (WWW wwwUrl = new WWW(m_strAddress + "/" + sUpdateInfo.strAddressName))
				{
					while (!wwwUrl.isDone)
					{
						yield return null;
						
						// The file's share is estimated as its size times the WWW progress. For
						// example, a 2000-byte totalXml archive at 50% with 3000 of 10000 xml
						// bytes already done gives (3000 + 1000) / 10000 = 0.4.
						fCurrentDownLoadSize = sUpdateInfo.lAddressSize * wwwUrl.progress;
						if(sUpdateInfo.eType == stUpdateInfo.e_Type.totalXml)
						{
							m_fChekProgress = (m_lXmlDownLoadSize + fCurrentDownLoadSize) / m_lXmlDownLoadTotalSize;
						}
						else if(sUpdateInfo.eType ==  stUpdateInfo.e_Type.scene)
						{
							m_fChekProgress = (m_lSceneDownLoadSize + fCurrentDownLoadSize) / m_lSceneDownLoadTotalSize;
						}
						else
						{
							m_fChekProgress = wwwUrl.progress;
						}
						
						// Values from 0.99 upwards show as 100%, so the text reaches full before
						// the request finishes.
						if(0.99f <= m_fChekProgress)
						{
							m_fChekProgress = 1.0f;
						}
						m_strProgress = LANGUAGE_TABLE_HEAD_TEXT + "(" +  CDefine.FloorPoint(m_fChekProgress * 100f, 0f) + "%)";

						// Whole-session progress is measured against the one-time total from
						// m_lDownLoadTotalSize.
						m_fChekTotalProgress = (m_lDownLoadSize + fCurrentDownLoadSize)
												/ m_lDownLoadTotalSize;

						CPatchUI pPatchUI = CSingletonMono<CPatchUI>.Instance;
						if (pPatchUI != null)
						{
							pPatchUI.ProgressBar();
						}
					}

					// A failed entry marks its group as failed, and the loop carries on with the
					// remaining entries.
					if (wwwUrl.error != null)
					{
						if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
						{
							m_bXmlFailed = true;
						}
						else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
						{
							m_bTotalXmlFailed = true;
						}
						else
						{
							m_bPatchFailed = true;
						}
					}
                    else
                    {
					    // For totalXml and scene this uses the last in-loop estimate, because the
					    // group counters are not yet increased for this file. Everything else
					    // shows 1.
					    if(sUpdateInfo.eType == stUpdateInfo.e_Type.totalXml)
					    {
						    m_fChekProgress = (m_lXmlDownLoadSize + fCurrentDownLoadSize) / m_lXmlDownLoadTotalSize;
					    }
					    else if(sUpdateInfo.eType ==  stUpdateInfo.e_Type.scene)
					    {
						    m_fChekProgress = (m_lSceneDownLoadSize + fCurrentDownLoadSize) / m_lSceneDownLoadTotalSize;
					    }
					    else
					    {
						    m_fChekProgress = 1.0f;
					    }
					
					    if(1f <= m_fChekProgress)
					    {
						    m_fChekProgress = 1.0f;
						    m_strProgress = LANGUAGE_TABLE_HEAD_TEXT + "(100%)";
					    }
					    else
					    {
						    m_strProgress = LANGUAGE_TABLE_HEAD_TEXT + "(" + CDefine.FloorPoint(m_fChekProgress * 100f, 0f) + "%)";
					    }

					    // /////////////////////////////////////////////////////////////////////////////////
					    // 전체 진행상황을 체크하기위해서 추가되어진것들
					    switch(sUpdateInfo.eType)
					    {
						    case ResourceSwitcher.stUpdateInfo.e_Type.xml:
						    break;

						    case ResourceSwitcher.stUpdateInfo.e_Type.patch:
						    {
							    m_lDownLoadSize += sUpdateInfo.lAddressSize;
						    }
						    break;

						    case ResourceSwitcher.stUpdateInfo.e_Type.scene:
						    {
							    m_lDownLoadSize				+= sUpdateInfo.lAddressSize;
							    m_lSceneDownLoadSize		+= sUpdateInfo.lAddressSize;
						    }
						    break;

						    case ResourceSwitcher.stUpdateInfo.e_Type.totalXml:
						    {
							    m_lDownLoadSize				+= sUpdateInfo.lAddressSize;
							    m_lXmlDownLoadSize			+= sUpdateInfo.lAddressSize;
						    }
						    break;
					    }
					    // The completed sizes are added first, so this ratio counts only fully
					    // downloaded archives.
					    m_fChekTotalProgress = (float)m_lDownLoadSize/ (float)m_lDownLoadTotalSize;
					    // /////////////////////////////////////////////////////////////////////////////////
					    CPatchUI pPatchUI = CSingletonMono<CPatchUI>.Instance;
					    if (pPatchUI != null)
					    {
						    pPatchUI.ProgressBar();
					    }

					    if (!Directory.Exists(RESOURCE_PATH + strDirectoryName))
					    {
							Directory.CreateDirectory(RESOURCE_PATH + strDirectoryName);
					    }
						// The archive is written under its address name. It is then unzipped into
						// the directory of strFileName.
						File.WriteAllBytes(RESOURCE_PATH + sUpdateInfo.strAddressName, wwwUrl.bytes);

						// The unzip password is the fixed prefix plus strFileName's last segment,
						// so that field must match the name used when the archive was packed.
						CZipFile pZipFile = new CZipFile();
						pZipFile.strFilePath			= RESOURCE_PATH + strDirectoryName;
						pZipFile.strUnZipFileName		= strAddressFileName;
						pZipFile.strPassWord			= "YOUR_KEY_PREFIX" + strFileName;
						pZipFile.UnZipFile();
						pZipFile = null;


						// totalXml archives stay on disk after unzipping. Every other archive is
						// deleted once it has been unpacked.
						if (sUpdateInfo.eType != stUpdateInfo.e_Type.totalXml)
						{
							FileInfo fi = new FileInfo(RESOURCE_PATH + sUpdateInfo.strAddressName);
							if (fi.Exists)
							{
								fi.Delete();
							}
							fi = null;
						}
				    }
				}
			}
			else
			{
				// Cached bundles are kept by URL and iVersion, and the loaded bundle is registered
				// at once through AddAssetBundle. No file is written under RESOURCE_PATH.
				using (WWW wwwUrl = WWW.LoadFromCacheOrDownload(m_strAddress + "/" + sUpdateInfo.strAddressName, sUpdateInfo.iVersion))
				{
					while (!wwwUrl.isDone)
					{
						yield return null;

						m_fChekProgress = wwwUrl.progress;
					}

					if (wwwUrl.error != null)
					{
						if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
						{
							m_bXmlFailed = true;
						}
						else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
						{
							m_bTotalXmlFailed = true;
						}
						else
						{
							m_bPatchFailed = true;
						}
					}
                    else
                    {
					    AddAssetBundle(sUpdateInfo, wwwUrl.assetBundle);
				    }
				}
			}
		}

		// Signals the end of the run to pollers. Each group's failed flag must be read alongside
		// it.
		if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.xml)
		{
			m_bXmlComplete = true;
		}
		else if (eUpdateInfoType == ResourceSwitcher.stUpdateInfo.e_Type.totalXml)
		{
			m_bTotalXmlComplete = true;
		}
		else
		{
			m_bDownloadComplete = true;
		}
    }

	// SCENEINVALID 씬이 변경될때 데이터를 유효화 시킨다. //
	public static void CheckSceneInvalid(string strScene)
	{
		// This check passes after LoadVersionPathXML has run, which fills every category. Before
		// that the table is empty and the method returns here.
		if(!m_dicUpdateInfo.ContainsKey(ResourceSwitcher.stUpdateInfo.e_Type.scene))
		{
			return;
		}

		if (ResourceSwitcher.eResourceMode == ResourceSwitcher.eMode.eAssetbundle)
		{
			ResourceSwitcher.stUpdateInfo sUpdateInfo = ResourceSwitcher.GetSceneUpdateInfo(strScene);
			if (string.IsNullOrEmpty(sUpdateInfo.strKey))
			{
				return;
			}

			// Only scene entries built for exactly the current version code are loaded. Others
			// leave the scene without a bundle.
			if (sUpdateInfo.iBuildVersion != ResourceSwitcher.GetCurrentVersionCode())
				return;

			// Loads from disk only non-cached bundles that are not yet registered and whose
			// unpacked file exists. Cached scene bundles are registered by the download coroutines
			// instead.
			if (sUpdateInfo.eCashing == e_Cashing.none && !m_dicAssetBundle.ContainsKey(sUpdateInfo.strKey))
			{
				if (!System.IO.File.Exists(RESOURCE_PATH + sUpdateInfo.strCompleteName))
				{
					return;
				}
				AssetBundle assetBundle = AssetBundle.LoadFromFile(RESOURCE_PATH + sUpdateInfo.strCompleteName);

				AddAssetBundle(sUpdateInfo, assetBundle);
			}
		}
	}

	// PREFAB이 서버에서 다운받아 졌는가 체크 한다. //
    public static string CheckPrefabInvalid(string strPrefab)
    {
		if(!m_dicUpdateInfo.ContainsKey(ResourceSwitcher.stUpdateInfo.e_Type.patch))
		{
			return string.Empty;
		}
		
        if(ResourceSwitcher.eResourceMode == ResourceSwitcher.eMode.eAssetbundle)
        {
			ResourceSwitcher.stUpdateInfo sUpdateInfo = ResourceSwitcher.GetPrefabUpdateInfo(strPrefab);
			if(string.IsNullOrEmpty(sUpdateInfo.strKey))
			{
				return string.Empty;
			}
			
			// Unlike CheckSceneInvalid, there is no build-version check here. A cached entry
			// returns its key even when its bundle was never registered.
			if(sUpdateInfo.eCashing == e_Cashing.none && !m_dicAssetBundle.ContainsKey(sUpdateInfo.strKey))
			{
				if (!System.IO.File.Exists(RESOURCE_PATH + sUpdateInfo.strCompleteName))
				{
					return string.Empty;
				}
				AssetBundle assetBundle = AssetBundle.LoadFromFile(RESOURCE_PATH + sUpdateInfo.strCompleteName);
				
				AddAssetBundle(sUpdateInfo, assetBundle);
			}
			
			// The key is returned even if the bundle was already registered, so Load can look it
			// up in m_dicAssetBundle.
			return sUpdateInfo.strKey;
        }
        
        return string.Empty;
    }

	public static ResourceSwitcher.stUpdateInfo GetSceneUpdateInfo(string strScene)
	{
		// The indexer throws KeyNotFoundException if LoadVersionPathXML has not run yet, because
		// the outer table is then empty.
		if(m_dicUpdateInfo[ResourceSwitcher.stUpdateInfo.e_Type.scene].ContainsKey(strScene))
		{
			return m_dicUpdateInfo[ResourceSwitcher.stUpdateInfo.e_Type.scene][strScene];
		}

		return m_sUpdateInfo;
	}

	public static ResourceSwitcher.stUpdateInfo GetXmlUpdateInfo(string strXml)
	{
		if (m_dicUpdateInfo[stUpdateInfo.e_Type.xml].ContainsKey(strXml))
		{
			return m_dicUpdateInfo[stUpdateInfo.e_Type.xml][strXml];
		}

		return m_sUpdateInfo;
	}

	public static ResourceSwitcher.stUpdateInfo GetPrefabUpdateInfo(string strPrefab)
	{
		if(!m_dicUpdateInfo.ContainsKey(ResourceSwitcher.stUpdateInfo.e_Type.patch))
		{
			return m_sUpdateInfo;
		}

		// A path with no '/' returns the empty default entry.
		string[] strTemp = strPrefab.Split(new char[]{'/'});
		if (strTemp.Length < 2)
		{
			return m_sUpdateInfo;
		}
		
		string strKey = string.Empty;
		for(int i=0; i < strTemp.Length - 1; ++i)
		{
			strKey = strKey + strTemp[i] + "/";
		}
		// The key is the directory path followed by the last folder's name again.
		// "Prefab/Monster/Orc" becomes "Prefab/Monster/Monster", and "Monster/Orc" becomes
		// "Monster/Monster".
		strKey = strKey + strTemp[strTemp.Length - 2];

		if(m_dicUpdateInfo[ResourceSwitcher.stUpdateInfo.e_Type.patch].ContainsKey(strKey))
		{
			return m_dicUpdateInfo[ResourceSwitcher.stUpdateInfo.e_Type.patch][strKey];
		}
		
		return m_sUpdateInfo;
	}

	public static void AddAssetBundle(ResourceSwitcher.stUpdateInfo	sUpdateInfo, AssetBundle assetBundle)
	{
		// A failed load gives a null bundle, which is ignored without touching the table.
		if (assetBundle == null)
		{
			return;
		}

		// The first bundle stored for a key is kept. A later one is not stored, but its materials
		// are still processed below.
		if (!m_dicAssetBundle.ContainsKey(sUpdateInfo.strKey))
		{
			m_dicAssetBundle.Add(sUpdateInfo.strKey, assetBundle);
		}
        else
        {
        }

		// resource에서는 shader가 종속 되있지않아 따로 관리하도록하자
		if (sUpdateInfo.eType == stUpdateInfo.e_Type.patch)
        {
			// Each material's shader is swapped for the one found by name through Load. That
			// caches it in m_dicResourceFactory, where ClearResourceFactory leaves it alone.
			UnityEngine.Object[] materialObjects = assetBundle.LoadAllAssets(typeof(Material));
			foreach (Material m in materialObjects)
            {
				string shaderName = m.shader.name;
				Shader newShader = (Shader)Load(shaderName, typeof(Shader));

				if (newShader != null)
				{
					m.shader = newShader;
				}
				else
				{
					Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + m.name);
				}
			}
		}
	}

	public static IEnumerator DownLoadAssetBundleOnce(ResourceSwitcher.stUpdateInfo	sUpdateInfo)
    {
		m_bPatchFailed = false;
		// The done flag is cleared first. It becomes true only when nothing needs fetching or the
		// fetch succeeds, so failure leaves it false with m_bPatchFailed set.
		m_bDownLoadAssetBundleOnceOnce = false;
		
        while (!Caching.ready)
            yield return null;

		// Uses the same selection rules as DownloadPatch, but counts nothing towards the session
		// totals.
		if(CheckThisFileDownload(sUpdateInfo) == false)
		{
			m_bDownLoadAssetBundleOnceOnce = true;
		}
		else
		{
            string strAddressDirectoryName						= Path.GetDirectoryName(sUpdateInfo.strAddressName).Replace("\\", "/") + "/";
            string strAddressFileName							= Path.GetFileName(sUpdateInfo.strAddressName);
            string strAddressFileNameWithoutExtension			= Path.GetFileNameWithoutExtension(sUpdateInfo.strAddressName);
            
            string strDirectoryName								= Path.GetDirectoryName(sUpdateInfo.strFileName).Replace("\\", "/") + "/";
            string strFileName									= Path.GetFileName(sUpdateInfo.strFileName);
            string strExtension									= Path.GetExtension(sUpdateInfo.strFileName);
            
			m_strChekFileName = sUpdateInfo.strAddressName;

			// Checks the same bounds as DownloadPatch. A rejected non-cached entry fails without
			// any request.
			if(sUpdateInfo.eCashing == e_Cashing.none &&
				(!IsInsideResourcePath(sUpdateInfo.strAddressName) || !IsInsideResourcePath(sUpdateInfo.strFileName)))
			{
				m_bPatchFailed = true;
			}
			else if(sUpdateInfo.eCashing == e_Cashing.none)
			{
				// Progress is also passed to the loading UI when that UI exists.
				using (WWW wwwUrl = new WWW(m_strAddress + "/" + sUpdateInfo.strAddressName))
				{
					while (!wwwUrl.isDone)
					{
						yield return null;

						m_fChekProgress = wwwUrl.progress;
						if(1f <= m_fChekProgress)
						{
							m_fChekProgress = 1.0f;
						}

						CLoadingUI loadingUI = CSingletonMono<CLoadingUI>.Instance;
						if (loadingUI != null)
						{
							loadingUI.fMapDownLoadPercent = m_fChekProgress;
						}
					}

					if (wwwUrl.error != null)
					{
						m_bPatchFailed = true;
					}
                    else
                    {
						m_fChekProgress = 1.0f;

					    if (!Directory.Exists(RESOURCE_PATH + strDirectoryName))
					    {
							Directory.CreateDirectory(RESOURCE_PATH + strDirectoryName);
					    }
						File.WriteAllBytes(RESOURCE_PATH + sUpdateInfo.strAddressName, wwwUrl.bytes);

						CZipFile pZipFile = new CZipFile();
						pZipFile.strFilePath = RESOURCE_PATH + strDirectoryName;
						pZipFile.strUnZipFileName = strAddressFileName;
						pZipFile.strPassWord = "YOUR_KEY_PREFIX" + strFileName;
						pZipFile.UnZipFile();
						pZipFile = null;

						FileInfo fi = new FileInfo(RESOURCE_PATH + sUpdateInfo.strAddressName);
						if (fi.Exists)
						{
							fi.Delete();
						}
						fi = null;

						// The bundle is not registered here. CheckPrefabInvalid or
						// CheckSceneInvalid load it later from the unpacked file.
						m_bDownLoadAssetBundleOnceOnce = true;
				    }
				}
			}
			else
			{
				using (WWW wwwUrl = WWW.LoadFromCacheOrDownload(m_strAddress + "/" + sUpdateInfo.strAddressName, sUpdateInfo.iVersion))
				{
					while (!wwwUrl.isDone)
					{
						yield return null;

						m_fChekProgress = wwwUrl.progress;
						if(1f <= m_fChekProgress)
						{
							m_fChekProgress = 1.0f;
						}
					}

					if (wwwUrl.error != null)
					{
						m_bPatchFailed = true;
					}
                    else
                    {
						m_fChekProgress = 1.0f;

					    // Cached bundles are registered straight from the request, as in
					    // DownloadPatch.
					    AddAssetBundle(sUpdateInfo, wwwUrl.assetBundle);

						m_bDownLoadAssetBundleOnceOnce = true;
				    }
				}
			}
		}
    }

	#endregion

	#region 접근 함수
	/// <summary>
	/// The coroutines only ever set these completion flags to true, so the setters are the only way
	/// to clear them before another run.
	/// </summary>
	public static bool bVersionComplete
	{
		get { return m_bVersionComplete; }
		set { m_bVersionComplete = value; }
	}

	public static bool bXmlComplete
	{
		get { return m_bXmlComplete; }
		set { m_bXmlComplete = value; }
	}

	public static bool bTotalXmlComplete
	{
		get { return m_bTotalXmlComplete; }
		set { m_bTotalXmlComplete = value; }
	}

	public static bool bDownloadComplete
	{
		get { return m_bDownloadComplete; }
		set { m_bDownloadComplete = value; }
	}

	public static bool bDownLoadAssetBundleOnceOnce
	{
		get { return m_bDownLoadAssetBundleOnceOnce; }
		set { m_bDownLoadAssetBundleOnceOnce = value; }
	}

	public static string strProgress
	{
		get { return m_strProgress; }
	}

	public static string strChekFileName
	{
		get { return m_strChekFileName; }
	}

	public static float fChekProgress
	{
		get { return m_fChekProgress; }
	}

	public static float fChekTotalProgress
	{
		get { return m_fChekTotalProgress; }
	}

	public static bool bVersionFailed
	{
		get { return m_bVersionFailed; }
		set { m_bVersionFailed = value; }
	}
	public static bool bXmlFailed
	{
		get { return m_bXmlFailed; }
		set { m_bXmlFailed = value; }
	}

	public static bool bTotalXmlFailed
	{
		get { return m_bTotalXmlFailed; }
		set { m_bTotalXmlFailed = value; }
	}

	public static bool bPatchFailed
	{
		get { return m_bPatchFailed; }
		set { m_bPatchFailed = value; }
	}

	/// <summary>
	/// Returns null for any kind other than "patch", "version" or "chat" unless
	/// LoadDefaultSettingXML added it. Before that call it returns null for every kind.
	/// </summary>
	public static ResourceSwitcher.DefaultSetting GetDefaultSetting(string strServerKind)
	{
		if(m_dicDefaultAccessServer.ContainsKey(strServerKind))
		{
			return m_dicDefaultAccessServer[strServerKind];
		}

		return null;
	}

	public static string GetCurrentVersionName()
	{
		return CURRENT_VERSION_NAME;
	}

	public static void SetCurrentVersionName(string strVersion)
	{
		CURRENT_VERSION_NAME = strVersion;
	}

	public static string GetServerVersionName()
	{
		return SERVER_VERSION_NAME;
	}

	public static void SetServerVersionName(string strVersion)
	{
		SERVER_VERSION_NAME = strVersion;
	}

	/// <summary>
	/// Used in the patch address and in build-version checks. Changing it does not change
	/// m_strAddress until DownLoadVersionPathXML runs again.
	/// </summary>
	public static int GetCurrentVersionCode()
	{
		return CURRENT_VERSION_CODE;
	}

	public static void SetCurrentVersionCode(int iValue)
	{
		CURRENT_VERSION_CODE = iValue;
	}

	public static string GetPackageName()
	{
		return PACKAGE_NAME;
	}

	public static void SetPackageName(string strName)
	{
		PACKAGE_NAME = strName;
	}

	/// <summary>
	/// DownLoadVersionPathXML overwrites this whenever a "patch" default setting exists.
	/// </summary>
	public static void SetAddress(string strValue)
	{
		m_strAddress = strValue;
	}

	/// <summary>
	/// Changing the mode here does not recompute the paths, which only Init sets.
	/// </summary>
	public static ResourceSwitcher.eMode eResourceMode
	{
		get { return m_eResourceMode; }
		set { m_eResourceMode = value; }
	}

	public static ResourceSwitcher.eMode eXMLResourceMode
	{
		get { return m_eXMLResourceMode; }
		set { m_eXMLResourceMode = value; }
	}
	#endregion
}
