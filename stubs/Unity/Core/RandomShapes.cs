// Stand-in for UnityEngine.Random.insideUnitCircle, drawn from the one seeded generator of Random.cs.

namespace UnityEngine
{
    public static partial class Random
    {
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }
}
