/*
 * Lists the sound prefabs found in a folder under the project's data path, lets the user pick one,
 * and loads it as a live AudioSource into m_dicControl, keyed by its name. Play, stop, delete and
 * volume changes apply to every entry whose bSelected flag is set; clicks on a row toggle that
 * flag or the source's loop setting. Each handler changes m_dicControl and then restarts
 * InitScrollControlSound, which rebuilds the control grid and resets the slider from the selected
 * sources. Update repeats that rebuild about once a second. m_strSelectFile links the file list to
 * the load button, and saved scroll positions are reapplied after each rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CChildSoundEditorUI : CChildUI
{
    /// <summary>
    /// Time.time at or after which Update next rebuilds the control grid.
    /// </summary>
    private float m_fUpdateTime = 0f;
    private float m_fVolume = 0;
    /// <summary>
    /// True only while setVolumeAvg moves the slider itself.
    /// </summary>
    private bool m_bSyncSlider = false;

    UISlider m_slider;
    UIInput m_input;

    /// <summary>
    /// Loaded sources keyed by prefab name, the same string stored in strName; the key stops one
    /// prefab from being loaded twice.
    /// </summary>
    Dictionary<string, stControlSource> m_dicControl = new Dictionary<string, stControlSource>();

    public CChildSoundEditorUI()
    {

    }

    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    private Vector3 m_SelectlastPos = new Vector3(0f, 0f, 0f);
    private Vector3 m_ControlLastPos = new Vector3(0f, 0f, 0f);

    void Start()
    {
        string strIndex = "_soundeditor";

        string strName = "popup_sound_editor_set(Clone)" + strIndex;
        // The popup is registered as the sound editor's child only if its clone exists.
        GameObject goTarget = m_CUI.GetUI(strName) != null ? m_CUI.GetUI(strName).gameObject : null;
        if (goTarget != null)
        {
            m_CUI.SetPopupChildID(strName, EChildID.soundEditor);
        }

        m_slider = m_CUI.GetUI("sound_volume_slider" + strIndex).GetComponent<UISlider>();
        m_input = m_CUI.GetUI("ChatInput" + strIndex).GetComponent<UIInput>();

        EventDelegate.Add(m_input.onSubmit, OnSubmit);
        EventDelegate.Add(m_slider.onChange, SetChangeValue);

        // Handlers are bound by method name as a string, so renaming any EH_ method silently
        // detaches its button.
        m_CUI.EditButtonLinkScript("btt_load_sound" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("btt_load_sound" + strIndex, "EH_btn_load_file", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("btt_play_sound" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("btt_play_sound" + strIndex, "EH_btn_play_file", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("btt_stop_sound" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("btt_stop_sound" + strIndex, "EH_btn_stop_file", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("btt_delete_sound" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("btt_delete_sound" + strIndex, "EH_btn_delete_file", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("btt_save_sound" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("btt_save_sound" + strIndex, "EH_btn_save_file", UIButtonMessage.Trigger.OnClick);

        StartCoroutine(InitScrollSoundFile(0f));
    }

    IEnumerator InitScrollSoundFile(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_soundeditor";

        string strUIGrid = "sound_file_list_grid" + strIndex;

        if (m_CUI.GetUI(strUIGrid) == null)
        {
            yield break;
        }

        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        // The grid is emptied first, so when the folder is missing the list is left blank.
        m_CUI.UIReuseGridClearItem(strUIGrid, true);

        string strPath = Application.dataPath + "/Resources/Prefabs/zSound/";
        int iFile = 0;

        if (Directory.Exists(strPath))
        {
            DirectoryInfo di = new DirectoryInfo(strPath);
            FileInfo[] fi = di.GetFiles();

            for (int i = 0; i < fi.Length; i++)
            {
                if (!string.IsNullOrEmpty(fi[i].Name))
                {
                    // Any name containing ".meta" is skipped, and iFile is not advanced, so grid
                    // indexes stay contiguous over the kept files.
                    if (fi[i].Name.Contains(".meta"))
                    {
                        continue;
                    }

                    // The extension is removed because this name is later passed to
                    // Resources.Load, which takes paths without one.
                    string strSoundName = fi[i].Name.Replace(".prefab", string.Empty);

                    // The last argument marks the row that matches the current selection.
                    m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(iFile, strSoundName, m_CUI, strSoundName.Equals(m_strSelectFile)), false);

                    // Only the first iCellCount items get a cell object; the reuse grid refills
                    // those cells as the list scrolls.
                    if (iFile < iCellCount)
                    {
                        string strUIName = "element_select_sound_file(Clone)" + iFile;
                        if (m_CUI.GetUI(strUIName) == null)
                        {
                            UIReuseScrollViewCell uiReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, iFile);
                            m_CUI.AddDynamicUI(uiReuseScrollViewCell, strUIGrid, "" + iFile);
                            uiReuseScrollViewCell.SetIndex("" + iFile);
                        }
                    }

                    iFile++;
                }
            }
            string strLastPosName = "select_sound_panel" + strIndex;
            Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(strLastPosName);
            // x keeps the panel's current value while y is restored from the position saved before
            // the click, so the list stays where the user left it.
            v3LastPos.y = m_SelectlastPos.y;
            m_CUI.SetUIReuseScrollViewLastPos(strLastPosName, v3LastPos);

            m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
        }
    }

    IEnumerator InitScrollControlSound(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_soundeditor";

        string strUIGrid = "control_sound_grid" + strIndex;

        if (m_CUI.GetUI(strUIGrid) == null)
        {
            yield break;
        }

        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid, true);

        // Keys are copied to a list so index i addresses the same entry for both the cell data and
        // the cell.
        List<string> lstName = new List<string>(m_dicControl.Keys);

        for (int i = 0; i < lstName.Count; i++)
        {
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, m_dicControl[lstName[i]], m_CUI, null), false);

            if (i < iCellCount)
            {
                string strUIName = "element_control_sound_file(Clone)" + i;
                if (m_CUI.GetUI(strUIName) == null)
                {
                    UIReuseScrollViewCell uiReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
                    m_CUI.AddDynamicUI(uiReuseScrollViewCell, strUIGrid, "" + i);
                    uiReuseScrollViewCell.SetIndex("" + i);
                }
            }
        }

        string strLastPosName = "control_sound_panel" + strIndex;
        Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(strLastPosName);

        v3LastPos.y = m_ControlLastPos.y;

        m_CUI.SetUIReuseScrollViewLastPos(strLastPosName, v3LastPos);

        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

        // Each rebuild, including the one Update starts every second, resets the slider to the
        // selected sources' volume.
        setVolumeAvg();
    }

    void EH_btn_set_sound_loop(object data)
    {
        // data is the clicked GameObject; its name looks up the sound name stored for that row,
        // and a row with no data is ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        string strName = (string)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (!m_dicControl.ContainsKey(strName))
        {
            return;
        }

        stControlSource s = m_dicControl[strName];
        // The loop setting is flipped on the AudioSource component itself.
        s.asSource.loop = !s.asSource.loop;
        // The changed value is stored back under the same key before the grid is rebuilt from the
        // dictionary.
        m_dicControl[strName] = s;

        StartCoroutine(InitScrollControlSound(0.0f));
    }

    void EH_btn_control_sound_file(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        string strName = (string)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (!m_dicControl.ContainsKey(strName))
        {
            return;
        }

        stControlSource s = m_dicControl[strName];
        // Toggling bSelected adds or removes this source from what play, stop, delete and the
        // volume controls act on.
        s.bSelected = !s.bSelected;
        m_dicControl[strName] = s;

        StartCoroutine(InitScrollControlSound(0.0f));
    }

    void EH_btn_select_sound_file(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        string strName = (string)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_soundeditor";

        m_strSelectFile = strName;

        // The scroll position is saved before the rebuild so InitScrollSoundFile can restore its
        // y.
        m_SelectlastPos = m_CUI.GetUIReuseScrollViewLastPos("select_sound_panel" + strIndex);

        StartCoroutine(InitScrollSoundFile(0.0f));
    }

    private string m_strSelectFile = string.Empty;

    void EH_btn_load_file()
    {
        if (string.IsNullOrEmpty(m_strSelectFile))
        {
            return;
        }

        // A name already loaded is not instantiated again, which also keeps Add from throwing on a
        // duplicate key.
        if (m_dicControl.ContainsKey(m_strSelectFile))
        {
            return;
        }

        // Resources.Load returns null for a name it can't find, and Instantiate then throws.
        GameObject goSound = (GameObject)Instantiate(Resources.Load("Prefabs/zSound/" + m_strSelectFile));

        stControlSource s = new stControlSource();
        s.strName = m_strSelectFile;
        s.asSource = goSound.GetComponent<AudioSource>();
        // A newly loaded source starts selected, so play and volume apply to it at once.
        s.bSelected = true;
        s.obj = goSound;

        m_dicControl.Add(m_strSelectFile, s);

        StartCoroutine(InitScrollControlSound(0.0f));
    }

    void EH_btn_save_file()
    {
        string strPath = "Assets/Resources/Prefabs/zSound/";
        foreach (string strName in m_dicControl.Keys)
        {
            if (m_dicControl[strName].bSelected)
            {
                strPath += (strName + ".prefab");
            }
        }
    }

    void EH_btn_delete_file()
    {
        // Names are collected first because removing keys while enumerating the dictionary would
        // throw.
        List<string> lstName = new List<string>();
        foreach (string strName in m_dicControl.Keys)
        {
            if (m_dicControl[strName].bSelected)
            {
                lstName.Add(strName);
            }
        }

        for (int i = 0; i < lstName.Count; i++)
        {
            // The instantiated GameObject is destroyed with its entry, and with it the
            // AudioSource.
            UnityEngine.Object.Destroy(m_dicControl[lstName[i]].obj);
            m_dicControl.Remove(lstName[i]);
        }

        StartCoroutine(InitScrollControlSound(0.0f));
    }

    void EH_btn_play_file()
    {
        foreach (string strName in m_dicControl.Keys)
        {
            if (m_dicControl[strName].bSelected)
            {
                m_dicControl[strName].asSource.Play();
            }
        }

        StartCoroutine(InitScrollControlSound(0.0f));
    }

    void EH_btn_stop_file()
    {
        foreach (string strName in m_dicControl.Keys)
        {
            if (m_dicControl[strName].bSelected)
            {
                m_dicControl[strName].asSource.Stop();
            }
        }

        StartCoroutine(InitScrollControlSound(0.0f));
    }

    /// <summary>
    /// Averages the volume of the selected sources pairwise in enumeration order: volumes 1.0, 0.5
    /// and 0.0 give 1.0, then 0.75, then 0.375, so later sources weigh more than an arithmetic mean
    /// would.
    /// </summary>
    void setVolumeAvg()
    {
        string strIndex = "_soundeditor";
        bool bCheck = false;
        foreach (string strName in m_dicControl.Keys)
        {
            if (m_dicControl[strName].bSelected)
            {
                if (!bCheck)
                {
                    m_fVolume = m_dicControl[strName].asSource.volume;
                    bCheck = true;
                }
                else
                {
                    m_fVolume = (m_fVolume + m_dicControl[strName].asSource.volume) / 2;
                }
            }
        }

        // With nothing selected the slider drops to 0.
        if (!bCheck)
        {
            m_fVolume = 0f;
        }

        // Setting the slider here can raise its onChange, which runs SetChangeValue; the flag
        // keeps it from writing this averaged value back to the selected sources.
        m_bSyncSlider = true;
        m_slider.value = m_fVolume;
        m_bSyncSlider = false;
    }

    /// <summary>
    /// Applies the typed number to every selected source and the slider.
    /// </summary>
    public void OnSubmit()
    {
        string strIndex = "_soundeditor";

        if (m_input != null)
        {
            foreach (string strName in m_dicControl.Keys)
            {
                if (m_dicControl[strName].bSelected)
                {
                    // float.Parse throws on text that is not a number, and then neither the slider
                    // nor the label changes.
                    m_dicControl[strName].asSource.volume = float.Parse(m_input.value);
                }
            }

            // Setting the slider can run SetChangeValue, which writes the same value to the
            // selected sources again; the label line below then shows the typed text.
            m_slider.value = float.Parse(m_input.value);
            m_CUI.EditUILabelText("txt_sound_volume" + strIndex, m_input.value.ToString());
        }
    }

    public void SetChangeValue()
    {
        string strIndex = "_soundeditor";

        if (m_slider != null)
        {
            foreach (string strName in m_dicControl.Keys)
            {
                // While m_bSyncSlider is set, the loop writes nothing, so the averaged value shown
                // by setVolumeAvg does not overwrite each source's own volume.
                if (m_dicControl[strName].bSelected && !m_bSyncSlider)
                {
                    m_dicControl[strName].asSource.volume = m_slider.value;
                }
            }

            // The label follows the slider even during a sync.
            m_CUI.EditUILabelText("txt_sound_volume" + strIndex, m_slider.value.ToString());
        }
    }

    public override bool Escape()
    {
        return false;
    }

    void Update()
    {
        if (Time.time < m_fUpdateTime)
        {
            return;
        }

        // Moving the next time one second ahead caps rebuilds at about one per second.
        m_fUpdateTime = Time.time + 1.0f; // 1초마다 갱신 해준다.

        StartCoroutine(InitScrollControlSound(0.0f));
    }
}
