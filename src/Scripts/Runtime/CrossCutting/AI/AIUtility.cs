/*
 * Computes aiming values and predicted flight paths for AI shots, using only the x and y axes. Two
 * solvers invert the constant-gravity projectile equations: one finds the launch speed for a given
 * angle, the other the launch angle for a given speed. Two iterators step a path forward lazily
 * under gravity and a horizontal wind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    public class AIUtility
    {
        public static float GetTargetingPower(Vector3 origin, Vector3 target, float launchAngle, float gravity)
        {
            float horizontalDifference = target.x - origin.x;
            float verticalDifference = target.y - origin.y;

            horizontalDifference = Mathf.Abs(horizontalDifference);
            gravity = Mathf.Abs(gravity);

            // Solves v² = g·x² / (x·sin2θ − 2y·cos²θ) with θ in radians; e.g. x=10, y=0, θ=π/4,
            // g=9.81 gives v1=10, vx=981 and a speed of √98.1 ≈ 9.9.
            float vx = horizontalDifference * horizontalDifference * gravity;
            float v1 = (horizontalDifference * Mathf.Sin(2 * launchAngle) - 2 * verticalDifference * Mathf.Cos(launchAngle) * Mathf.Cos(launchAngle));

            return Mathf.Sqrt(vx / v1);
        }

        public static float GetTargetingAngle(Vector3 origin, Vector3 target, float launchVelocity, float gravity)
        {
            float horizontalDifference = target.x - origin.x;
            float verticalDifference = target.y - origin.y;

            horizontalDifference = Mathf.Abs(horizontalDifference);
            gravity = Mathf.Abs(gravity);

            float vSqr = launchVelocity * launchVelocity;
            // A negative discriminant means this speed cannot reach the target, and Sqrt then
            // returns NaN.
            float detail = Mathf.Sqrt(vSqr * vSqr - gravity * (gravity * horizontalDifference * horizontalDifference + 2 * verticalDifference * vSqr));

            float theta1 = Mathf.Atan((vSqr + detail) / (gravity * horizontalDifference));
            float theta2 = Mathf.Atan((vSqr - detail) / (gravity * horizontalDifference));

            // The two roots are the high and low arcs, and Min keeps the flatter one. With speed
            // √98.1, x=10, y=0 and g=9.81, detail is zero and both roots give π/4.
            return Mathf.Min(theta1, theta2);
        }

        public static IEnumerable<Vector3> GetTrajectory(Projectile projectile, float windEffect, float simulationLength, float timeStep, float maxDistance = Mathf.Infinity)
        {
            float timer = 0;

            Vector3 position = projectile.transform.position;
            Vector3 startPosition = position;
            Vector3 velocity = projectile.RB2D.velocity;
            Vector3 gravity = Physics2D.gravity * projectile.RB2D.gravityScale;

            while (timer < simulationLength)
            {
                timer += timeStep;

                // Velocity is updated before position, so each step moves with the new velocity;
                // wind acts as a constant rightward acceleration.
                velocity += gravity * timeStep;
                velocity += windEffect * Vector3.right * timeStep;

                position += velocity * timeStep;

                // The first point yielded is one step after launch, not the start point; a point
                // past maxDistance is still yielded before the loop stops.
                yield return position;

                if (Vector3.Distance(startPosition, position) > maxDistance)
                {
                    break;
                }
            }

            yield break;
        }

        /// <summary>
        /// Uses the same stepping as the overload above, but the caller supplies gravity and the
        /// start state, and there is no distance cutoff.
        /// </summary>
        public static IEnumerable<Vector3> GetTrajectory(Vector3 startPosition, Vector3 gravity, Vector3 startVelocity, float windEffect, float simulationLength, float timeStep)
        {
            float timer = 0;

            Vector3 position = startPosition;
            Vector3 velocity = startVelocity;

            while (timer < simulationLength)
            {
                timer += timeStep;

                velocity += gravity * timeStep;
                velocity += windEffect * Vector3.right * timeStep;

                position += velocity * timeStep;

                yield return position;
            }

            yield break;
        }
    }
}
