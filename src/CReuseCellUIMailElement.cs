/*
 * Fills one row of the mail list from the stMailInfo held in the cell data. When btItemType is 0
 * the reward is an item: its type picks one of twelve image slots and supplies the icon, rarity
 * color and name code. Any other btItemType shows the cash image and takes the name code from a
 * shop price entry. The title label is chosen from a chain of fallbacks. The receive state, the
 * expiry date and special rules for the time pack and day packs then decide the date text and
 * whether the receive button is enabled. Last, the receive button is wired to CChildMailUI
 * together with the whole mail record.
 */
using UnityEngine;
using ScottGarland;
using System;


public class CReuseCellUIMailElement : UIReuseScrollViewCell
{
	public CReuseCellUIMailElement()
	{

	}

	/// <summary>
	/// Redraws the row from the last data passed to UpdateData(IReuseCellData).
	/// </summary>
	public override void UpdateData()
	{
		UpdateData(m_CellData);
	}

	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cell = CellData as CReuseCellData;
		
		if(cell == null)
			return;
		
		m_CellData = cell;
		int index = cell.Index;
		
		stMailInfo mailInfo = (stMailInfo)cell.data;
		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl advControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		CShopControl ShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		
		
		
		CUI uiClass = langControl.pUI;
		
		// strExt and nCodeName collect fallback title sources from the reward branch, and strExt
		// is only set for emblems.
		string strExt = string.Empty;
		
		int nCodeName = 0;
		
		// Reset first, so that only the etc and group branches can turn this parts icon back on.
		uiClass.ActiveUI(uiClass.SbString("reward_etc_equip_parts_set", GetIndex()), false);
		
		if(mailInfo.btItemType == 0)
		{
			CItem.e_Type type = ItemControl.GetItemType(mailInfo.iItemIndex);
			
			// Enables only the image slot whose number equals the item type's numeric value and
			// hides the rest.
			for(byte i = 0; i < 12; i++)
				uiClass.ActiveUI(uiClass.SbString("reward_image_", i, GetIndex()), i == (byte)type);
			
			uiClass.ActiveUI(uiClass.SbString("reward_image_cash", GetIndex()), false);
			
			// The grade badge is shown only for runes.
			uiClass.ActiveUI(uiClass.SbString("reward_grade", GetIndex()), type == CItem.e_Type.rune);
			
			uiClass.EditButtonLinkScript(uiClass.SbString("Btt_mail_element", GetIndex()), uiClass, UIButtonMessage.Trigger.OnPress);
			uiClass.EditButtonLinkFunction(uiClass.SbString("Btt_mail_element", GetIndex()), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			uiClass.SetUIData(uiClass.SbString("Btt_mail_element", GetIndex()), mailInfo.iItemIndex, UIButtonMessage.Trigger.OnPress);
			
			uiClass.EditButtonLinkScript(uiClass.SbString("Btt_mail_element", GetIndex()), uiClass, UIButtonMessage.Trigger.OnRelease);
			uiClass.EditButtonLinkFunction(uiClass.SbString("Btt_mail_element", GetIndex()), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			uiClass.SetUIData(uiClass.SbString("Btt_mail_element", GetIndex()), mailInfo.iItemIndex, UIButtonMessage.Trigger.OnRelease);

			// Day packs also hand the item count to the press handler through data3, converted
			// from BigInteger to int.
			if ( CDefine.IsDayPack(mailInfo.iItemIndex) )
				uiClass.SetUIData3(uiClass.SbString("Btt_mail_element", GetIndex()), BigInteger.ToInt32(mailInfo.iItemCount), UIButtonMessage.Trigger.OnPress);

			// Each case writes the icon into the image slot for its type and records the name
			// code. A type without a case leaves the icon unset and nCodeName at 0.
			switch(type)
			{
			case CItem.e_Type.rune:
				stRuneInfo runeInfo = ItemControl.GetRuneInfo(mailInfo.iItemIndex);
				uiClass.EditUISprite(uiClass.SbString("reward_image_0", GetIndex()), runeInfo.strIcon);
				// The badge sprite name is "rarity_" plus the grade number, so grade 3 gives
				// "rarity_3".
				uiClass.EditUISprite(uiClass.SbString("reward_grade", GetIndex()), uiClass.SbString("rarity_", (byte)runeInfo.eGrade));
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor((byte)runeInfo.eGrade));
				nCodeName = runeInfo.iCodeName;
				break;
			case CItem.e_Type.material:
				stMaterialInfo materialInfo = ItemControl.GetMaterialInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_1", GetIndex()), materialInfo.strIcon);
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor(materialInfo.btGrade));
				nCodeName = materialInfo.iCodeName;
				break;
			case CItem.e_Type.etc:
				stEtcInfo etcInfo = ItemControl.GetEtcInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_2", GetIndex()), etcInfo.strIcon);
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor(etcInfo.btGrade));

				nCodeName = etcInfo.iCodeName;
				// A non-empty strIcon2 turns the parts set on and gives it that sprite.
				uiClass.ActiveUI(uiClass.SbString("reward_etc_equip_parts_set", GetIndex()), !string.IsNullOrEmpty(etcInfo.strIcon2));
				if(!string.IsNullOrEmpty(etcInfo.strIcon2))
					uiClass.EditUISprite(uiClass.SbString("reward_etc_equip_parts", GetIndex()), etcInfo.strIcon2);
				break;
			case CItem.e_Type.part:
				stPartInfo partInfo = ItemControl.GetPartInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_3", GetIndex()), partInfo.strIcon);
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor(partInfo.btGrade));

