/*
 * Holds a castle's facing direction and a flat room array sized for every grid cell.
 */
namespace SiegeCastles
{
    public class CastleData
    {
        public CastleDirection CastleDirection;
        public RoomData[] SavedCastleRooms = new RoomData[Castle.Width * Castle.Height];
    }
}
