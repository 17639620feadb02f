using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for round clear conditions; the map data holds the round layout and the action lists.
/// </summary>
public abstract class CMapCondition {
	public enum e_Condition {
		none						= 0,
		destroy						= 1,
		survival					= 2,
		time						= 3,
		place						= 4,
		gatherItem					= 5,
		actionComplete				= 6,
		remove						= 7,	// 지워버린다.
        point                       = 8,    // 거점형
		infinity					= 9,	// 무한반복
    }

	public enum e_Rotation {
		none						= 0,
		rotation					= 1,
		boss						= 2,
	}

	public int                              iIndex;                 // 맵 인덱스
	public int								iRound = 0;				// 맵 라운드
	public int								iSort;					// 라운드 진행 방식
	
	public e_Rotation						eRotation = e_Rotation.none;	// 라운드 방식
	
	public string 							strScene = string.Empty;	// 오른쪽 씬 이름
	public List<string> 					lstRegenIndex = new List<string> ();	// 라운드 리젠 지점 인덱스		
	
	public Vector3							v3StartPosition;		// 처음 시작 위치
	
	public float 							fCameraL;				// 카메라 최대 L
	public float 							fCameraR;				// 카메라 최대 R

	public string							strRegenCenterIndex = string.Empty;	// 카운트 다운 나올 위치
	
	protected e_Condition					m_eCondition;	

	public bool								bProcess;
	
	public List<int>						lstPlayAction = new List<int>();
	/// <summary>
	/// This list has no initializer, so it stays null unless it is assigned.
	/// </summary>
	public List<int> 						lstFirstCondition;
	
  public string							strProgress = string.Empty;					// 진행도
	public int								iCodeProgress = 0;							// 코드확인 용

	public e_Condition eCondition
	{
		get{ return m_eCondition; }
		set{ m_eCondition = value; }
	}

	/// <summary>
	/// Checked by the map flow; returning true means the round's clear condition is met.
	/// </summary>
	public abstract bool Condition( CGameMain pGameMain );
}
