/*
 * Container holding an array of GameEvent objects as one value.
 */
namespace SiegeCastles
{
    public class EventWrapper 
    {
        public GameEvent[] Events;
    }
}
