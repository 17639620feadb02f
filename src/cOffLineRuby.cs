/*
 * Plain data row pairing a minute count with a cash amount.
 */
using UnityEngine;

public class cOffLineRuby {

	public int iMinute;
	public int iCash;
	
}
