// Stands in for UnityEngine.Canvas: the root of a UI tree; holds its camera and sorting order.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }
}
