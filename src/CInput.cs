/*
 * Tracks touch state for the on-screen game controls and the free screen area, and answers tap and
 * key queries from game code. A fixed list holds one cTouch slot per e_Touch control. Update first
 * copies each UI button's pressed flag into its slot. It then walks Unity's touches: a newly begun
 * finger is bound to the button that just went down, or else to the screen slot, and later phases
 * find that slot again by finger ID to update positions and the drag and click flags. Every
 * accessor goes through GetTouch and overwrites the shared m_pTouch field.
 */
using UnityEngine;
using System.Collections.Generic;

public class CInput
{
	//enum
	public enum e_AutoFire
	{
		none	= 0,
		autoFire
	}
	/// <summary>
	/// Only deerHunter, deerHunter_Press and warmingUp change behaviour in this class; they limit
	/// DeltaPosition and IsCanScreen to the screen slot.
	/// </summary>
	public enum e_JoypadType
	{
		none	= 0,
		normal
		, targetCenter
		, targetFreeze
		, screenDragPossible
		, fast				// 빠른모드 추가
		, deerHunter
		, deerHunter_Press// 사슴사냥꾼
		, movingShot//이동 공격
		, warmingUp
		, F				// F 추가
	}
	public enum e_MoveControl
	{
		normal = 0,
		drag,
	}
	/// <summary>
	/// Order matters: every value below screen is a button, scanned in this order when a finger
	/// begins; screen takes any finger that no button claims; max is the slot count, ten.
	/// </summary>
	public enum e_Touch
	{
		move = 0,
		attack,
		roll,
		skill,
		skill2,
		skill3,
		autoFire0,
		buttonChat,
		buttonOption,
		screen,
		max,
	}

	//variable
	public class cTouch
	{
		public	e_Touch		eTouch;
		public	int			iFingerID	= -1;
		public	bool		bMovingStart;
		/// <summary>
		/// Set once the finger has travelled more than 10 pixels from v2StartPosition; a touch that
		/// ends without it counts as a click.
		/// </summary>
		public	bool		bMoving;
		public	Vector2		v2StartPosition;
		public	Vector2		v2MovePosition;
		public	Vector2		v2PrevMovePosition;
		public	Vector2		v2DeltaPosition;
		public	float		fStartTime;
		public	float		fEndTime;
		/// <summary>
		/// bInput is the UI button's pressed state for the current Update and bPrevInput the value
		/// it had after the last one; their false-to-true edge lets a new finger claim the button.
		/// </summary>
		public	bool		bPrevInput;
		public	bool		bInput;
		/// <summary>
		/// True from the Update in which an undragged touch ended until the next Update clears it.
		/// </summary>
		public	bool		bClick;
	}
	/// <summary>
	/// Consumed, that is reset to false, by tutorialTouch whenever that getter reports true.
	/// </summary>
	public bool						bNextTalk;
	/// <summary>
	/// Cleared at the start of each Update and set when any touch begins during that Update.
	/// </summary>
	bool							m_bTouch;
	List<cTouch>					m_lstTouch			= new List<cTouch>();
	/// <summary>
	/// Scratch slot reused by every accessor; its value only reflects the most recent lookup.
	/// </summary>
	cTouch							m_pTouch;

	e_JoypadType					m_eJoypadType			= e_JoypadType.normal;
	e_JoypadType					m_eJoypadTypePrev;
	e_MoveControl					m_eMoveControl			= e_MoveControl.drag;
	e_AutoFire						m_eAutoFire;

	#region AccessFunction
	/// <summary>
	/// Creates one slot for each e_Touch below max, in enum order, so GetTouch(e_Touch) finds a
	/// slot for every real control; all slots start unbound with finger ID -1.
	/// </summary>
	public CInput()
	{
		lock(m_lstTouch)
		{
			for(int i=0; i<(int)e_Touch.max; i++)
			{
				cTouch	pTouch			= new cTouch();
				pTouch.eTouch			= (e_Touch)i;
				pTouch.iFingerID		= -1;

				m_lstTouch.Add(pTouch);
			}
		}
	}
	void Start()
	{
	}
	#endregion


