// A plain stand-in for the Unity engine, which can't be had here. It holds only the members that
// truck.cs and the example call, written from those callers. It simulates no physics and renders
// nothing: the host part (the example or a test) sets the velocity, the input axes and the bounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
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

        public static Vector3 right
        {
            get { return new Vector3(1, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return From(ToNumerics(a) + ToNumerics(b));
        }

        public static Vector3 operator -(Vector3 a)
        {
            return From(-ToNumerics(a));
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return From(ToNumerics(a) * d);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", this.x, this.y, this.z);
        }

        internal static Numerics.Vector3 ToNumerics(Vector3 v)
        {
            return new Numerics.Vector3(v.x, v.y, v.z);
        }

        internal static Vector3 From(Numerics.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    public struct Quaternion
    {
        public float x;

        public float y;

        public float z;

        public float w;

        internal static Numerics.Quaternion ToNumerics(Quaternion q)
        {
            return new Numerics.Quaternion(q.x, q.y, q.z, q.w);
        }

        internal static Quaternion From(Numerics.Quaternion q)
        {
            return new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public struct JointSpring
    {
        public float spring;

        public float damper;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip;

        public float extremumValue;

        public float asymptoteSlip;

        public float asymptoteValue;

        public float stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
    }

    public class GameObject
    {
        public string name;

        public readonly Transform transform;

        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            this.transform = (Transform)this.AddComponent(typeof(Transform));
        }

        public Component AddComponent(Type componentType)
        {
            // The new component gets no Awake or OnEnable call, unlike Unity, which sends these to
            // a script as it is added.
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            this.components.Add(component);
            return component;
        }

        internal Component GetComponent(Type type)
        {
            return this.components.Find(type.IsInstanceOfType);
        }

        internal List<Component> GetComponents(Type type)
        {
            return this.components.FindAll(type.IsInstanceOfType);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return (Rigidbody)this.gameObject.GetComponent(typeof(Rigidbody)); }
        }

        public Renderer renderer
        {
            get { return (Renderer)this.gameObject.GetComponent(typeof(Renderer)); }
        }

        /// <summary>
        /// The object's own components of that type first, then its descendants', depth first.
        /// </summary>
        public Component[] GetComponentsInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            this.transform.Collect(type, found);
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        private const float DegreesToRadians = MathF.PI / 180;

        private readonly List<Transform> children = new List<Transform>();

        private Transform parentTransform;

        private Numerics.Vector3 localOffset;

        private Numerics.Quaternion localTurn = Numerics.Quaternion.Identity;

        public string name
        {
            get { return this.gameObject.name; }
        }

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return this.parentTransform; }
            set
            {
                Vector3 worldPosition = this.position;
                Quaternion worldRotation = this.rotation;
                this.parentTransform?.children.Remove(this);
                this.parentTransform = value;
                value?.children.Add(this);
                this.position = worldPosition;
                this.rotation = worldRotation;
            }
        }

        public Vector3 localPosition
        {
            get { return Vector3.From(this.localOffset); }
            set { this.localOffset = Vector3.ToNumerics(value); }
        }

        public Vector3 position
        {
            get
            {
                if (this.parentTransform == null)
                {
                    return this.localPosition;
                }
                return this.parentTransform.position + Vector3.From(Numerics.Vector3.Transform(this.localOffset, this.parentTransform.WorldTurn));
            }
            set
            {
                if (this.parentTransform == null)
                {
                    this.localPosition = value;
                    return;
                }
                Numerics.Vector3 offset = Vector3.ToNumerics(value + -this.parentTransform.position);
                this.localOffset = Numerics.Vector3.Transform(offset, Numerics.Quaternion.Inverse(this.parentTransform.WorldTurn));
            }
        }

        public Quaternion rotation
        {
            get { return Quaternion.From(this.WorldTurn); }
            set
            {
                Numerics.Quaternion turn = Quaternion.ToNumerics(value);
                this.localTurn = this.parentTransform == null ? turn : Numerics.Quaternion.Inverse(this.parentTransform.WorldTurn) * turn;
            }
        }

        /// <summary>
        /// Degrees, applied about z, then x, then y.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get
            {
                Numerics.Quaternion q = this.localTurn;
                float x = MathF.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1));
                float y = MathF.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y));
                float z = MathF.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z));
                // The angles come out from -180 to 180, and x only from -90 to 90, unlike Unity,
                // which gives each angle in the range 0 to 360.
                return new Vector3(x, y, z) * (1 / DegreesToRadians);
            }
            set { this.localTurn = Euler(value); }
        }

        public Vector3 up
        {
            get { return Vector3.From(Numerics.Vector3.Transform(Numerics.Vector3.UnitY, this.WorldTurn)); }
        }

        private Numerics.Quaternion WorldTurn
        {
            get { return this.parentTransform == null ? this.localTurn : this.parentTransform.WorldTurn * this.localTurn; }
        }

        /// <summary>
        /// Turns about the transform's own axes, in degrees.
        /// </summary>
        public void Rotate(Vector3 eulerAngles)
        {
            this.localTurn = this.localTurn * Euler(eulerAngles);
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Vector3.From(Numerics.Vector3.Transform(Vector3.ToNumerics(direction), Numerics.Quaternion.Inverse(this.WorldTurn)));
        }

        public override string ToString()
        {
            return this.name;
        }

        internal void Collect(Type type, List<Component> found)
        {
            found.AddRange(this.gameObject.GetComponents(type));
            foreach (Transform child in this.children)
            {
                child.Collect(type, found);
            }
        }

        private static Numerics.Quaternion Euler(Vector3 degrees)
        {
            Vector3 radians = degrees * DegreesToRadians;
            return Numerics.Quaternion.CreateFromYawPitchRoll(radians.y, radians.x, radians.z);
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            // This writes to standard output, unlike Unity, which sends the message to its debug
            // log.
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Nothing moves the body: the host part sets its velocity.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public Vector3 centerOfMass;

        /// <summary>
        /// The body has no spin here, so every point moves at its velocity.
        /// </summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            // The point is ignored, unlike Unity, which adds the part of the point's speed that
            // comes from the body's angular velocity about its center of mass.
            return this.velocity;
        }
    }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public class WheelCollider : Component
    {
        public float radius;

        public float suspensionDistance;

        public JointSpring suspensionSpring;

        public WheelFrictionCurve forwardFriction;

        public WheelFrictionCurve sidewaysFriction;

        public float steerAngle;

        public float motorTorque;

        public float brakeTorque;

        /// <summary>
        /// The ground is flat at y = 0: the wheel touches it when its lowest point at full travel
        /// reaches it, and the hit is straight below the collider.
        /// </summary>
        public bool GetGroundHit(out WheelHit hit)
        {
            Vector3 center = this.transform.position;
            hit = new WheelHit();
            if (center.y - this.suspensionDistance - this.radius > 0)
            {
                return false;
            }
            hit.point = new Vector3(center.x, 0, center.z);
            return true;
        }
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// The value the host part set for the axis, or 0 for an axis never set.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            // Unity has no way to set an axis from code, and it throws for an axis name that is
            // not defined in its input settings.
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is a fixed, writable 0.02 seconds, unlike Unity, where deltaTime is read-only and
        /// is measured each frame outside FixedUpdate.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws when min is greater than max, unlike Unity's Mathf.Clamp, which
            // returns a value instead.
            return Math.Clamp(value, min, max);
        }
    }
}
