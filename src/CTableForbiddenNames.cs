/*
 * Loads forbidden words, lower-cased, and PvP names from an encrypted XML table in streaming
 * assets; when the file is absent both lists stay empty and loading still counts as complete. Name
 * checks lower-case the text too and match each word as a substring.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Table
{
    // 금지어 표 (forbidden_names_table): <word text=""/> 는 이름에 못 쓰는 말, <pvpname text=""/> 는 PvP 봇 이름
    public class CTableForbiddenNames
    {
        List<string> m_lstWord = new List<string>();
        List<string> m_lstPvpName = new List<string>();
        bool m_bLoad;

        public IEnumerator LoadFromFile()
        {
            string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "forbidden_names_table.lkt";
            if (File.Exists(strFilePath))
            {
                byte[] bytes = CBitcryptor.DecryptFileToByte(strFilePath, "calmetro" + Path.GetFileNameWithoutExtension(strFilePath));
                XElement xRoot = XElement.Load(XmlReader.Create(new MemoryStream(bytes)));
                foreach (XElement x in xRoot.Descendants("word")) m_lstWord.Add(((string)x.Attribute("text")).ToLower());
                foreach (XElement x in xRoot.Descendants("pvpname")) m_lstPvpName.Add((string)x.Attribute("text"));
            }
            m_bLoad = true;
            yield break;
        }

        public bool CompleteLoad()
        {
            return m_bLoad;
        }

        // 들어 있는 금지어 수 (첫 금지어를 돌려줌)
        public int CheckForibbdenNames(string strText, out string strWord)
        {
            strWord = string.Empty;
            int iCount = 0;
            string strLower = strText.ToLower();
            for (int i = 0; i < m_lstWord.Count; i++)
            {
                // Empty words are skipped, since every text contains the empty string. Example:
                // words "ab" and "bc" with "ABC" give 2 and strWord "ab", the first match in list
                // order.
                if (m_lstWord[i].Length == 0 || !strLower.Contains(m_lstWord[i])) continue;
                if (iCount++ == 0) strWord = m_lstWord[i];
            }
            return iCount;
        }

        public string GetPVPName()
        {
            // With no names loaded the fallback number runs from 1000 to 9999, as the int Range
            // excludes its max.
            if (m_lstPvpName.Count == 0) return "Hunter" + UnityEngine.Random.Range(1000, 10000);
            return m_lstPvpName[UnityEngine.Random.Range(0, m_lstPvpName.Count)];
        }
    }
}
