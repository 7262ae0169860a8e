/*
 * Static XNA vector helpers: a signed angle between directions, velocity reflection scaled by an
 * elasticity factor in two equivalent forms, rotation of a point about another point, and a
 * per-axis cosine/sine offset for a fraction of a cycle. The methods share no state.
 */
using Microsoft.Xna.Framework;
using System;

namespace Firefly.Framework
{
    public static class MathUtility
    {
        /// <summary>
        /// Returns radians from -π to π, with the sign taken from the dot product with
        /// destinationRight. Example: origin (1,0,0), destination (0,1,0), right (-1,0,0) gives
        /// acos(0)=π/2, negated to -π/2.
        /// </summary>
        public static double GetSignedAngleBetween2DVectors(Vector3 origin, Vector3 destination, Vector3 destinationRight)
        {
            origin.Normalize();
            destination.Normalize();
            destinationRight.Normalize();
            Single dot2D = Vector3.Dot(origin, destination);
            Single dot2DRight = Vector3.Dot(origin, destinationRight);
            // Float rounding can push the dot slightly past ±1, where Acos returns NaN.
            dot2D = MathHelper.Clamp(dot2D, -1f, 1f);
            double returnValue = Math.Acos(dot2D);
            if (dot2DRight < 0)
            {
                returnValue *= -1;
            }
            return returnValue;
        }

        public static Vector3 CalculateDeflectionEx(Vector3 currentVelocity, Single elasticity, Vector3 collisionNormal)
        {
            // Computes v - 2(v·n)n, so collisionNormal must already be unit length.
            Vector3 reflectVector = (-2 * Vector3.Dot(currentVelocity, collisionNormal) * (collisionNormal) + currentVelocity);

            //Absorb a 1 - percentage of the velocity.
            Vector3 newVelocity = elasticity * reflectVector;

            return newVelocity;
        }

        public static Vector3 CalculateDeflection(Vector3 currentVelocity, Single elasticity, Vector3 collisionNormal)
        {

            // Vector3.Reflect uses the same formula as CalculateDeflectionEx.
            Vector3 reflectVector = Vector3.Reflect(currentVelocity, collisionNormal);

            return reflectVector * elasticity;
        }

        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 originPoint, Vector3 rotationAxis, float radiansToRotate)
        {
            // Shifting to originPoint, rotating, then shifting back rotates about originPoint
            // instead of the world origin.
            Vector3 temppoint = point - originPoint;
            Vector3 result = Vector3.Transform(temppoint, Matrix.CreateFromAxisAngle(rotationAxis, radiansToRotate));
            result += originPoint;
            return result;
        }

        public static Vector3 Cycle2(Vector3 distance, float period)
        {
            // period is a fraction of a full turn. For example, 0.25 becomes π/2, giving X near 0
            // and full Y and Z.
            period *= MathHelper.TwoPi;
            Vector3 returnValue;
            returnValue.X = distance.X * (float)Math.Cos(period);
            returnValue.Y = distance.Y * (float)Math.Sin(period);
            returnValue.Z = distance.Z * (float)Math.Sin(period);
            return returnValue;
        }
    }
}
