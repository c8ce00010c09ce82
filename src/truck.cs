/*
 * Drives a Unity rigidbody vehicle through WheelColliders built at startup from the assigned wheel
 * transforms. Main sizes the wheels array to hold the front and rear wheels. Start then creates
 * one collider per wheel transform, front wheels first, and sets the center of mass. Each frame,
 * Update reads the input axes into throttle, steer and the brakes, and moves the wheel meshes to
 * follow the collider contacts. Each physics step, FixedUpdate turns those values into motor
 * torque, brake torque, steer angle and friction that weakens with sideways speed, while the
 * public trace fields expose intermediate values.
 */
using System;
using UnityEngine;

[Serializable]
public class truck : MonoBehaviour
{
    public Transform centerOfMass;

    public Transform[] frontWheels;

    public Transform[] rearWheels;

    private Transform[] brakeLights;

    private bool canSteer;

    private bool canDrive;

    /// <summary>
    /// Allocated by Main and filled by SetupWheelColliders, with front wheels at the lower indices
    /// and rear wheels after them.
    /// </summary>
    private Wheel[] wheels;

    /// <summary>
    /// Overwritten in SetupWheel with half the tire height, so the last wheel set up decides the
    /// radius shared by every wheel.
    /// </summary>
    private float wheelRadius = 0.72f;

    public float suspensionRange = 0.1f;

    public float suspensionDamper = 50;

    public float suspensionSpringFront = 18000;

    public float suspensionSpringRear = 9000;

    /// <summary>
    /// Sideways friction given to each collider at setup; UpdateFriction later replaces it with
    /// wfcS.
    /// </summary>
    private WheelFrictionCurve wfc;

    /// <summary>
    /// Curve whose peak and asymptote values UpdateFriction lowers as sideways speed grows.
    /// </summary>
    private WheelFrictionCurve wfcS;

    /// <summary>
    /// Body velocity in the truck's local axes, refreshed in Update; its z is forward speed, which
    /// ApplyThrottle reads.
    /// </summary>
    private Vector3 relativeVelocity;

    public float throttle;

    public float steer;

    public float brake;

    public float pbrake;

    /// <summary>
    /// Steer angle in degrees reached at a full steer input of 1.
    /// </summary>
    public int maximumTurn = 10;

    public int minimumTurn = 10;

    /// <summary>
    /// Diagnostics: trace holds the fourth wheel's forward friction peak, trace1 a wheel graphic's
    /// rotation x, and trace2 either the forward speed or the last motor torque.
    /// </summary>
    public float trace;

    public float trace1;

    public float trace2;

    /// <summary>
    /// Index of the wheel last handled by UpdateWheelGraphics.
    /// </summary>
    public float wheelCount;

    public virtual void Start()
    {
        this.SetupWheelColliders();
        this.SetupCenterOfMass();
    }

    public virtual void Update()
    {
        // Local axes make z the speed along the truck's own forward direction, whatever its
        // heading.
        this.relativeVelocity = this.transform.InverseTransformDirection(this.rigidbody.velocity);
        this.trace2 = this.relativeVelocity.z;
        this.GetInput();
        this.UpdateWheelGraphics(this.relativeVelocity);
    }

    public virtual void FixedUpdate()
    {
        // Skips physics until Main has allocated the wheel array.
        if (wheels == null) return;
        // This local copy feeds only UpdateFriction; ApplyThrottle reads the field set in Update.
        Vector3 relativeVelocity = this.transform.InverseTransformDirection(this.rigidbody.velocity);
        this.ApplyThrottle();
        this.ApplyBrake();
        this.ApplySteering();
        this.UpdateFriction(relativeVelocity);
        // Reads the fourth wheel, so this needs at least four wheels in total.
        this.trace = this.wheels[3].collider.forwardFriction.extremumValue;
    }

    public virtual void GetInput()
    {
        // These values feed ApplySteering, ApplyThrottle and ApplyBrake in the next physics step.
        this.steer = Input.GetAxis("Horizontal");
        this.throttle = Input.GetAxis("Vertical");
        this.pbrake = Input.GetAxis("Fire1");
        this.brake = Input.GetAxis("Fire2");
    }

    public virtual void updateWheelGraph()
    {
    }

    public virtual void SetupWheelColliders()
    {
        // The curves must exist first because SetupWheel assigns wfc to each collider.
        this.SetupWheelFrictionCurve();
        // One index runs across both loops, so two front and two rear wheels land at 0, 1 and then
        // 2, 3.
        int i = 0;
        
        foreach (Transform wheelTransform in this.frontWheels)
        {
			print (wheelTransform);
            this.wheels[i] = this.SetupWheel(wheelTransform, true);
            i++;
        }
        foreach (Transform wheelTransform in this.rearWheels)
        {
            this.wheels[i] = this.SetupWheel(wheelTransform, false);
            i++;
        }
    }

