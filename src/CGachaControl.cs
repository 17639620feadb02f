/*
 * Loads an encrypted gacha table from streaming assets into per-grade entries keyed by grade, then
 * answers price lookups from them. LoadFromFile is a coroutine. On Android in the WWW resource
 * mode, or on WSA platforms, it fetches the bytes through WWW; elsewhere it reads the file
 * directly. Both paths decrypt with CBitcryptor and parse into an XElement, which LoadItemTable
 * walks. GetGradePrice returns 0 for any grade that was not loaded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

public class CGachaControl : CControl
{
    /// <summary>
    /// Each value is stored offset by a CDefine constant: the setter stores constant plus value and
    /// the getter subtracts it. For example, setting iPrice to 500 stores ANTI_CHEAT_I + 500 and
    /// reads back 500. Fields that are never set read as 0.
    /// </summary>
    public class stCoreMix
    {
        byte m_btGrade = CDefine.ANTI_CHEAT_BT;
        float m_fPercent = CDefine.ANTI_CHEAT_F;
        int m_iPrice = CDefine.ANTI_CHEAT_I;

        public byte btGrade { get { return (byte)(m_btGrade - CDefine.ANTI_CHEAT_BT); } set { m_btGrade = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
        public float fPercent { get { return (m_fPercent - CDefine.ANTI_CHEAT_F); } set { m_fPercent = (CDefine.ANTI_CHEAT_F + value); } }
        public int iPrice { get { return (m_iPrice - CDefine.ANTI_CHEAT_I); } set { m_iPrice = (CDefine.ANTI_CHEAT_I + value); } }
    }

    // 데이터 관리
    private Dictionary<byte, stCoreMix> m_dicCoreMix = new Dictionary<byte, stCoreMix>();

    /// <summary>
    /// The setter replaces the whole dictionary rather than merging into it.
    /// </summary>
    public Dictionary<byte, stCoreMix> dicCoreMix { get { return m_dicCoreMix; } set { m_dicCoreMix = value; } }
    // 데이터 관리 END

    public CGachaControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {

    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        // Returns immediately once loading has completed, so repeated calls do not add entries.
        if (GetLoadFromFileComplete() == true)
            yield break;

        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "D2_gacha_table.lkt";

        // The key uses the name without its extension; Path.GetFileName below returns that name
        // unchanged.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.EXMLResourceMode.NEW_USE_BY_WWW)
            || Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86
            )
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;

                // A WWW error is only logged, and decryption still runs on whatever bytes were
                // returned.
                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error.ToString());

                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader r = XmlReader.Create(stream);
                Xmldoc = XElement.Load(r);
            }
        }
        else
        {
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader r = XmlReader.Create(stream);
            Xmldoc = XElement.Load(r);
        }

        if (Xmldoc != null)
        {
            LoadItemTable(Xmldoc);
        }

        // Completion is marked only after the table is filled. An exception above ends the
        // coroutine before this line runs.
        LoadFromFileComplete();
    }

    void LoadItemTable(XElement Xmldoc)
    {
        IEnumerable<XElement> elements = Xmldoc.Elements();
        foreach (var item in elements)
        {
            // Only children named 등급업 are read. Each of their children is one grade row whose
            // attributes fill one stCoreMix, and empty attributes are skipped so those fields read
            // 0.
            switch (item.Name.ToString())
            {
                case "등급업":
                    {
                        IEnumerable<XElement> elementsGrade = item.Elements();
                        foreach (var itemGrade in elementsGrade)
                        {
                            stCoreMix stData = new stCoreMix();

                            IEnumerable<XAttribute> attributes = itemGrade.Attributes();
                            foreach (var itemAttr in attributes)
                            {
                                if (string.IsNullOrEmpty(itemAttr.Value) == true) continue;

                                switch (itemAttr.Name.ToString())
                                {
                                    case "룬등급":
                                        stData.btGrade = byte.Parse(itemAttr.Value);
                                        break;
                                    case "등업시도율":
                                        // Invariant culture makes a value such as "0.5" parse with
                                        // a dot whatever the device locale is.
                                        stData.fPercent = float.Parse(itemAttr.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "룬합성비용골드":
                                        stData.iPrice = int.Parse(itemAttr.Value);
                                        break;
                                }
                            }

                            // The first row for a grade wins and later duplicates are ignored. A
                            // row without 룬등급 is stored under grade 0.
                            if (!dicCoreMix.ContainsKey(stData.btGrade))
                            {
                                dicCoreMix.Add(stData.btGrade, stData);
                            }
                                
                        }
                    }
                    break;
            }
        }

        // Clears the parsed tree once its values have been copied out.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update()
    {

    }

    // 새틀라이틑 합성 비용 설정
    public int GetGradePrice(byte btGrade)
    {
        // A missing grade returns 0 rather than throwing.
        if (m_dicCoreMix.ContainsKey(btGrade))
            return m_dicCoreMix[btGrade].iPrice;

        return 0;
    }
    // 새틀라이틑 합성 비용 설정 END
}