	#region UpdateFunction
	/// <summary>
	/// Meant to run once per frame; the click flags and m_bTouch it sets hold only until the next
	/// call.
	/// </summary>
	public void Update()
	{
		UpdateTouchInput();
	}
	void UpdateTouchInput()
	{
		m_bTouch	= false;

		// UI buttons are read through the sound control's UI reference, and only while its scene
		// is the gameplay scene; outside it, bInput and bPrevInput keep whatever values they last
		// held.
		CSoundControl	pSoundControl	= (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		if(	pSoundControl			!=null
		&&	pSoundControl.pUI		!=null
		&&	pSoundControl.pUI.strThisScene==CDefine.strSceneGamePlay)
		{
			// Each named UI button feeds the bInput flag of its control; the screen slot has no
			// button, so its bInput is never set here.
			SetTouchInput(	e_Touch.move,			pSoundControl.pUI.GetUIButtonPressed("Joystick_move"));
			SetTouchInput(	e_Touch.attack,			pSoundControl.pUI.GetUIButtonPressed("Joystick_attack0"));
			SetTouchInput(	e_Touch.roll,			pSoundControl.pUI.GetUIButtonPressed("btt_attack1_set"));
			SetTouchInput(	e_Touch.skill,			pSoundControl.pUI.GetUIButtonPressed("btt_skill_set0"));
			SetTouchInput(	e_Touch.skill2,			pSoundControl.pUI.GetUIButtonPressed("btt_skill_set1"));
			SetTouchInput(	e_Touch.skill3,			pSoundControl.pUI.GetUIButtonPressed("btt_skill_set2"));
			SetTouchInput(	e_Touch.autoFire0,		pSoundControl.pUI.GetUIButtonPressed("btt_auto"));
			SetTouchInput(	e_Touch.buttonChat,		pSoundControl.pUI.GetUIButtonPressed("Btt_chat"));
			SetTouchInput(	e_Touch.buttonOption,	pSoundControl.pUI.GetUIButtonPressed("Btt_option"));
		}

		lock(m_lstTouch)
		{
			for(int i=0; i<m_lstTouch.Count; i++)
			{
				// Clicks are cleared before the touch pass, so a click reported for an ended touch
				// lasts exactly one Update.
				m_lstTouch[i].bClick	= false;
			}
		}
		for(int Finger = 0; Finger < Input.touchCount; Finger++)
		{
			Touch	pTouch				= Input.GetTouch(Finger);
			switch(pTouch.phase)
			{
				// A new finger goes to the first button, in e_Touch order, whose pressed flag was
				// false after the last Update and is true now; if none matches, it goes to the
				// screen slot and replaces any finger that slot held.
				case TouchPhase.Began:
					{
						m_bTouch			= true;
						bool	bFind		= true;

						for(int i = 0; i<(int)e_Touch.screen; i++)
						{
							if(GetTouchPrevInput((e_Touch)i) == false
								&&	GetTouchInput((e_Touch)i) == true)
							{
								SetTouchMovingStart((e_Touch)i, true);
								SetTouchFingerID((e_Touch)i, pTouch.fingerId);
								SetTouchPrevMovePosition((e_Touch)i, pTouch.position);
								SetTouchMovePosition((e_Touch)i, pTouch.position);
								SetTouchStartPosition((e_Touch)i, pTouch.position);
								SetTouchDeltaPosition((e_Touch)i, Vector2.zero);
								SetTouchStartTime((e_Touch)i, Time.time);
								bFind				= false;
								break;
							}
						}
						if(bFind)
						{
							SetTouchMovingStart(e_Touch.screen, true);
							SetTouchFingerID(e_Touch.screen, pTouch.fingerId);
							SetTouchPrevMovePosition(e_Touch.screen, pTouch.position);
							SetTouchMovePosition(e_Touch.screen, pTouch.position);
							SetTouchStartPosition(e_Touch.screen, pTouch.position);
							SetTouchDeltaPosition(e_Touch.screen, Vector2.zero);
							SetTouchStartTime(e_Touch.screen, Time.time);
						}
					}
					break;
				// Moved, Ended and Stationary find the slot by finger ID; a finger held by no slot
				// is ignored, because every accessor does nothing on a null lookup.
				case TouchPhase.Moved:
					{
						SetTouchPrevMovePosition(pTouch.fingerId, GetTouchMovePosition(pTouch.fingerId));
						SetTouchMovePosition(pTouch.fingerId, pTouch.position);
						// Delta is the move since the last Moved event: a previous position of
						// (100,200) and a new one of (104,203) give (4,3).
						SetTouchDeltaPosition(pTouch.fingerId, GetTouchMovePosition(pTouch.fingerId) - GetTouchPrevMovePosition(pTouch.fingerId));
						// Distance is measured from the start point, not per frame, and must
						// exceed 10 strictly: from (100,200), (108,206) is exactly 10 and not yet
						// a drag, while (109,206) is about 10.8 and is.
						if(10.0f	< Vector2.Distance(GetTouchStartPosition(pTouch.fingerId), GetTouchMovePosition(pTouch.fingerId)))
						{
							SetTouchMoving(pTouch.fingerId, true);
						}
					}
					break;
				// A release with no drag counts as a click. The finger ID is reset last because
				// every earlier call in this branch finds the slot by that ID and could not reach
				// it once it is -1.
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					{
						if(GetTouchMoving(pTouch.fingerId)		== false)
						{
							SetTouchClick(pTouch.fingerId, true);
						}
						SetTouchMovingStart(pTouch.fingerId, false);
						SetTouchMoving(pTouch.fingerId, false);
						SetTouchStartTime(pTouch.fingerId, 0);
						// End time is kept after release; for the screen slot, GetLastTouchTime
						// reads it.
						SetTouchEndTime(pTouch.fingerId, Time.time);
						SetTouchDeltaPosition(pTouch.fingerId, Vector2.zero);
						SetTouchFingerID(pTouch.fingerId, -1);
					}
					break;
				case TouchPhase.Stationary:
					{
						// A finger held still reports zero delta, so DeltaPosition returns nothing
						// for that slot while the finger rests.
						SetTouchDeltaPosition(pTouch.fingerId, Vector2.zero);
					}
					break;
			}				
		}

		// Pressed flags become the previous values only after the touch pass, so touches that
		// began in this Update still saw the rising edge in the loop above.
		if(	pSoundControl				!=null
		&&	pSoundControl.pUI			!=null
		&&	pSoundControl.pUI.strThisScene==CDefine.strSceneGamePlay)
		{
			SetTouchPrevInput(	e_Touch.move,			GetTouchInput(e_Touch.move));
			SetTouchPrevInput(	e_Touch.attack,			GetTouchInput(e_Touch.attack));
			SetTouchPrevInput(	e_Touch.roll,			GetTouchInput(e_Touch.roll));
			SetTouchPrevInput(	e_Touch.skill,			GetTouchInput(e_Touch.skill));
			SetTouchPrevInput(	e_Touch.skill2,			GetTouchInput(e_Touch.skill2));
			SetTouchPrevInput(	e_Touch.skill3,			GetTouchInput(e_Touch.skill3));
			SetTouchPrevInput(	e_Touch.autoFire0,		GetTouchInput(e_Touch.autoFire0));
			SetTouchPrevInput(	e_Touch.buttonChat,		GetTouchInput(e_Touch.buttonChat));
			SetTouchPrevInput(	e_Touch.buttonOption,	GetTouchInput(e_Touch.buttonOption));
		}
	}
	#endregion


	#region EventFunction - Key
	/// <summary>
	/// True in the frame where A, S or joystick button 0 went down, or after a touch began in the
	/// last Update; the setter overrides m_bTouch until the next Update clears it.
	/// </summary>
	public bool eventTouch
	{
		get
		{
			if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || m_bTouch || Input.GetKeyDown("joystick button 0"))
				return true;
			return false;
		}
		set
		{
			m_bTouch	= value;
		}
	}
	/// <summary>
	/// Reading this consumes bNextTalk: any true result also clears that flag, even when a key
	/// caused it. The setter assigns m_bTouch, the flag that eventTouch and Touch read.
	/// </summary>
	public bool tutorialTouch
	{
		get
		{
			if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || bNextTalk || Input.GetKeyDown("joystick button 0"))
			{
				bNextTalk	= false;
				return true;
			}
			return false;
		}
		set
		{
			m_bTouch	= value;
		}
	}
	#endregion

	#region EventFunction - Touch
	/// <summary>
	/// Same test as eventTouch.
	/// </summary>
	public bool Touch
	{
		get
		{
			if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || m_bTouch || Input.GetKeyDown("joystick button 0"))
			{
				return true;
			}
			return false;
		}
		set
		{
			m_bTouch	= value;
		}
	}
	#endregion

	#region EventFunction - Touch - Value
	/// <summary>
	/// Chooses the mode from the CInput singleton rather than from this instance's own field. In
	/// the deerHunter modes and warmingUp only screen drags count; otherwise the screen and attack
	/// deltas are added, e.g. (3,0) plus (0,2) gives (3,2).
	/// </summary>
	public Vector2 DeltaPosition()
	{
		switch(CSingleton<CInput>.Instance.eJoypadType)
		{
			case CInput.e_JoypadType.deerHunter:		//사냥꾼
			case CInput.e_JoypadType.deerHunter_Press://사슴사냥꾼
			case CInput.e_JoypadType.warmingUp:
				{
					return	GetTouchDeltaPosition(e_Touch.screen);
				}
			default:
				{
					return	GetTouchDeltaPosition(e_Touch.screen) + GetTouchDeltaPosition(e_Touch.attack);
				}
		}
	}
	public Vector2 GetStartPosition()
	{
		return	GetTouchStartPosition(e_Touch.screen);
	}
	/// <summary>
	/// Returns 0 until a screen touch has ended once.
	/// </summary>
	public float GetLastTouchTime()
	{
		return	GetTouchEndTime(e_Touch.screen);
	}
	/// <summary>
	/// True while the screen slot, or outside the deerHunter and warmingUp modes also the attack
	/// slot, is past the 10-pixel drag threshold; unlike DeltaPosition, it reads this instance's
	/// joypad type.
	/// </summary>
	public bool IsCanScreen()
	{		
		switch(m_eJoypadType)
		{
			case CInput.e_JoypadType.deerHunter:
			case CInput.e_JoypadType.deerHunter_Press:
			case CInput.e_JoypadType.warmingUp:
				{
					if(GetTouchMoving(e_Touch.screen) == true)
					{
						return	true;
					}
				}
				break;
			default:
				{
					if(GetTouchMoving(e_Touch.screen) == true)
					{
						return	true;
					}
					if(GetTouchMoving(e_Touch.attack) == true)
					{
						return	true;
					}
				}
				break;
		}
		return	false;
	}
	#endregion

	#region EventFunction - Touch - Access
	/// <summary>
	/// Returns the first slot whose bound finger ID matches, or null when none does; passing -1
	/// returns the first unbound slot.
	/// </summary>
	public cTouch GetTouch(int iFingerID)
	{
		lock(m_lstTouch)
		{
			for(int i=0; i<m_lstTouch.Count; i++)
			{
				if(m_lstTouch[i].iFingerID == iFingerID)
				{
					return	m_lstTouch[i];
				}
			}
		}
		return	null;
	}
	/// <summary>
	/// Finds the slot for a control; for any value below max, the constructor guarantees that one
	/// exists.
	/// </summary>
	public cTouch GetTouch(e_Touch eTouch)
	{
		lock(m_lstTouch)
		{
			for(int i=0; i<m_lstTouch.Count; i++)
			{
				if(m_lstTouch[i].eTouch == eTouch)
				{
					return	m_lstTouch[i];
				}
			}
		}
		return	null;
	}

	/// <summary>
	/// Each field below has a set and a get pair, one by finger ID and one by control. Setters do
	/// nothing when no slot matches, and getters then return -1, false, Vector2.zero or 0.
	/// </summary>
	public void SetTouchFingerID(int iFinger, int iFingerID)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.iFingerID					= iFingerID;
	}
	public void SetTouchFingerID(e_Touch eTouch, int iFingerID)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.iFingerID					= iFingerID;
	}
	public int GetTouchFingerID(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.iFingerID;
		return	-1;
	}
	public int GetTouchFingerID(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.iFingerID;
		return	-1;
	}

	public void SetTouchMovingStart(int iFinger, bool bMovingStart)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bMovingStart				= bMovingStart;
	}
	public void SetTouchMovingStart(e_Touch eTouch, bool bMovingStart)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bMovingStart				= bMovingStart;
	}
	public bool GetTouchMovingStart(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bMovingStart;
		return	false;
	}
	public bool GetTouchMovingStart(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bMovingStart;
		return	false;
	}

	public void SetTouchMoving(int iFinger, bool bMoving)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bMoving					= bMoving;
	}
	public void SetTouchMoving(e_Touch eTouch, bool bMoving)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bMoving					= bMoving;
	}
	public bool GetTouchMoving(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bMoving;
		return	false;
	}
	public bool GetTouchMoving(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bMoving;
		return	false;
	}

	public void SetTouchStartPosition(int iFinger, Vector2 v2StartPosition)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2StartPosition			= v2StartPosition;
	}
	public void SetTouchStartPosition(e_Touch eTouch, Vector2 v2StartPosition)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2StartPosition			= v2StartPosition;
	}
	public Vector2 GetTouchStartPosition(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2StartPosition;
		return	Vector2.zero;
	}
	public Vector2 GetTouchStartPosition(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2StartPosition;
		return	Vector2.zero;
	}

	public void SetTouchMovePosition(int iFinger, Vector2 v2MovePosition)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2MovePosition				= v2MovePosition;
	}
	public void SetTouchMovePosition(e_Touch eTouch, Vector2 v2MovePosition)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2MovePosition				= v2MovePosition;
	}
	public Vector2 GetTouchMovePosition(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2MovePosition;
		return	Vector2.zero;
	}
	public Vector2 GetTouchMovePosition(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2MovePosition;
		return	Vector2.zero;
	}

	public void SetTouchPrevMovePosition(int iFinger, Vector2 v2PrevMovePosition)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2PrevMovePosition			= v2PrevMovePosition;
	}
	public void SetTouchPrevMovePosition(e_Touch eTouch, Vector2 v2PrevMovePosition)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2PrevMovePosition			= v2PrevMovePosition;
	}
	public Vector2 GetTouchPrevMovePosition(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2PrevMovePosition;
		return	Vector2.zero;
	}
	public Vector2 GetTouchPrevMovePosition(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2PrevMovePosition;
		return	Vector2.zero;
	}

	public void SetTouchDeltaPosition(int iFinger, Vector2 v2DeltaPosition)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2DeltaPosition			= v2DeltaPosition;
	}
	public void SetTouchDeltaPosition(e_Touch eTouch, Vector2 v2DeltaPosition)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.v2DeltaPosition			= v2DeltaPosition;
	}
	public Vector2 GetTouchDeltaPosition(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2DeltaPosition;
		return	Vector2.zero;
	}
	public Vector2 GetTouchDeltaPosition(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.v2DeltaPosition;
		return	Vector2.zero;
	}

	/// <summary>
	/// Set to Time.time when a touch begins and back to 0 on release.
	/// </summary>
	public void SetTouchStartTime(int iFinger, float fStartTime)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.fStartTime					= fStartTime;
	}
	public void SetTouchStartTime(e_Touch eTouch, float fStartTime)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.fStartTime					= fStartTime;
	}
	public float GetTouchStartTime(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.fStartTime;
		return	0;
	}
	public float GetTouchStartTime(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.fStartTime;
		return	0;
	}

	public void SetTouchEndTime(int iFinger, float fEndTime)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.fEndTime					= fEndTime;
	}
	public void SetTouchEndTime(e_Touch eTouch, float fEndTime)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.fEndTime					= fEndTime;
	}
	public float GetTouchEndTime(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.fEndTime;
		return	0;
	}
	public float GetTouchEndTime(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.fEndTime;
		return	0;
	}

	public void SetTouchPrevInput(int iFinger, bool bPrevInput)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bPrevInput					= bPrevInput;
	}
	public void SetTouchPrevInput(e_Touch eTouch, bool bPrevInput)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bPrevInput					= bPrevInput;
	}
	public bool GetTouchPrevInput(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bPrevInput;
		return	false;
	}
	public bool GetTouchPrevInput(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bPrevInput;
		return	false;
	}

	public void SetTouchInput(int iFingerh, bool bInput)
	{
		m_pTouch	= GetTouch(iFingerh);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bInput						= bInput;
	}
	public void SetTouchInput(e_Touch eTouch, bool bInput)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bInput						= bInput;
	}
	public bool GetTouchInput(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bInput;
		return	false;
	}
	public bool GetTouchInput(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bInput;
		return	false;
	}

	public void SetTouchClick(int iFinger, bool bClick)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bClick						= bClick;
	}
	public void SetTouchClick(e_Touch eTouch, bool bClick)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	m_pTouch.bClick						= bClick;
	}
	public bool GetTouchClick(int iFinger)
	{
		m_pTouch	= GetTouch(iFinger);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bClick;
		return	false;
	}
	public bool GetTouchClick(e_Touch eTouch)
	{
		m_pTouch	= GetTouch(eTouch);
		if(m_pTouch != null)
			lock(m_pTouch)	return	m_pTouch.bClick;
		return	false;
	}
	#endregion

	#region UpdateFunction - Access
	/// <summary>
	/// Read directly by IsCanScreen and, through the singleton, by DeltaPosition.
	/// </summary>
	public e_JoypadType	eJoypadType
	{
		get
		{
			return	m_eJoypadType;
		}
		set
		{
			m_eJoypadType			= value;
		}
	}
	public e_JoypadType	eJoypadTypePrev
	{
		get
		{
			return	m_eJoypadTypePrev;
		}
		set
		{
			m_eJoypadTypePrev		= value;
		}
	}
	public e_MoveControl	eMoveControl
	{
		get
		{
			return	m_eMoveControl;
		}
		set
		{
			m_eMoveControl			= value;
		}
	}
	public e_AutoFire	eAutoFire
	{
		get
		{
			return	m_eAutoFire;
		}
		set
		{
			m_eAutoFire				= value;
		}
	}
	#endregion
}
