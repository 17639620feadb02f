/*
 * On Start, sets up the editor UI, then adds the sound editor child.
 */
using UnityEngine;

public class CSoundEditorUI : CUI
{
    // Method
    void Start( )
    {
        InitEditorUI();
        AddChildUI(CChildUI.EChildID.soundEditor);
    }
}
