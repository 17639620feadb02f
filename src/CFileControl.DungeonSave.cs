public partial class CFileControl
{
	/// <summary>
	/// Builds one element named strColumn from pDungeonSaveInfo, adds a "char" child per lstChar
	/// entry and then a "mon" child per lstMon entry, and appends it to root_element; the passed
	/// second_element and third_element are overwritten before use.
	/// </summary>
	private void DungeonSaveInfo( System.Xml.XmlDocument Xmldoc, System.Xml.XmlElement root_element, System.Xml.XmlElement second_element, System.Xml.XmlElement third_element, string strColumn, cDungeonSaveInfo pDungeonSaveInfo )
	{
		second_element = Xmldoc.CreateElement( strColumn );

		// Counters are written only when positive, so a missing attribute stands for zero or
		// below.
		if( pDungeonSaveInfo.lYesterDateKey > 0 )
			second_element.SetAttribute( "lYesterDateKey", pDungeonSaveInfo.lYesterDateKey.ToString() );

		if( pDungeonSaveInfo.lTodayDateKey > 0 )
			second_element.SetAttribute( "lTodayDateKey", pDungeonSaveInfo.lTodayDateKey.ToString() );

		if( pDungeonSaveInfo.lTodayHourKey > 0 )
			second_element.SetAttribute( "lTodayHourKey", pDungeonSaveInfo.lTodayHourKey.ToString() );

		if( pDungeonSaveInfo.iYesterRound > 0 )
			second_element.SetAttribute( "iYesterRound", pDungeonSaveInfo.iYesterRound.ToString() );

		if( pDungeonSaveInfo.iTodayRound > 0 )
			second_element.SetAttribute( "iTodayRound", pDungeonSaveInfo.iTodayRound.ToString() );

		for( int count = 0; count < pDungeonSaveInfo.lstChar.Count; count++ )
		{
			cDungeonSaveInfo.cChar pChar = pDungeonSaveInfo.lstChar[ count ];

			third_element = Xmldoc.CreateElement( "char" );

			if( pChar.iIndex > 0 )
				third_element.SetAttribute( "iIndex", pChar.iIndex.ToString() );

			if( pChar.biHP > 0 )
				third_element.SetAttribute( "biHP", pChar.biHP.ToString() );

			// Only a true flag is written, so the value is always "1" and false is shown by the
			// attribute's absence.
			if( pChar.bDied )
				third_element.SetAttribute( "bDied", ( pChar.bDied ? "1" : "0" ) );

			second_element.AppendChild( third_element );
		}

		for( int count = 0; count < pDungeonSaveInfo.lstMon.Count; count++ )
		{
			cDungeonSaveInfo.cMon pMon = pDungeonSaveInfo.lstMon[ count ];

			third_element = Xmldoc.CreateElement( "mon" );

			if( pMon.iIndex > 0 )
				third_element.SetAttribute( "iIndex", pMon.iIndex.ToString() );

			if( pMon.biHP > 0 )
				third_element.SetAttribute( "biHP", pMon.biHP.ToString() );

			if( pMon.biMaxHP > 0 )
				third_element.SetAttribute( "biMaxHP", pMon.biMaxHP.ToString() );

			// Coordinates use != 0 rather than > 0, so negative positions survive: x = -3.5 writes
			// posX "-3.5", while x = 0 writes nothing.
			if( pMon.v3Pos.x != 0 )
				third_element.SetAttribute( "posX", pMon.v3Pos.x.ToString() );
			
			if( pMon.v3Pos.y != 0 )
				third_element.SetAttribute( "posY", pMon.v3Pos.y.ToString() );

			if( pMon.v3Pos.z != 0 )
				third_element.SetAttribute( "posZ", pMon.v3Pos.z.ToString() );
			
			if( pMon.bDied )
				third_element.SetAttribute( "bDied", ( pMon.bDied ? "1" : "0" ) );

			second_element.AppendChild( third_element );
		}
		
		// All "char" children precede all "mon" children in document order.
		root_element.AppendChild( second_element );
	}
	
}
