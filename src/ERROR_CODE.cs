/// <summary>Process numbers that CWebManager.Send reports on failure.</summary>
public enum ERROR_CODE
{
	ERROR_RESULT_CODE_COUNTRY_CHANGE = 31100,
}
