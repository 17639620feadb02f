/*
 * Wraps NGUI panels, grids, reusable grids, spring panels, textures, joysticks, buttons, scroll
 * views, sliders and particle systems behind calls addressed by a UI name, along with label
 * language refresh, string building, preview-character loading and purchase analytics. Nearly
 * every method first resolves the name through SetUI or a typed variant such as SetUIButton or
 * SetUIScrollView. When that fails it returns a neutral default such as 0, false, null or
 * Vector3.zero; otherwise it acts on the shared m_pComponent or typed field the lookup left
 * behind. Because those fields are shared across CUI, the coroutine variants wait their delay
 * first and only then resolve the name. BuySuccessProcess plays a sound, reports real-money sales
 * to Tapjoy, Facebook and Adjust when asked, and then hands off to BuyAfterProcess for rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using com.adjust.sdk;
using SimpleJSON;
using System.Linq;

public partial class CUI : MonoBehaviour 
{
	#region ParticleRenderQueue
	/// <summary>
	/// Sets every particle renderer under strTarget to the named widget's draw-call render queue
	/// plus iValue, so the particles sort relative to that widget. Example: a draw-call queue of
	/// 3000 and an iValue of 2 give each particle renderer queue 3002. Every retry waits fDelay
	/// again before it checks.
	/// </summary>
	public IEnumerator SetParticleRenderQ(float fDelay , string strUIName, GameObject strTarget, int iValue , int iCount = 0 )
	{
		yield return new WaitForSeconds(fDelay);

		if( SetUI(strUIName) == false )
			yield break;
		
		if( IsNGUIWidget(m_pComponent) == false )
			yield break;
		
		// iCount grows by one per retry, so the runs with iCount 0 through 10 reach the draw-call
		// check and the twelfth run (iCount 11) stops here. The name lookup and the widget check
		// still run before this guard.
		if( 10 < iCount )
			yield break;

		if( null == strTarget )
			yield break;
		
		// A null drawCall leaves no queue to copy yet, so a fresh coroutine retries after another
		// fDelay instead of this one looping.
		if( ((UIWidget)m_pComponent).drawCall == null )
		{	
			StartCoroutine(SetParticleRenderQ(fDelay, strUIName, strTarget, iValue, iCount + 1));
			yield break;
		}
		
		int irenderQueue = ((UIWidget)m_pComponent).drawCall.renderQueue;
		
		// The true argument includes inactive children, so particles that are switched on later
		// already carry the queue.
		ParticleSystem[] arrParticle = strTarget.GetComponentsInChildren<ParticleSystem>(true);
		ParticleSystem pParticle = null;
		for(int i=0; i<arrParticle.Length; ++i)
		{
			pParticle = arrParticle[i];
			// Reading Renderer.material gives each renderer its own material instance, so the
			// queue change stays on these renderers. Each particle object must carry a Renderer
			// for this line to work.
			pParticle.GetComponent<Renderer>().material.renderQueue = irenderQueue + iValue;
		}
	}

	/// <summary>
	/// Starts or stops the particle systems on the named element's own GameObject and, when bChild
	/// is true, on its whole hierarchy, inactive objects included.
	/// </summary>
	public void ActiveParticle(string strUIName , bool bEnable , bool bChild = false)
	{
		if( SetUI(strUIName) == false )
			return;
		
		ParticleSystem pParticle = null;
		
		ParticleSystem[] arrParticle = m_pComponent.GetComponents<ParticleSystem>();
		
		if( arrParticle != null && arrParticle.Length > 0 )
		{
			for(int i=0; i<arrParticle.Length; ++i)
			{
				pParticle = arrParticle[i];
				
				// On enable the renderer is shown first, then Clear drops leftover particles so
				// that Play restarts the effect from empty. On disable, emission stops before the
				// renderer is hidden.
				if( bEnable == true )				
				{
					pParticle.GetComponent<Renderer>().enabled = bEnable;
					pParticle.Clear();
					pParticle.Play();
				}
				else
				{
					pParticle.Stop();
					pParticle.GetComponent<Renderer>().enabled = bEnable;
				}
			}
		}

		// Without bChild, or when the element has no children, only the element's own particles
		// are touched.
		if( bChild == false )
			return;
		
		if( m_pComponent.transform.childCount == 0 )
			return;
		
		// GetComponentsInChildren also returns the element's own systems, so those go through the
		// same enable or disable step again here.
		arrParticle = m_pComponent.GetComponentsInChildren<ParticleSystem>(true);
		
		if( arrParticle == null || arrParticle.Length == 0 )
			return;
		
		for(int i=0; i<arrParticle.Length; ++i)
		{
			pParticle = arrParticle[i];
			
			if( bEnable == true )				
			{
				pParticle.GetComponent<Renderer>().enabled = bEnable;
				pParticle.Clear();
				pParticle.Play();
			}
			else
			{
				pParticle.Stop();
				pParticle.GetComponent<Renderer>().enabled = bEnable;
			}
		}
	}
	#endregion
	#region UIPanel
	/// <summary>
	/// The named element must be a UIPanel, or the direct cast throws InvalidCastException. The
	/// same holds for every typed cast in these wrappers.
	/// </summary>
	public void EditUIPanelAlpha(string strUIName , float fValue)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIPanel)m_pComponent).alpha = fValue;
	}
	
	public void EditUIPanelDepth(string strUIName , int iValue)
	{
		if( SetUI(strUIName) == false )
			return;

		((UIPanel)m_pComponent).depth = iValue;
	}
	#endregion
	#region UIGrid
	public int GetUIGridChildCount(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0;
		
		return ((UIGrid)m_pComponent).GetChildCount();
	}
	
	/// <summary>
	/// Sets the grid's sort flag and then calls Reposition straight away, so the flag takes effect
	/// within this call.
	/// </summary>
	public void SetUIGridSorted(string strUIName, bool bValue)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIGrid)m_pComponent).mSortReserve = bValue;
		((UIGrid)m_pComponent).Reposition();
	}
	
	/// <summary>
	/// Only raises the repositionNow flag and leaves the layout to the grid. SetUIGridSorted, by
	/// contrast, repositions at once.
	/// </summary>
	public void SetUIGridRepositionNow( string strUIName, bool bValue = true)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIGrid)m_pComponent).repositionNow = bValue;
	}
	
	public float GetUIGridCellWidth(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0f;
		
		return ((UIGrid)m_pComponent).cellWidth;
	}
	
	public float GetUIGridCellHeight(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0f;
		
		return ((UIGrid)m_pComponent).cellHeight;
	}
	#endregion
	#region UIReuseGrid
	public int GetUIReuseGridCellCount(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0;
		
		return ((UIReuseGrid)m_pComponent).GetCellCount();
	}

	/// <summary>
	/// Passes null to InitData, and UIReuseGrid decides how to treat the null argument.
	/// </summary>
	public void UIReuseGridInitData(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).InitData(null);
	}

	public void UIReuseGridSetSorted(string strUIName, bool bValue)
	{
		if( SetUI(strUIName) == false )
			return;
	}

	public void UIReuseGridSetRepositionNow( string strUIName, bool bValue)
	{
		if( SetUI(strUIName) == false )
			return;
	}

	public IReuseCellData UIReuseGridGetCellData(string strUIName, int iIndex)
	{
		if( SetUI(strUIName) == false )
			return null;
		
		return ((UIReuseGrid)m_pComponent).GetCellData(iIndex);
	}
	
	
	/// <summary>
	/// Finds the cell entry by its bound data object and sets its selection flag, and data with no
	/// entry is ignored. UIReuseGridEnableReuseCellData uses the same lookup for the enable flag.
	/// </summary>
	public void UIReuseGridSelectReuseCellData(string strUIName, System.Object data, bool bSelect)
	{
		if( SetUI(strUIName) == false )
			return;

		CReuseCellData pData = ((UIReuseGrid)m_pComponent).GetCellData(data);
		
		if( pData == null )
			return;
		
		pData.bSelect = bSelect;		
	}

	public void UIReuseGridEnableReuseCellData(string strUIName, System.Object data, bool bEnable)
	{
		if( SetUI(strUIName) == false )
			return;
		
		CReuseCellData pData = ((UIReuseGrid)m_pComponent).GetCellData(data);
		
		if( pData == null )
			return;
		
		pData.bEnable = bEnable;		
	}

	/// <summary>
	/// Returns null both when the name does not resolve and when GetUIReuseScrollViewCell finds no
	/// cell for the data.
	/// </summary>
	public GameObject UIReuseGridGetGameObjectReuseCellData(string strUIName, System.Object data)
	{
		if( SetUI(strUIName) == false )
			return null;

		UIReuseScrollViewCell pScrollViewCell = ((UIReuseGrid)m_pComponent).GetUIReuseScrollViewCell(data);
		
		if( pScrollViewCell == null )
			return null;
		
		return pScrollViewCell.gameObject;
	}

	/// <summary>
	/// Returns null when the name does not resolve but string.Empty when no cell is found for the
	/// data, so callers need to handle both results.
	/// </summary>
	public string UIReuseGridGetIndexReuseCellData(string strUIName, System.Object data)
	{
		if( SetUI(strUIName) == false )
			return null;

		UIReuseScrollViewCell pScrollViewCell = ((UIReuseGrid)m_pComponent).GetUIReuseScrollViewCell(data);
		
		if( pScrollViewCell == null )
			return string.Empty;
		
		return pScrollViewCell.GetIndex();
	}
	
	public UIReuseScrollViewCell UIReuseGridGetScrollViewCell(string strUIName, int iIndex)
	{
		if( SetUI(strUIName) == false )
			return null;
		
		return ((UIReuseGrid)m_pComponent).GetScrollViewCell(iIndex);
	}
	
	public UIReuseScrollViewCell UIReuseGridGetScrollViewCell(string strUIName, string strName)
	{
		if( SetUI(strUIName) == false )
			return null;
		
		return ((UIReuseGrid)m_pComponent).GetScrollViewCell(strName);
	}
	
	
	public int UIReuseGridMaxCellData(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0;
		
		return ((UIReuseGrid)m_pComponent).MaxCellData;
	}
	
	public float UIReuseGridGetCellWidth(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0f;
		
		return ((UIReuseGrid)m_pComponent).m_cellWidth;
	}
	
	public float UIReuseGridGetCellHeight(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0f;
		
		return ((UIReuseGrid)m_pComponent).m_cellHeight;
	}

	/// <summary>
	/// AddItem, InsertItem, RemoveItem and ClearItem pass the Update flag through unchanged. Add
	/// and Clear default it to true, while Insert and Remove require the caller to give it.
	/// </summary>
	public void UIReuseGridAddItem(string strUIName, IReuseCellData ListData, bool Update = true)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).AddItem(ListData, Update);
	}
	public void UIReuseGridInsertItem(string strUIName, int idx, IReuseCellData ListData, bool Update)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).InsertItem(idx, ListData, Update);
	}
	public void UIReuseGridRemoveItem(string strUIName, IReuseCellData ListData, bool Update)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).RemoveItem(ListData, Update);
	}
	
	public void UIReuseGridClearItem(string strUIName, bool Update = true)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).ClearItem(Update);
	}

	public void UIReuseGridUpdateAllCellData(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).UpdateAllCellData();
	}
	
	public void UIReuseGridAllValidate(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UIReuseGrid)m_pComponent).AllValidate();
	}
	#endregion
	#region SpringPanel
	/// <summary>
	/// Reports whether a SpringPanel on the panel's GameObject is enabled. It also returns false
	/// when the name does not resolve or the panel has no SpringPanel.
	/// </summary>
	public bool GetSpringPanelEnable(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return false;
		
		SpringPanel component = (SpringPanel)((UIPanel)m_pComponent).GetComponent( typeof(SpringPanel) );
		
		if( component == null )
			return false;
		
		return component.enabled;
	}
	#endregion

	public UITexture GetUITexture(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return null;
		
		return (UITexture)m_pComponent;
	}
	
	/// <summary>
	/// A null texture returns before the lookup, so the current texture stays in place.
	/// </summary>
	public void EditUITexture(string strUIName , Texture2D texture2d)
	{
		if( null == texture2d )
			return;
		
		if( SetUI(strUIName) == false )
			return;
		
		((UITexture)m_pComponent).mainTexture = texture2d;
	}

	/// <summary>
	/// Loads the texture by resource path through ResourceSwitcher on every call and assigns the
	/// result as the main texture.
	/// </summary>
	public void EditUITexture(string strUIName , string texture2d)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UITexture)m_pComponent).mainTexture = (Texture2D)ResourceSwitcher.Load(texture2d, typeof(Texture2D));
	}

	/// <summary>
	/// The joystick getters resolve through SetUIJoystick and return Vector2.zero or 0 when the
	/// name does not resolve.
	/// </summary>
	public Vector2 GetUIJoystickPosition(string strUIName)
	{
		if( SetUIJoystick(strUIName) == false )
			return Vector2.zero;
		
		return m_pUIJoystick.position;
	}

	public int GetUIJoystickTabCount(string strUIName)
	{
		if( SetUIJoystick(strUIName) == false )
			return 0;
		
		return m_pUIJoystick.tapCount;
	}

	public void SetUIButtonTweenTarget(string strUIName , GameObject go)
	{
		if( SetUIButton(strUIName) == false )
			return ;
		
		m_pUIButton.tweenTarget = go;
	}
	
	public bool GetUIButtonPressed(string strUIName)
	{
		if( SetUIButton(strUIName) == false )
			return false;
		
		return m_pUIButton.bPressed;
	}

	public void SetUIButtonPressed(string strUIName , bool bValue)
	{
		if( SetUIButton(strUIName) == false )
			return ;
		
		m_pUIButton.bPressed = bValue;
	}

	public float GetUIButtonPressedTime(string strUIName)
	{
		if( SetUIButton(strUIName) == false )
			return 0f;
		
		return m_pUIButton.fPressedTime;
	}
	
	public float GetUIButtonUnScaledPressedTime(string strUIName)
	{
		if( SetUIButton(strUIName) == false )
			return 0f;
		
		return m_pUIButton.fUnscaledPressedTime;
	}
	
	public bool GetUIButtonEnabled(string strUIName)
	{
		if( SetUIButton(strUIName) == false )
			return false;
		
		return m_pUIButton.isEnabled;
	}

	/// <summary>
	/// Enables or disables the button and, when bChild is true, every UIButton below it. It then
	/// recolours the element by name: enabling restores the original colour, and disabling applies
	/// the button's disabledColor.
	/// </summary>
	public void SetUIButtonEnabled(string strUIName , bool bValue , bool bChild = false)
	{
		if( SetUIButton(strUIName) == false )
			return ;
		
		m_pUIButton.isEnabled = bValue;
		
		if( bChild == true && m_pUIButton.transform.childCount > 0 )
		{
			// Collects every component, inactive ones included, and keeps those whose exact type
			// is UIButton. Subclasses fail the GetType comparison and are left alone, and the root
			// button is in this list as well.
			UnityEngine.Component[] components = m_pUIButton.GetComponentsInChildren<UnityEngine.Component>(true);
			
			for(int i=0; i<components.Length; ++i)
			{ 
				if( components[i].GetType() != typeof(UIButton) )
					continue;
				
				((UIButton)components[i]).isEnabled = bValue;
			}
		}
	
		// The recolour runs whether or not bChild is set.
		if( bValue == true )
		{
			RevertOriginalColor(strUIName ,true );
		}
		else
		{
			SetColor(strUIName, m_pUIButton.disabledColor, true);
		}
	}
	
	/// <summary>
	/// Forces isEnabled to false before UpdateColor(true), so the button ends up disabled and the
	/// colour refresh sees that disabled state.
	/// </summary>
	public void SetUIButtonUpdateColor(string strUIName)
	{
		if( SetUIButton(strUIName) == false )
			return ;

		m_pUIButton.isEnabled = false;
		m_pUIButton.UpdateColor(true);
	}
	
	/// <summary>
	/// The name is resolved only after the delay, so the scroll view is looked up as it stands at
	/// that time.
	/// </summary>
	public IEnumerator SetUIScrollViewLastPos(string strUIName , Vector3 v3Value , float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		
		// Vector3.zero is treated as "no stored position" and skipped, so a position exactly at
		// the origin is never restored through these setters.
		if( v3Value == Vector3.zero )
			yield break;
		
		if( SetUIScrollView(strUIName) == false )
			yield break;
		
		m_pUIScrollView.MoveAbsoluteUser(v3Value);
	}
	
	public void SetUIScrollViewLastPos(string strUIName , Vector3 v3Value)
	{
		if( v3Value == Vector3.zero )
			return;
		
		if( SetUIScrollView(strUIName) == false )
			return;
		
		m_pUIScrollView.MoveAbsoluteUser(v3Value);
	}
	
	/// <summary>
	/// Returns zero when the name does not resolve, and the matching setters then ignore that
	/// value.
	/// </summary>
	public Vector3 GetUIScrollViewLastPos(string strUIName)
	{
		if( SetUIScrollView(strUIName) == false )
			return Vector3.zero;
		
		return m_pUIScrollView.lastPos;
	}
	
	public void UIScrollViewRestrictWithinBoundsForce(string strUIName)
	{
		if( SetUIScrollView(strUIName) == false )
			return;
				
		m_pUIScrollView.RestrictWithinBoundsForce();
	}
	
	public IEnumerator UIScrollViewRestrictWithinBoundsForce(string strUIName , float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		
		if( SetUIScrollView(strUIName) == false )
			yield break;
		
		m_pUIScrollView.RestrictWithinBoundsForce();
	}
	
	/// <summary>
	/// Follows the same zero-skip rule as SetUIScrollViewLastPos, but for the reuse scroll view.
	/// </summary>
	public void SetUIReuseScrollViewLastPos(string strUIName , Vector3 v3Value)
	{		
		if( v3Value == Vector3.zero )
			return;
		
		if( SetUIReuseScrollView(strUIName) == false )
			return;

		m_pUIReuseScrollView.MoveAbsoluteUser(v3Value);
	}
	
	public Vector3 GetUIReuseScrollViewLastPos(string strUIName)
	{
		if( SetUIReuseScrollView(strUIName) == false )
			return Vector3.zero;
		
		return m_pUIReuseScrollView.lastPos;
	}
	
	public IEnumerator UIReuseScrollViewRestrictWithinBoundsForce(string strUIName , float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		
		if( SetUIReuseScrollView(strUIName) == false )
			yield break;
		
		m_pUIReuseScrollView.RestrictWithinBoundsForce();
	}

	/// <summary>
	/// The value is written straight to UISlider.value, whose range in NGUI is 0 to 1.
	/// </summary>
	public void EditUISliderValue(string strUIName , float fValue)
	{
		if( SetUI(strUIName) == false )
			return;
		
		((UISlider)m_pComponent).value = fValue;
	}
	
	public float GetUISliderValue(string strUIName)
	{
		if( SetUI(strUIName) == false )
			return 0;
		
		return ((UISlider)m_pComponent).value;
	}

	/// <summary>
	/// Walks every UILabel under the UI root, inactive ones included, and swaps in the
	/// language-table text for its languageCode.
	/// </summary>
	public void EditLanguageText()
	{
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

		UILabel[] arrLabel = m_goUIRoot.GetComponentsInChildren<UILabel>(true);

		// 언어테이블에 저장된 문구가 있다면 해당 문구로 변경 한다
		for(int i=0; i<arrLabel.Length; ++i)
		{
			string strText = pLanguageControl.GetText(arrLabel[i].languageCode);
			
			if( string.IsNullOrEmpty(strText) )
				continue;
			
			// A label already showing the table text is skipped, so its font is not set again
			// without need.
			if( arrLabel[i].text == strText )
				continue;
			
			// The font is switched before the text is assigned, so the new string is laid out with
			// the language font.
			pLanguageControl.SetLanFont(arrLabel[i].bitmapFont);
			arrLabel[i].text = strText;
		}
	}
	
	public void EditLanguageText( UnityEngine.Component component )
	{
		// Only an exact UILabel passes, so subclasses are ignored, and a null component throws on
		// GetType.
		if( component.GetType() != typeof( UILabel) )
			return;
		
	    UILabel pLabel = (UILabel ) component;
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

		// 언어테이블에 저장된 문구가 있다면 해당 문구로 변경 한다
		string strText = pLanguageControl.GetText(pLabel.languageCode);
		
		if( string.IsNullOrEmpty(strText) == true )
			return;

		if( pLabel.text == strText )
			return;
		
		pLanguageControl.SetLanFont(pLabel.bitmapFont);
		pLabel.text = strText;
	}

	/// <summary>
	/// Concatenates the arguments in the shared StringBuilder sb, which is emptied first on every
	/// call, even for null or empty input. Example: SbString("Lv.", 5) gives "Lv.5", and null
	/// elements append nothing.
	/// </summary>
	public string SbString(params object[] args)
	{
		sb.Remove(0 , sb.Length);
		
		if( null == args )
			return string.Empty;
		
		if( 0 == args.Length )
			return string.Empty;
		
		for(int i=0; i<args.Length; ++i)
		{
			sb.Append(args[i]);
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// After fDelay, builds the current user's unit with the given character and skin, parents it
	/// under the named element at local origin, and scales it from the character table. It then
	/// hands the unit to the shop UI given as mono.
	/// </summary>
	public IEnumerator LoadCharacter(float fDelay , string strUI , int iCharacter , string strSkin , MonoBehaviour mono = null)
	{
		yield return new WaitForSeconds(fDelay);

		CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;

		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacter);
		CUnit pUnit = CGlobalUI.MakeUserUnit(this, CSingleton<CClient>.Instance.pUser, Vector3.zero, strSkin, iCharacter, 130f);
		
		// The unit is built before the target check, so when the target is missing its visual is
		// destroyed here rather than left in the scene.
		if( GetUI(strUI) == null )
		{
			CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
			pVisualManager.DestroyVisual(pUnit.pVisual.sVisualIndex);
			yield break;
		}

		// The unit is parented first and then its localPosition is zeroed, which places the model
		// exactly on the target element.
		pUnit.pVisual.pTransform.parent		= GetUI(strUI).gameObject.transform;
		pUnit.pVisual.pTransform.localPosition	= Vector3.zero;
		SetLocalScale(pUnit.pVisual.pGameObject.name, sCharacterInfo.fScale, pUnit.pVisual.pGameObject);
		// The receiver is picked by GameObject name, not by type, so any other name, or a null
		// mono, leaves the unit unreported.
		if( mono != null )
		{
			if(mono.name == "CChildShopCostumeUI")
			{	
				(mono as CChildShopCostumeUI).SetUnit(pUnit);
			}
			else if(mono.name == "CChildShopHeroUI")
			{
				(mono as CChildShopHeroUI).SetUnit(pUnit);
			}
		}
	}

	/// <summary>
	/// Plays the purchase sound and sends analytics only when bUseMoney is true. In every case it
	/// ends in BuyAfterProcess with the same arguments to grant rewards.
	/// </summary>
	public void BuySuccessProcess(stShopPrice sShopPrice, string strOrderNo, bool bUseMoney = false)
	{
		// 구매성공시 사운드출력
		CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
		pSoundControl.Play("fx_Get_item");

		if( bUseMoney )
		{					
			string strPriceMoneyKor = "";
			if (!string.IsNullOrEmpty(sShopPrice.strPriceMoneyKor))
			{
				// Keeps only digits and '.', dropping currency signs and thousands separators.
				// Example: "￦3,300" becomes "3300" and parses to 3300f, while text with neither
				// digits nor '.' leaves 0f.
				for (int i = 0; i < sShopPrice.strPriceMoneyKor.Length; i++)
				{
					//　숫자일시에만 String 붙힘
					if (sShopPrice.strPriceMoneyKor[i] == '1'
						|| sShopPrice.strPriceMoneyKor[i] == '2'
						|| sShopPrice.strPriceMoneyKor[i] == '3'
						|| sShopPrice.strPriceMoneyKor[i] == '4'
						|| sShopPrice.strPriceMoneyKor[i] == '5'
						|| sShopPrice.strPriceMoneyKor[i] == '6'
						|| sShopPrice.strPriceMoneyKor[i] == '7'
						|| sShopPrice.strPriceMoneyKor[i] == '8'
						|| sShopPrice.strPriceMoneyKor[i] == '9'
						|| sShopPrice.strPriceMoneyKor[i] == '0'
						|| sShopPrice.strPriceMoneyKor[i] == '.')
					{
						strPriceMoneyKor += sShopPrice.strPriceMoneyKor[i];
					}
				}
			}

			// This one amount feeds Tapjoy, Facebook, Adjust revenue and the TrackEvent value; for
			// TrackEvent the long cast cuts it to a whole number, so 1100.5 becomes 1100.
			float fPriceMoneyKor = 0f;
			if (!string.IsNullOrEmpty(strPriceMoneyKor))
			{
				fPriceMoneyKor = float.Parse(strPriceMoneyKor);
			}

			//Tapjoy 용 결재 발생시 Log 처리
			CSingletonMono<TapjoyManager>.newInstance.TrackPurchase(sShopPrice.strSkuCode, sShopPrice.strPriceCodeKor, fPriceMoneyKor, null);

			CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

			//facebook Log 처리
			if (FB.IsInitialized)
			{
				FB.AppEvents.LogPurchase(fPriceMoneyKor, sShopPrice.strPriceCodeKor, null);
			}

			// The generic IAP event carries the revenue and the order number as its transaction
			// id. It fires only when CDefine.GetAdjust returns a key for the category.
			string strCategory = "IAP";
			string strEvnetKey = CDefine.GetAdjust(strCategory);
			if (!string.IsNullOrEmpty(strEvnetKey))
			{
				//Adjust 이벤트 (액션이 발생한 곳)
				com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(strEvnetKey);
				adjustEvent.setRevenue(fPriceMoneyKor, sShopPrice.strPriceCodeKor); //수익이 발생 할 경우
				adjustEvent.setTransactionId(strOrderNo); //이 전달된 트랜잭션 ID가 중복방지를 합니다.
				Adjust.trackEvent(adjustEvent);

				//Event Tracking
				CSingleton<CClient>.Instance.TrackEvent("IAP", strCategory, string.Empty, string.Empty, (long)fPriceMoneyKor);
			}

			//Adjust, Tracking Purchase
			if (sShopPrice.strPriceMoneyKor == "￦1,100")
				strCategory = "purchase_p01_￦1,100";
			else if (sShopPrice.strPriceMoneyKor == "￦3,300")
				strCategory = "purchase_p02_￦3,300";
			else if (sShopPrice.strPriceMoneyKor == "￦5,500")
				strCategory = "purchase_p03_￦5,500";
			else if (sShopPrice.strPriceMoneyKor == "￦11,000")
				strCategory = "purchase_p04_￦11,000";
			else if (sShopPrice.strPriceMoneyKor == "￦22,000")
				strCategory = "purchase_p05_￦22,000";
			else if (sShopPrice.strPriceMoneyKor == "￦33,000")
				strCategory = "purchase_p06_￦33,000";
			else if (sShopPrice.strPriceMoneyKor == "￦55,000")
				strCategory = "purchase_p07_￦55,000";
			else if (sShopPrice.strPriceMoneyKor == "￦77,000")
				strCategory = "purchase_p08_￦77,000";
			else if (sShopPrice.strPriceMoneyKor == "￦99,000")
				strCategory = "purchase_p09_￦99,000";
			else if (sShopPrice.strPriceMoneyKor == "￦110,000")
				strCategory = "purchase_p10_￦110,000";
			else if (sShopPrice.strPriceMoneyKor == "￦165,000")
				strCategory = "purchase_p11_￦165,000";
			// The price tier is matched by comparing the full raw price text. If no tier matches,
			// strCategory still holds "IAP", so that key is looked up again and reported under
			// "purchase_p".
			strEvnetKey = CDefine.GetAdjust(strCategory);
			if (!string.IsNullOrEmpty(strEvnetKey))
			{
				com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(strEvnetKey);
				Adjust.trackEvent(adjustEvent);

				//Event Tracking
				CSingleton<CClient>.Instance.TrackEvent("purchase_p", strCategory, string.Empty, string.Empty, (long)fPriceMoneyKor);
			}

			//Adjust, Tracking Purchase_T
			switch (sShopPrice.eEtcType)
			{
			case stShopPrice.e_EtcType.character:
				strCategory = "purchase_t01_hunter";
				break;
			case stShopPrice.e_EtcType.cash:
				strCategory = "purchase_t02_ruby";
				break;
			case stShopPrice.e_EtcType.special:
				strCategory = "purchase_t03_package";
				break;
			case stShopPrice.e_EtcType.daily:
				strCategory = "purchase_t04_time_limited";
				break;
			case stShopPrice.e_EtcType.limited:
				strCategory = "purchase_t05_hunter_set";
				break;
			case stShopPrice.e_EtcType.skin:
				strCategory = "purchase_t06_skin";
				break;
			case stShopPrice.e_EtcType.onlyone:
				strCategory = "purchase_t07_onlyone";
				break;
			case stShopPrice.e_EtcType.diamond:
				strCategory = "purchase_t08_diamond";
				break;
			case stShopPrice.e_EtcType.eventOnlyone:
				strCategory = "purchase_t09_event_onlyone";
				break;
			default:
				strCategory = string.Empty;
				break;
			}
			// The purchase-type event is the third Adjust report for the same purchase. Types not
			// listed in the switch leave strCategory empty before this lookup.
			strEvnetKey = CDefine.GetAdjust(strCategory);
			if (!string.IsNullOrEmpty(strEvnetKey))
			{
				com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(strEvnetKey);
				Adjust.trackEvent(adjustEvent);

				//Event Tracking
				CSingleton<CClient>.Instance.TrackEvent("purchase_t", strCategory, string.Empty, string.Empty, (long)fPriceMoneyKor);
			}
		}

		// 구매성공시 보상처리
		BuyAfterProcess(sShopPrice, strOrderNo, bUseMoney);
	}

}