				nCodeName = partInfo.iCodeName;
				break;
			case CItem.e_Type.relic:
				stRelicInfo relicInfo = ItemControl.GetRelicInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_4", GetIndex()), relicInfo.strIcon);
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor(relicInfo.btGrade));

				nCodeName = relicInfo.iCodeName;
				break;
			case CItem.e_Type.pet:
				stItemPetInfo petInfo = ItemControl.GetItemPetInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_10", GetIndex()), petInfo.strIcon);

				nCodeName = petInfo.iCodeName;
				break;
			case CItem.e_Type.character:
				stItemChaInfo cha = ItemControl.GetItemChaInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_5", GetIndex()), cha.strIcon);
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor(cha.btGrade));

				nCodeName = cha.iCodeName;
				break;
			case CItem.e_Type.skin:
				uiClass.ActiveUI(uiClass.SbString("reward_image_5", GetIndex()), true);
				stSkinInfo skin = ItemControl.GetSkinInfo(mailInfo.iItemIndex);
				
				uiClass.EditUISprite(uiClass.SbString("reward_image_5", GetIndex()), skin.strIcon);
				// Skins and emblems pass the fixed grade value 8 to GetMasteryColor instead of a
				// grade of their own.
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor((byte)8));
				nCodeName = skin.iCodeName;
				break;
			case CItem.e_Type.emblem:
				uiClass.ActiveUI(uiClass.SbString("reward_image_6", GetIndex()), true);
				cEmblem emblem = ItemControl.GetEmblem(mailInfo.iItemIndex);
				uiClass.EditUISprite(uiClass.SbString("reward_image_6", GetIndex()), emblem.strIcon);
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor((byte)8));
				nCodeName = emblem.iCodeName;
				// The emblem text, with "[value1]" replaced by the emblem count, becomes a later
				// title fallback.
				strExt = langControl.GetText(emblem.iCodeName);
				if(strExt.Contains("[value1]"))
					strExt = strExt.Replace("[value1]", emblem.lCount.ToString());
				break;	
			case CItem.e_Type.group:
				stGroupInfo groupInfo = ItemControl.GetGroupInfo(mailInfo.iItemIndex);
				
				// Searches slots 0 to 11 for the first one whose atlas holds the group icon and
				// shows the icon there. If no slot has it, no icon is set.
				for(byte i = 0; i < 12; i++)
				{
					if(uiClass.GetUISpriteDataAtlas(uiClass.SbString("reward_image_", i, GetIndex()), groupInfo.strIcon) != null)
					{
						uiClass.ActiveUI(uiClass.SbString("reward_image_", i, GetIndex()), true);
						uiClass.EditUISprite(uiClass.SbString("reward_image_", i, GetIndex()), groupInfo.strIcon);
						break;
					}
				}
				

				
				uiClass.SetColor(uiClass.SbString("reward_rarity", GetIndex()), advControl.GetMasteryColor(groupInfo.btGrade));
				
				nCodeName = groupInfo.iCodeName;
				uiClass.ActiveUI(uiClass.SbString("reward_etc_equip_parts_set", GetIndex()), !string.IsNullOrEmpty(groupInfo.strIcon2));
				if(!string.IsNullOrEmpty(groupInfo.strIcon2))
					uiClass.EditUISprite(uiClass.SbString("reward_etc_equip_parts", GetIndex()), groupInfo.strIcon2);
				break;
			}
		}
		else
		{
			// Rewards that are not items hide all twelve item slots and show only the cash image.
			for(byte i = 0; i < 12; i++)
				uiClass.ActiveUI(uiClass.SbString("reward_image_", i, GetIndex()), false);
			
			uiClass.ActiveUI(uiClass.SbString("reward_image_cash", GetIndex()), true);
			
			stShopPrice shopInfo = ShopControl.GetShopCash(mailInfo.iItemIndex);
			
			nCodeName = shopInfo.iCodeName;
		}

		// The title is chosen in this order: a "[rank]" title with a text code, then the title
		// plus the code text, then the code alone, then the title alone, then the emblem text,
		// then the reward's name code. In the first case, a title "3[rank]" with code text
		// containing "[value]" yields that text with "[value]" replaced by "3".
		if ( !string.IsNullOrEmpty(mailInfo.strTitle) && mailInfo.strTitle.Contains("[rank]") && mailInfo.iTitle > 0)
		{
			uiClass.EditUILabelText(uiClass.SbString("txt_mail", GetIndex()), uiClass.SbString(langControl.GetText(mailInfo.iTitle).Replace("[value]", mailInfo.strTitle.Replace("[rank]", string.Empty))));
		}
		else if(mailInfo.iTitle > 0 && !string.IsNullOrEmpty(mailInfo.strTitle))
		{
			uiClass.EditUILabelText(uiClass.SbString("txt_mail", GetIndex()), uiClass.SbString(mailInfo.strTitle, " ", langControl.GetText(mailInfo.iTitle)));
		}
		else if(mailInfo.iTitle > 0)
		{	
			uiClass.EditUILabelText(uiClass.SbString("txt_mail", GetIndex()), mailInfo.iTitle);
		}
		else if(!string.IsNullOrEmpty(mailInfo.strTitle))
		{
			uiClass.EditUILabelText(uiClass.SbString("txt_mail", GetIndex()), mailInfo.strTitle);
		}
		else if(!string.IsNullOrEmpty(strExt))
		{
			uiClass.EditUILabelText(uiClass.SbString("txt_mail", GetIndex()), strExt);
		}
		else
		{	
			uiClass.EditUILabelText(uiClass.SbString("txt_mail", GetIndex()), nCodeName);
		}

		// The new marker shows until the mail is checked, and the received tag follows bReceive.
		uiClass.ActiveUI(uiClass.SbString("image_new", GetIndex()), !mailInfo.bCheck);
		uiClass.ActiveUI(uiClass.SbString("txt_receive", GetIndex()), mailInfo.bReceive);

		// Received mail shows its receive date and keeps the receive button disabled.
		if(mailInfo.bReceive)
		{
			uiClass.ActiveUI(uiClass.SbString("txt_date", GetIndex()), true);
			
			uiClass.EditUILabelText(uiClass.SbString("txt_date", GetIndex()), uiClass.SbString(langControl.GetText(30900009), " : ", mailInfo.dtReceiveDate.ToString()));

			uiClass.SetUIButtonEnabled(uiClass.SbString("Btt_get_ok", GetIndex()), false);
			uiClass.ActiveUI(uiClass.SbString("txt_mail_time", GetIndex()), false);
		}
		else
		{
			uiClass.ActiveUI(uiClass.SbString("txt_mail_time", GetIndex()), false);
			DateTime dtEndDate = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
			DateTime dtEndDate2 = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

			int compareDate = 0;

			// bServerTime2 chooses which server clock the end date is compared against. The
			// remaining-time label shows only while the end date is still later, and GetLimitDate
			// receives the same flag.
			if(mailInfo.bServerTime2)
				compareDate = DateTime.Compare(mailInfo.dtEndDate, dtEndDate2);
			else
				compareDate = DateTime.Compare(mailInfo.dtEndDate, dtEndDate);

			if(compareDate > 0)
			{
				uiClass.ActiveUI(uiClass.SbString("txt_date", GetIndex()), true);
				uiClass.EditUILabelText(uiClass.SbString("txt_date", GetIndex()), uiClass.GetLimitDate(mailInfo.dtEndDate, mailInfo.bServerTime2));
			}
			else
			{
				uiClass.ActiveUI(uiClass.SbString("txt_date", GetIndex()), false);
			}

			if(mailInfo.iItemIndex == 410001) //time pack
			{
				CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;

				// Both limit timers are in seconds, and their sum drives both the watch count and
				// the timer text.
				int timeAdd = user.LimitAdTime3();

				// A negative first timer counts as zero before the second timer is added.
				if(timeAdd < 0)
				{
					timeAdd = 0;
				}

				timeAdd += user.LimitAdTime5();
				
				int leftCount = 0;
				
				if(timeAdd > 10800) //3*3600 보다 더 높다면 오버임
				{
				}
				else
				{
					// Within 0 to 10800 seconds, leftCount runs from 4 down to 1. A total of 0
					// gives 3 + 1 = 4, 1 to 3600 gives 3, 3601 to 7200 gives 2, and 7201 to 10800
					// gives 1. Above 10800 it stays 0.
					leftCount = 4 - ((timeAdd == 0 ? 0 : timeAdd - 1) / 3600) - 1;

					if(timeAdd == 0)
						leftCount += 1;
				}
				
				bool isUltraBoost = user.GetBoostTime(stLiveItem.e_LiveType.ultra_pack) > 0;
				// The button is enabled only while watches are left and no ultra pack boost is
				// running.
				bool isEnabled = leftCount > 0 && !isUltraBoost;
				
				uiClass.SetUIButtonEnabled(uiClass.SbString("Btt_get_ok", GetIndex()), isEnabled);

				uiClass.ActiveUI(uiClass.SbString("txt_mail_time", GetIndex()), true);

				if(isUltraBoost)
				{
					uiClass.EditUILabelText(uiClass.SbString("txt_mail_time", GetIndex()), langControl.GetText(32101036).Replace("[value]", langControl.GetText(32202081)));
				}
				else
				{
					// Minutes and seconds are padded to at least two digits, so 125 seconds shows
					// "02:05" and 10800 shows "180:00".
					string strMin = (timeAdd / 60).ToString();
					if(strMin.Length == 1)
						strMin = "0" + strMin;
					
					string strSec = (timeAdd % 60).ToString();
					if(strSec.Length == 1)
						strSec = "0" + strSec;
					
					string strLeftWatchCount = uiClass.SbString("(", leftCount, "/", 4, langControl.GetText(10010741), ")");
					
					// The timer follows the count, after a color tag, only when time remains.
					if(timeAdd > 0)
						uiClass.EditUILabelText(uiClass.SbString("txt_mail_time", GetIndex()), uiClass.SbString(strLeftWatchCount, " [FFFF00FF]", strMin, ":", strSec));
					else
						uiClass.EditUILabelText(uiClass.SbString("txt_mail_time", GetIndex()), strLeftWatchCount);
				}
				
			}
			else if ( CDefine.IsDayPack(mailInfo.iItemIndex) )
			{
				CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;

				// Only item 440003 is blocked while an ultra pack boost is active. Other day packs
				// follow !bReceive, which is true on this path, so their button is enabled.
				if ( mailInfo.iItemIndex == 440003 && user.GetBoostTime(stLiveItem.e_LiveType.ultra_pack) > 0 )
				{
					uiClass.SetUIButtonEnabled(uiClass.SbString("Btt_get_ok", GetIndex()), false);
					uiClass.ActiveUI(uiClass.SbString("txt_mail_time", GetIndex()), true);
					uiClass.EditUILabelText(uiClass.SbString("txt_mail_time", GetIndex()), langControl.GetText(32101036).Replace("[value]", langControl.GetText(32202081)));
				}
				else
					uiClass.SetUIButtonEnabled(uiClass.SbString("Btt_get_ok", GetIndex()), !mailInfo.bReceive);
			}
			else
			{
				uiClass.SetUIButtonEnabled(uiClass.SbString("Btt_get_ok", GetIndex()), !mailInfo.bReceive);
			}
		}

		// Only counts above 1 are shown. Item 899994 is formatted with InsertAlphabet, and pets
		// show the count minus one as a level, so count 5 shows "4 lv". Everything else is
		// formatted with InsertComma.
		if(mailInfo.iItemCount > 1)
		{
			uiClass.ActiveUI(uiClass.SbString("reward_count", GetIndex()), true);

			if ( mailInfo.iItemIndex == 899994 )
			{
				uiClass.EditUILabelText(uiClass.SbString("reward_count", GetIndex()), uiClass.SbString("x", uiClass.InsertAlphabet(mailInfo.iItemCount.ToString())));
			}
			else if(ItemControl.GetItemType(mailInfo.iItemIndex) == CItem.e_Type.pet)
			{
				uiClass.EditUILabelText(uiClass.SbString("reward_count", GetIndex()), uiClass.SbString((mailInfo.iItemCount - 1).ToString(), " lv"));
			}
			else
			{
				uiClass.EditUILabelText(uiClass.SbString("reward_count", GetIndex()), uiClass.SbString("x", uiClass.InsertComma(mailInfo.iItemCount.ToString())));
			}
		}
		else
		{
			uiClass.ActiveUI(uiClass.SbString("reward_count", GetIndex()), false);
		}

		if ( CDefine.IsDayPack(mailInfo.iItemIndex) )
		{
			// The pack_mix prefab is instantiated under reward_image_2 only when no widget named
			// "pack_mix(Clone)" plus the row index exists yet, so a row builds it once.
			if ( uiClass.GetUI(uiClass.SbString("pack_mix(Clone)", GetIndex())) == null )
			{
				GameObject go = (GameObject) Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));

				uiClass.AddDynamicUI(go.transform, uiClass.SbString("reward_image_2", GetIndex()), uiClass.SbString(GetIndex()));
			}

			uiClass.ActiveUI(uiClass.SbString("pack_mix(Clone)", GetIndex()), false, true);
			uiClass.ActiveUI(uiClass.SbString("pack_mix(Clone)", GetIndex()), true, false);

			// The pack_set_ entry named after this item index is turned on.
			uiClass.ActiveUI(uiClass.SbString("pack_set_", mailInfo.iItemIndex.ToString(), GetIndex()), true, true);

			uiClass.EditScale(uiClass.SbString("pack_mix(Clone)", GetIndex()), 0.65f);

			// Day packs hide the count even if the block above showed it.
			uiClass.ActiveUI(uiClass.SbString("reward_count", GetIndex()), false);
		}
		else if ( uiClass.GetUI(uiClass.SbString("pack_mix(Clone)", GetIndex())) != null )
		{
			// A row that built the pack clone earlier hides it for any mail that is not a day
			// pack.
			uiClass.ActiveUI(uiClass.SbString("pack_mix(Clone)", GetIndex()), false, true);
		}

		// The receive handler on CChildMailUI gets the whole stMailInfo through data.
		uiClass.EditButtonLinkScript(uiClass.SbString("Btt_get_ok", GetIndex()), CSingletonMono<CChildMailUI>.Instance, UIButtonMessage.Trigger.OnClick );
		uiClass.EditButtonLinkFunction(uiClass.SbString("Btt_get_ok", GetIndex()), "EH_btn_receive_item", UIButtonMessage.Trigger.OnClick );
		uiClass.SetUIData(uiClass.SbString("Btt_get_ok", GetIndex()), mailInfo, UIButtonMessage.Trigger.OnClick );
	}
}
