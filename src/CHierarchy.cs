/*
 * Holds the scene's camera and unit references and loads unit bodies by E_BODY slot. m_lstGameUnit
 * caches one object per slot, starting as null. The first LoadBody for a slot returns the assigned
 * obUnit object, or instantiates the prefab at "Prefabs/Player/" plus the slot name, and caches
 * it. Later calls return new clones of the cached object. NoneUnitDestroy destroys obUnit entries
 * whose slot was never loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class CHierarchy : MonoBehaviour
{
    public enum E_BODY
    {
        Unit01 = 0,

        Max
    }

    public Camera camMain;
    public Camera camSub;
    public Camera camUI;

    /// <summary>
    /// Sized by E_BODY.Max, so it currently holds one slot.
    /// </summary>
    public GameObject[] obUnit = new GameObject[(int)E_BODY.Max];
    public GameObject obSoundRoot;

    List<GameObject> m_lstGameUnit;

    void OnDestroy()
    {
        // Destroys every assigned unit object, then drops the array and the sound root.
        for (byte i = 0; i < obUnit.Length; ++i)
        {
            if (obUnit[i] != null)
            {
                Destroy(obUnit[i]);
                obUnit[i] = null;
            }
        }

        obUnit = null;

        Destroy(obSoundRoot);
    }

    void Awake()
    {
        // One null entry is added per slot so that indexing by E_BODY works before any load.
        m_lstGameUnit = new List<GameObject>();

        for (byte i = 0; i < (byte)E_BODY.Max; ++i)
        {
            GameObject pGameUnit = null;
            m_lstGameUnit.Add(pGameUnit);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void NoneUnitDestroy()
    {
        for (byte i = 0; i < (byte)obUnit.Length; ++i)
        {
            // A null cache entry means LoadBody never ran for that slot.
            if (m_lstGameUnit[i] == null)
            {
                Destroy(obUnit[i]);
                obUnit[i] = null;
            }
        }
    }

    /// <summary>
    /// Body 로드
    /// </summary>
    public GameObject LoadBody(E_BODY eBody, bool bCreateUnit)
    {
        // On the first call the base object is stored in the cache and returned itself, without
        // cloning.
        if (m_lstGameUnit[(byte)eBody] == null)
        {
            GameObject obGameUnit = obUnit[(byte)eBody];
            if (obGameUnit == null)
            {
                string strPath = "Prefabs/Player/" + eBody.ToString();
                Object pPrefab = ResourceSwitcher.Load(strPath, typeof(GameObject));
                obGameUnit = (GameObject)Instantiate(pPrefab);
            }

            return m_lstGameUnit[(byte)eBody] = obGameUnit;
        }
        else
        {
            // Later calls instantiate a fresh copy of the cached object.
            return (GameObject)Instantiate(m_lstGameUnit[(byte)eBody]);
        }
    }
}
