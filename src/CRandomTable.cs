/*
 * Builds a fixed table of 10000 numbers in 0..2999 from seed 3000, so each index gives the same
 * value in every run, and keeps one System.Random per type, seeded from the tick count plus the
 * type. CreateSeed drops those generators, and each type gets a fresh one on its next use.
 */
using System.Collections;
using System.Collections.Generic;

// 정해진 난수표(0..2999)와 종류별 난수열
public class CRandomTable
{
    public enum e_Type
    {
        monster_hitted_skill0 = 200,
    }

    const int TABLE_SIZE = 10000;
    const int TABLE_MAX = 3000;

    int[] m_arrTable;
    int m_iSeed;
    Dictionary<int, System.Random> m_dicRandom = new Dictionary<int, System.Random>();
    bool m_bLoad;

    // 난수표는 고정 시드로 만들어 어느 실행에서나 같은 번호가 같은 값을 준다
    public IEnumerator Init()
    {
        System.Random pTable = new System.Random(TABLE_MAX);
        m_arrTable = new int[TABLE_SIZE];
        for (int i = 0; i < TABLE_SIZE; i++)
            m_arrTable[i] = pTable.Next(TABLE_MAX);
        CreateSeed();
        m_bLoad = true;
        yield break;
    }

    public bool CompleteLoad()
    {
        return m_bLoad;
    }

    public void Update()
    {
    }

    // 종류별 난수열을 새 시드로 다시 시작
    public void CreateSeed()
    {
        m_iSeed = System.Environment.TickCount;
        m_dicRandom.Clear();
    }

    public int GetRandomNumber(int iIndex)
    {
        // A call before Init runs the whole Init body at once, since its single MoveNext reaches
        // yield break.
        if (m_arrTable == null) { IEnumerator e = Init(); e.MoveNext(); }
        // Any int maps into the table: -1 % 10000 is -1, shifted to 9999.
        int i = iIndex % TABLE_SIZE;
        return m_arrTable[i < 0 ? i + TABLE_SIZE : i];
    }

    System.Random Random(int iType)
    {
        System.Random pRandom;
        if (!m_dicRandom.TryGetValue(iType, out pRandom))
        {
            pRandom = new System.Random(m_iSeed + iType);
            m_dicRandom.Add(iType, pRandom);
        }
        return pRandom;
    }

    // iMin 이상 iMax 미만
    public int GetRandom(int iType, int iMin, int iMax)
    {
        // With iMax not above iMin this returns iMin without touching the type's generator.
        return iMax <= iMin ? iMin : Random(iType).Next(iMin, iMax);
    }

    public float GetRandom(int iType, float fMin, float fMax)
    {
        return fMin + (float)Random(iType).NextDouble() * (fMax - fMin);
    }

    // 종류를 enum 으로 주는 호출 (CManager.e_Random 등)
    public float GetRandom(System.Enum eType, float fMin, float fMax)
    {
        return GetRandom(System.Convert.ToInt32(eType), fMin, fMax);
    }
}