    public virtual void SetupWheelFrictionCurve()
    {
        this.wfc = new WheelFrictionCurve();
        this.wfc.extremumSlip = 1;
        this.wfc.extremumValue = 50;
        this.wfc.asymptoteSlip = 2;
        this.wfc.asymptoteValue = 25;
        this.wfc.stiffness = 5;
        this.wfcS = new WheelFrictionCurve();
        this.wfcS.extremumSlip = 1;
        this.wfcS.extremumValue = 300;
        this.wfcS.asymptoteSlip = 2;
        this.wfcS.asymptoteValue = 150;
        this.wfcS.stiffness = 5;
    }

    /// <summary>
    /// Creates a child object at the wheel's pose carrying a WheelCollider, sets its suspension and
    /// radius, and wraps it in a Wheel; front wheels also get a steering pivot.
    /// </summary>
    public virtual Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel)
    {
        GameObject obj;
        print(wheelTransform.name);
        
        // Names with a dash at index 15 take this branch, whose steps match the other branch.
        if(wheelTransform.name.Length > 15 && wheelTransform.name[15] == '-')
        {
            print(wheelTransform.name);
            obj = new GameObject(wheelTransform.name + " Collider");
            print(wheelTransform.position);
            obj.transform.position = wheelTransform.position; 
            obj.transform.parent = this.transform;
            obj.transform.rotation = wheelTransform.rotation; 
        }
        else
        {
            obj = new GameObject(wheelTransform.name + " Collider");
            print(wheelTransform.position);
            obj.transform.position = wheelTransform.position;
            obj.transform.parent = this.transform;
            obj.transform.rotation = wheelTransform.rotation;
        }

        WheelCollider wheelCollider = (WheelCollider)obj.AddComponent(typeof(WheelCollider));
        wheelCollider.suspensionDistance = this.suspensionRange;
        // JointSpring is a struct, so it is edited as a copy and written back below.
        JointSpring spring = wheelCollider.suspensionSpring;
        if (isFrontWheel)
        {
            spring.spring = this.suspensionSpringFront;
        }
        else
        {
            spring.spring = this.suspensionSpringRear;
        }
        spring.damper = this.suspensionDamper;
        wheelCollider.suspensionSpring = spring;
        Wheel wheel = new Wheel();
        wheel.collider = wheelCollider;
        wheelCollider.sidewaysFriction = this.wfc;
        wheel.wheelGraphic = wheelTransform;
        // Takes the third Transform from GetComponentsInChildren, whose list includes
        // wheelTransform itself, so the hierarchy needs at least three Transforms.
        wheel.tireGraphic = (Transform)wheelTransform.GetComponentsInChildren(typeof(Transform))[2];
        // Radius is half the tire renderer's world height; for example, a height of 1.44 gives
        // 0.72.
        this.wheelRadius = wheel.tireGraphic.renderer.bounds.size.y / 2;
        wheel.collider.radius = this.wheelRadius;
        if (isFrontWheel)
        {
            wheel.steerWheel = true;
            // Inserts a pivot between the truck and the wheel graphic, so steering turns the pivot
            // about y while the wheel spins about its own x.
            obj = new GameObject(wheelTransform.name + " Steer Column");
            obj.transform.position = wheelTransform.position;
            obj.transform.rotation = wheelTransform.rotation;
            obj.transform.parent = this.transform;
            wheelTransform.parent = obj.transform;
        }
        else
        {
            wheel.driveWheel = true;
        }
        return wheel;
    }

    /// <summary>
    /// Without a marker, the rigidbody keeps its computed center of mass.
    /// </summary>
    public virtual void SetupCenterOfMass()
    {
        if (this.centerOfMass != null)
        {
            this.rigidbody.centerOfMass = this.centerOfMass.localPosition;
        }
    }

    public virtual void UpdateWheelGraphics(Vector3 relativeVelocity)
    {
        // Starts at -1 so the first increment yields index 0.
        this.wheelCount = -1;
        foreach (Wheel wheel in this.wheels)
        {
            this.wheelCount += 1;
            WheelCollider wheelCollider = wheel.collider;
            WheelHit hit = new WheelHit();
            // This quaternion component serves as the starting spin value when the wheel is off
            // the ground.
            float wheelRotationX = wheel.wheelGraphic.rotation.x;
            if (wheelCollider.GetGroundHit(out hit))
            {
                // Sets the graphic's height to the contact point plus the wheel radius, keeping
                // the collider's x and z.
                wheel.wheelGraphic.position = new Vector3 (wheelCollider.transform.position.x, hit.point.y + this.wheelRadius, wheelCollider.transform.position.z);
                wheel.wheelVelo = this.rigidbody.GetPointVelocity(hit.point);
                wheel.groundSpeed = wheelCollider.transform.InverseTransformDirection(wheel.wheelVelo);
                // Scales local forward ground speed by the forward friction peak over 250; for
                // example, speed 5 with a peak of 300 gives 6.
                wheelRotationX = wheel.groundSpeed.z * 1 / 250 * wheelCollider.forwardFriction.extremumValue;
            }
            else
            {
                // In the air, the graphic hangs at full suspension travel below the collider.
                wheel.wheelGraphic.position = wheelCollider.transform.position + -wheelCollider.transform.up * this.suspensionRange;
                if (wheel.steerWheel)
                {
                    wheelRotationX = 0.9f * wheelRotationX;
                }
                else
                {
                    // Drive wheels also scale by throttle, so zero throttle stops their airborne
                    // spin.
                    wheelRotationX = 0.9f * this.throttle * wheelRotationX;
                }
            }
            if (wheel.steerWheel)
            {
                Vector3 eulerAngles = wheel.wheelGraphic.parent.localEulerAngles;
                // Copies the collider's steer angle onto the pivot's yaw.
                eulerAngles.y = wheelCollider.steerAngle;
                wheel.wheelGraphic.parent.localEulerAngles = eulerAngles;
                // Dividing by the radius gives radians per second; 57.29578 converts this to
                // degrees, and deltaTime scales it to this frame.
                wheel.wheelGraphic.Rotate(Vector3.right * (wheelRotationX / this.wheelRadius) * Time.deltaTime * 57.29578f);
            }
            else if (wheel.driveWheel)
            {
                wheel.wheelGraphic.Rotate(Vector3.right * (wheelRotationX / this.wheelRadius) * Time.deltaTime * 57.29578f);
            }
            this.trace1 = wheel.wheelGraphic.rotation.x;
        }
    }

    public virtual void UpdateFriction(Vector3 relativeVelocity)
    {
        // Only the squared sideways speed matters, so sliding left or right weakens grip equally.
        float sidewaysSpeedSquared = relativeVelocity.x * relativeVelocity.x;
        // A sideways speed of 10 gives 100, dropping the peak to 200 and the asymptote to 100;
        // from about 17.3 upward both reach 0.
        this.wfcS.extremumValue = Mathf.Clamp(300 - sidewaysSpeedSquared, 0, 300);
        this.wfcS.asymptoteValue = Mathf.Clamp(150 - sidewaysSpeedSquared / 2, 0, 150);
        // Both branches give every wheel wfcS for both sideways and forward friction, replacing
        // the wfc set during setup.
        foreach (Wheel wheel in this.wheels)
        {
            if (wheel.steerWheel)
            {
               wheel.collider.sidewaysFriction = wfcS;
               wheel.collider.forwardFriction  = wfcS;
            }
            else
            {
                wheel.collider.sidewaysFriction = wfcS;
                wheel.collider.forwardFriction  = wfcS;
            }
        }
    }

    public virtual void ApplySteering()
    {
        foreach (Wheel wheel in this.wheels)
        {
            WheelCollider wheelCollider = wheel.collider;
            if (wheel.steerWheel)
            {
                // The angle moves at most 1 degree per physics step toward steer * maximumTurn, so
                // full lock at 10 takes 10 steps, and within 1 degree it takes the target.
                if (wheelCollider.steerAngle < this.steer * this.maximumTurn - 1)
                {
                    wheelCollider.steerAngle = wheelCollider.steerAngle + 1;
                }
                else if (wheelCollider.steerAngle > this.steer * this.maximumTurn + 1)
                {
                    wheelCollider.steerAngle = wheelCollider.steerAngle - 1;
                }
                else
                {
                    wheelCollider.steerAngle = this.steer * this.maximumTurn;
                }
            }
        }
    }

    public virtual void ApplyThrottle()
    {
        foreach (Wheel wheel in this.wheels)
        {
            WheelCollider wheelCollider = wheel.collider;
            if (wheel.driveWheel)
            {
                // Torque applies only while forward speed is between -1.5 and 5, so full throttle
                // gives 100 there and nothing beyond that range.
                if (this.relativeVelocity.z < 5 && this.relativeVelocity.z > -1.5f)
                {
                    wheelCollider.motorTorque = this.throttle * 100;
                }
                else
                {
                    wheelCollider.motorTorque = 0;
                }
            }
            // Overwritten for each wheel, so it ends with the last wheel's torque.
            this.trace2 = wheelCollider.motorTorque;
        }
    }

    public virtual void ApplyBrake()
    {
        foreach (Wheel wheel in this.wheels)
        {
            WheelCollider wheelCollider = wheel.collider;
            // Drive wheels use pbrake at 500 per unit when it is non-zero; otherwise a wheel gets
            // brake at 50 per unit, so brake 1 gives 50.
            if (wheel.driveWheel && this.pbrake != 0)
            {
                wheelCollider.brakeTorque = this.pbrake * 500;
            }
            else
            {
                wheelCollider.brakeTorque = this.brake * 50;
            }
        }
    }

    public virtual void Main()
    {
		// SetupWheelColliders writes into this array by index, so Main must run before Start.
		wheels = new Wheel[frontWheels.Length + rearWheels.Length];
    }
}
