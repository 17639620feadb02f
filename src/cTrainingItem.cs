/*
 * Tracks a training item's index and count with offset fields as in the hunter class, plus a check
 * copy of the count times a random multiplier. SetItemCount and AddItemCount refresh that copy,
 * and SameItemCount compares the count against it.
 */
using UnityEngine;
using ScottGarland;

public class cTrainingItem
{
	private int							m_iItemIndex			= CDefine.ANTI_CHEAT_I;
	private BigInteger					m_biItemCount			= CDefine.ANTI_CHEAT_BI;
	private BigInteger					m_biCheckItemCount		= CDefine.ANTI_CHEAT_BI;
	private int							m_iCheckValue			= CDefine.ANTI_CHEAT_I;

	public cTrainingItem()
	{
		// Picks this item's multiplier once, before any count is set.
		iCheckValue = CDefine.randSeed.Next(2, 10);
	}

    public int iItemIndex
	{
		get{
			return m_iItemIndex - CDefine.ANTI_CHEAT_I;
		}
		set{
			m_iItemIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public BigInteger biItemCount
	{
		get{
			return m_biItemCount - CDefine.ANTI_CHEAT_BI;
		}
		set{
			m_biItemCount = CDefine.ANTI_CHEAT_BI + value;
		}
	}

	public BigInteger biCheckItemCount
	{
		get{
			return m_biCheckItemCount - CDefine.ANTI_CHEAT_BI;
		}
		set{
			m_biCheckItemCount = CDefine.ANTI_CHEAT_BI + value;
		}
	}

	public int iCheckValue
	{
		get{
			return m_iCheckValue - CDefine.ANTI_CHEAT_I;
		}
		set{
			m_iCheckValue = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public bool SameItemCount( )
	{
		// A check copy of zero or less passes; otherwise, with multiplier 4 and count 5, the copy
		// is 20 and 20 / 4 equals 5.
		return biCheckItemCount <= 0 || biItemCount == biCheckItemCount / iCheckValue ;
	}

	public void SetItemCount( BigInteger _biValue )
	{
		biItemCount = _biValue;
		biCheckItemCount = biItemCount * iCheckValue ;
	}

	public void AddItemCount( BigInteger _biValue )
	{
		biItemCount += _biValue;
		biCheckItemCount = biItemCount * iCheckValue ;
	}
}
