/*
 * Shows a job-info popup while a character-type button is held and removes it on release. The
 * press handler reads the integer stored for the button's OnPress trigger and looks up that
 * character. It creates and positions the popup only when none with the "ItemDetail" suffix
 * exists. It then refills the popup's sprite and labels on every press.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CUI : MonoBehaviour
{
	public void EH_btn_PressCharType(object data)
	{
        if(null == GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress))
        {
            return;
        }
        int uData = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        string sPopupUIName = "ItemDetail";
        if(null == GetUI("popup_job_info(Clone)" + sPopupUIName))
        {
            GameObject oGameUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_job_info"));
            AddDynamicUI(oGameUI.transform, "Anchor", sPopupUIName);
            AddPopupUI(oGameUI.name, CChildUI.EChildID.none);

            Vector3 vbtn_pos = GetGlobalPosition(((GameObject)data).name);
            SetGlobalPosition(oGameUI.name, vbtn_pos);
            Vector2 vSize = GetUIWidgetSize("job_info_back" + sPopupUIName);
            vbtn_pos = GetLocalPosition(oGameUI.name);
            // Raises the popup by half its height plus half the button sprite's height so their
            // edges meet; a 200-tall popup over a 60-tall sprite moves up 130.
            vbtn_pos.y += (vSize.y / 2.0f + ((GameObject)data).transform.GetComponentInChildren<UISprite>().localSize.y / 2.0f);
            SetLocalPosition(oGameUI.name, vbtn_pos);
            vbtn_pos = GetLocalPosition(oGameUI.name);
            // Keeps the popup's half-size inside the half-resolution bounds on each axis; only one
            // side per axis can be clamped.
            if (vbtn_pos.x - vSize.x / 2.0f < -CDefine.v2ResolutionHalf.x)
            {
                vbtn_pos.x = -CDefine.v2ResolutionHalf.x + vSize.x / 2.0f;
            }
            else if (vbtn_pos.x + vSize.x / 2.0f > CDefine.v2ResolutionHalf.x)
            {
                vbtn_pos.x = CDefine.v2ResolutionHalf.x - vSize.x / 2.0f;
            }
            if (vbtn_pos.y - vSize.y / 2.0f < -CDefine.v2ResolutionHalf.y)
            {
                vbtn_pos.y = -CDefine.v2ResolutionHalf.y + vSize.y / 2.0f;
            }
            else if (vbtn_pos.y + vSize.y / 2.0f > CDefine.v2ResolutionHalf.y)
            {
                vbtn_pos.y = CDefine.v2ResolutionHalf.y - vSize.y / 2.0f;
            }
            // These offsets come after clamping, so the popup can overhang an edge by up to 20.
            vbtn_pos.z = -2000;
            vbtn_pos.x += 20;
            vbtn_pos.y -= 20;

            SetLocalPosition(oGameUI.name, vbtn_pos);
        }
        CCharacterControl cCharacterControl = (CCharacterControl)CClient.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo stCharInfo = cCharacterControl.GetCharacterInfo(uData);
        // The enum value as a byte picks the sprite, so value 2 gives "job_mark02".
        EditUISprite("character_uitype" + sPopupUIName, "job_mark0" + ((byte)stCharInfo.eTankDeal).ToString());
        EditUILabelText("txt_job_info_name" + sPopupUIName, stCharInfo.iCodeTankDeal);
        // The text id is offset by the same enum value, giving one description per type.
        EditUILabelText("txt_job_info_content" + sPopupUIName, 30100025 + (int)stCharInfo.eTankDeal);
	}
	public void EH_btn_ReleaseCharType(object data)
	{
		RemovePopupUI("popup_job_info(Clone)", true);
    }
}
