/// <summary>Special event kinds (daily table, eventtype).</summary>
public enum e_EventSpecial
{
	none,
	logincountreward,
	mappluscount,
	mapnormalreward,
	maphardreward,
	buylifecount,
	buygoldcount,
	buycashitem,
	buyrubyevent,
	shopsale,
	adlifeplus,
	adgoldplus,
	adrubyplus,
}
