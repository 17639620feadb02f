/// <summary>Rounding helpers called on float values (value.ToHalfAdjust(digits)).</summary>
public static class FloatExtension
{
	/// <summary>Rounds half away from zero to iDigits decimals (CDefine.ToHalfAdjust).</summary>
	public static double ToHalfAdjust(this float fValue, int iDigits)
	{
		return CDefine.ToHalfAdjust(fValue, iDigits);
	}
}
