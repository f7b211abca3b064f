/*
 * Classifies RoomInterior values by switch; any value not listed, including ones added later,
 * falls to default and returns false.
 */
namespace SiegeCastles{
	public static class RoomInteriorExtensions{

		public static bool IsGarrison(this RoomInterior interior){
			switch(interior){
				case RoomInterior.Footmen:
				case RoomInterior.Pikemen:
				case RoomInterior.Archers:
					return true;
				default:
					return false;
			}
		}

		public static bool IsElement(this RoomInterior interior){
			switch(interior){
				case RoomInterior.ArcaneElement:
				case RoomInterior.FireElement:
				case RoomInterior.ElectricElement:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Lists the same three interiors as IsGarrison in a separate switch, so the two can be
		/// changed independently.
		/// </summary>
		public static bool IsSelectableInCastleBuild(this RoomInterior interior){
			switch(interior){
				case RoomInterior.Footmen:
				case RoomInterior.Pikemen:
				case RoomInterior.Archers:
					return true;
				default:
					return false;
			}
		}

	}

}
