// Stand-in for the Unity engine: vectors, rotations, colors and rectangles, with only the members
// the game's scripts call. Rotations hand on to System.Numerics, whose formulas are Unity's.
using System;
using System.Globalization;
using Numeric = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
        {
            float length = vector.magnitude;
            return length > maxLength ? new Vector2(vector.x / length * maxLength, vector.y / length * maxLength) : vector;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        /// <summary>
        /// A vector too short to have a direction normalizes to zero, as in Unity.
        /// </summary>
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : new Vector3();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static implicit operator Numeric.Vector3(Vector3 v) => new Numeric.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(Numeric.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        /// <summary>
        /// Mathf.SmoothDamp on each axis.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            return new Vector3(
                Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime, maxSpeed, deltaTime));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    public struct Quaternion
    {
        internal Numeric.Quaternion value;

        internal Quaternion(Numeric.Quaternion value)
        {
            this.value = value;
        }

        internal static Quaternion identity => new Quaternion(Numeric.Quaternion.Identity);

        /// <summary>
        /// Euler angles in degrees, 0 to 360, undoing Euler's order: z from the right and up
        /// axes, x and y from the forward axis.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 forward = this * Vector3.forward;
                float rightY = (this * Vector3.right).y;
                float upY = (this * Vector3.up).y;
                Vector3 degrees = new Vector3(
                    MathF.Asin(Mathf.Clamp(-forward.y, -1f, 1f)),
                    MathF.Atan2(forward.x, forward.z),
                    MathF.Atan2(rightY, upY)) * Mathf.Rad2Deg;
                return new Vector3((degrees.x + 360f) % 360f, (degrees.y + 360f) % 360f, (degrees.z + 360f) % 360f);
            }
        }

        /// <summary>
        /// Rotates z degrees around the z axis, then x around the x axis, then y around the y
        /// axis, as Unity does; System.Numerics' yaw, pitch and roll are the same order.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(Numeric.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        }

        /// <summary>
        /// The rotation whose forward axis is forward and whose up axis leans toward upwards. A
        /// zero forward gives no rotation, as in Unity.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            if (forward.sqrMagnitude < 1e-10f)
            {
                return identity;
            }

            Numeric.Vector3 axisZ = Numeric.Vector3.Normalize(forward);
            Numeric.Vector3 axisX = Numeric.Vector3.Normalize(Numeric.Vector3.Cross(upwards, axisZ));
            Numeric.Vector3 axisY = Numeric.Vector3.Cross(axisZ, axisX);
            return new Quaternion(Numeric.Quaternion.CreateFromRotationMatrix(new Numeric.Matrix4x4(
                axisX.X, axisX.Y, axisX.Z, 0f,
                axisY.X, axisY.Y, axisY.Z, 0f,
                axisZ.X, axisZ.Y, axisZ.Z, 0f,
                0f, 0f, 0f, 1f)));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(Numeric.Quaternion.Slerp(a.value, b.value, Mathf.Clamp01(t)));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(lhs.value * rhs.value);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => Numeric.Vector3.Transform(point, rotation.value);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => MathF.Abs(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Exp(float power) => MathF.Exp(power);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
        }

        /// <summary>
        /// Moves as a critically damped spring of angular frequency 2 / smoothTime, solved exactly
        /// over deltaTime: the offset decays as (offset + (velocity + w * offset) * t) * e^(-w * t).
        /// The offset is first limited to what maxSpeed covers in smoothTime.
        /// </summary>
        internal static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            // Unity approximates the decay with a cubic, 1 / (1 + x + 0.48x² + 0.235x³), and
            // clamps the result so that it never passes the target. This stub uses the exact
            // exponential and has no such clamp, so its values differ slightly from Unity's and
            // can overshoot the target.
            float frequency = 2f / Max(0.0001f, smoothTime);
            float offset = Clamp(current - target, -maxSpeed * smoothTime, maxSpeed * smoothTime);
            float decay = Exp(-frequency * deltaTime);
            float drift = (currentVelocity + frequency * offset) * deltaTime;
            currentVelocity = (currentVelocity - frequency * drift) * decay;
            return target + (offset + drift) * decay;
        }

        /// <summary>
        /// SmoothDamp toward the target angle taken the short way round.
        /// </summary>
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float delta = ((target - current) % 360f + 540f) % 360f - 180f;
            return SmoothDamp(current, current + delta, ref currentVelocity, smoothTime);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public struct Color32
    {
        private readonly byte r;
        private readonly byte g;
        private readonly byte b;
        private readonly byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin => x;
        public float yMax => y + height;
    }

    /// <summary>
    /// A style's border or padding; the stand-in draws nothing, so the sizes are not kept.
    /// </summary>
    public sealed class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom)
        {
        }
    }

    public struct LayerMask
    {
        private int value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static implicit operator int(LayerMask mask) => mask.value;
    }
}
