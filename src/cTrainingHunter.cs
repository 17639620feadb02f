/*
 * Holds one training-ground hunter's slot, character index, time and gold earned, keeping each
 * backing field offset by a CDefine constant that its property adds on set and subtracts on get.
 * Because each field starts at that constant, every property reads zero until set.
 */
using UnityEngine;
using ScottGarland;

//-----------------------------------------------------------------------------
//     훈련소 헌터
//-----------------------------------------------------------------------------
public class cTrainingHunter
{
	// 보유 중인 캐릭터 정보
	public cTrainingInfo				pTrainingInfo;			// 훈련 정보
	private int							m_iSlot					= CDefine.ANTI_CHEAT_I;			// 슬롯
	private int							m_iCharacterIndex		= CDefine.ANTI_CHEAT_I;			// 캐릭터 인덱스
	private float						m_fTime					= CDefine.ANTI_CHEAT_F;			// 시간
	private BigInteger					m_biGetGold				= CDefine.ANTI_CHEAT_BI;			// 획득 골드

	public int iSlot
	{
		get{
			// Setting 3 stores ANTI_CHEAT_I + 3, and this subtraction returns 3.
			return m_iSlot - CDefine.ANTI_CHEAT_I;
		}
		set{
			m_iSlot = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iCharacterIndex
	{
		get{
			return m_iCharacterIndex - CDefine.ANTI_CHEAT_I;
		}
		set{
			m_iCharacterIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public float fTime
	{
		get{
			return m_fTime - CDefine.ANTI_CHEAT_F;
		}
		set{
			m_fTime = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public BigInteger biGetGold
	{
		get{
			return m_biGetGold - CDefine.ANTI_CHEAT_BI;
		}
		set{
			m_biGetGold = CDefine.ANTI_CHEAT_BI + value;
		}
	}
}
