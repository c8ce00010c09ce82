/*
 * Checks the truck script against the stub engine by driving it the way the example does. Each
 * test gets a fresh truck that the constructor loads, starts and reads the private wheel list
 * from, so wheel indexes 0 and 1 are the steering front wheels and 2 and 3 the rear drive wheels.
 * Tests feed the axes, and optionally a velocity, through Scene.Step, then read the colliders and
 * graphics. The helpers step twice with the same input so that FixedUpdate acts on what Update
 * read.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Loads the truck through the example's layout and runs it as the example does. Input axes are
/// shared by the whole engine, so these tests run one at a time in this one class. FixedUpdate acts
/// on the input that the frame before read in Update, so a new input shows from its second frame.
/// </summary>
public class TruckTests
{
    private readonly truck script = Scene.Load();

    private readonly Wheel[] wheels;

    public TruckTests()
    {
        this.script.Start();
        // The wheel list is non-public, so it is read by reflection; this is the script's own
        // array, so wheel state seen through it follows every later step.
        this.wheels = (Wheel[])typeof(truck).GetField("wheels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.script);
    }

    [Fact]
    public void StartSetsUpCollidersUnderTheTruck()
    {
        Assert.Equal(4, this.wheels.Length);
        for (int i = 0; i < 4; i++)
        {
            WheelCollider collider = this.wheels[i].collider;
            Assert.Same(this.script.transform, collider.transform.parent);
            Assert.Equal(i < 2 ? 18000 : 9000, collider.suspensionSpring.spring);
            Assert.Equal(50, collider.suspensionSpring.damper);
            Assert.Equal(0.1f, collider.suspensionDistance);
            // 0.72 is half the 1.44 tire height that the example gives the renderer bounds, so it
            // is compared to five places.
            Assert.Equal(0.72f, collider.radius, 5);
            Assert.Equal(i < 2, this.wheels[i].steerWheel);
            Assert.Equal(i >= 2, this.wheels[i].driveWheel);
        }
        // The front wheels are moved under a steer column named after the wheel, while the rear
        // wheels stay directly under the body.
        Assert.Equal("Front Left Wheel Steer Column", this.script.frontWheels[0].parent.name);
        Assert.Equal("Front Right Wheel Steer Column", this.script.frontWheels[1].parent.name);
        Assert.Same(this.script.transform, this.script.rearWheels[0].parent);
    }

    [Fact]
    public void UpdateReadsSteerThrottleHandbrakeAndBrakeFromTheAxes()
    {
        // A single step is enough here, because Step runs Update after FixedUpdate and the fields
        // are read straight after Update.
        Scene.Step(this.script, 0.5f, -1, 0.25f, 0.75f);
        Assert.Equal(0.5f, this.script.steer);
        Assert.Equal(-1, this.script.throttle);
        Assert.Equal(0.25f, this.script.pbrake);
        Assert.Equal(0.75f, this.script.brake);
    }

    [Fact]
    public void ThrottleDrivesTheRearWheelsOnlyBelowTheSpeedCap()
    {
        // The velocity is along world z, which is forward for the unturned truck. The cap falls
        // between 4.9 and 5 going forward and between 1.4 and 1.5 going back.
        Assert.Equal(new float[] { 0, 0, 100, 100 }, this.MotorTorques(0));
        Assert.Equal(100, this.MotorTorques(4.9f)[3]);
        Assert.Equal(0, this.MotorTorques(5)[2]);
        Assert.Equal(100, this.MotorTorques(-1.4f)[2]);
        Assert.Equal(0, this.MotorTorques(-1.5f)[3]);
    }

    [Fact]
    public void HandbrakeReplacesTheBrakeOnDriveWheelsOnly()
    {
        Scene.Step(this.script, 0, 0, 0.5f, 0.4f);
        Scene.Step(this.script, 0, 0, 0.5f, 0.4f);
        // A brake of 0.4 shows as 20 on every wheel, and a handbrake of 0.5 as 250, but only on
        // the drive wheels at 2 and 3.
        Assert.Equal(new float[] { 20, 20, 250, 250 }, this.Brakes());
        Scene.Step(this.script, 0, 0, 0, 0.4f);
        Scene.Step(this.script, 0, 0, 0, 0.4f);
        Assert.Equal(new float[] { 20, 20, 20, 20 }, this.Brakes());
    }

    [Fact]
    public void SteeringMovesOneDegreeAStepTowardTheLock()
    {
        // This first step only makes Update read the input, so the angle starts moving from the
        // next step.
        Scene.Step(this.script, 1, 0, 0, 0);
        for (int step = 1; step <= 12; step++)
        {
            Scene.Step(this.script, 1, 0, 0, 0);
            // One degree is added each step until the angle reaches 10, and the rear wheel stays
            // at 0 throughout.
            Assert.Equal(System.Math.Min(step, 10), this.wheels[0].collider.steerAngle);
            Assert.Equal(0, this.wheels[2].collider.steerAngle);
        }
        Scene.Step(this.script, -0.5f, 0, 0, 0);
        Scene.Step(this.script, -0.5f, 0, 0, 0);
        // One step at -0.5 takes the angle from 10 down to 9, and the other front wheel carries
        // the same angle.
        Assert.Equal(9, this.wheels[1].collider.steerAngle);
        for (int step = 0; step < 9; step++)
        {
            Scene.Step(this.script, 0.25f, 0, 0, 0);
        }
        // Nine steps at 0.25 walk the angle down from 9 a degree at a time and stop it at 2.5
        // rather than below.
        Assert.Equal(2.5f, this.wheels[0].collider.steerAngle);
    }

    [Fact]
    public void GripFallsWithSidewaysSpeedInBothDirections()
    {
        foreach (float sideways in new float[] { 10, -10 })
        {
            // The sideways speed goes along world x in both signs, and both friction curves must
            // come out the same for either sign.
            Scene.Step(this.script, 0, 0, 0, 0, sideways, 0, 0);
            foreach (Wheel wheel in this.wheels)
            {
                Assert.Equal(200, wheel.collider.forwardFriction.extremumValue);
                Assert.Equal(100, wheel.collider.forwardFriction.asymptoteValue);
                Assert.Equal(200, wheel.collider.sidewaysFriction.extremumValue);
                Assert.Equal(100, wheel.collider.sidewaysFriction.asymptoteValue);
            }
        }
        // At 17.4 sideways, the rear wheel's grip has fallen all the way to 0.
        Scene.Step(this.script, 0, 0, 0, 0, 17.4f, 0, 0);
        Assert.Equal(0, this.wheels[3].collider.sidewaysFriction.extremumValue);
        Assert.Equal(0, this.wheels[3].collider.forwardFriction.asymptoteValue);
    }

    [Fact]
    public void WheelGraphicsSitOnTheGroundAndHangWhenLifted()
    {
        Scene.Step(this.script, 0, 0, 0, 0);
        foreach (Wheel wheel in this.wheels)
        {
            Vector3 collider = wheel.collider.transform.position;
            // On the ground, each graphic's center sits 0.72 up, one tire radius, straight under
            // its collider.
            AssertNear(new Vector3(collider.x, 0.72f, collider.z), wheel.wheelGraphic.position);
        }
        // Lifted to 5, the colliders can no longer reach y = 0, so each graphic hangs the 0.1
        // suspension distance below its collider.
        this.script.transform.position = new Vector3(0, 5, 0);
        Scene.Step(this.script, 0, 0, 0, 0);
        foreach (Wheel wheel in this.wheels)
        {
            Vector3 collider = wheel.collider.transform.position;
            AssertNear(new Vector3(collider.x, collider.y - 0.1f, collider.z), wheel.wheelGraphic.position);
        }
    }

    [Fact]
    public void SteerColumnsFollowTheSteerAngleAndRollingWheelsSpin()
    {
        for (int step = 0; step < 4; step++)
        {
            Scene.Step(this.script, 1, 0, 0, 0, 0, 0, 3);
        }
        // The first step only reads the input and each of the next three turns one degree, so the
        // column's local y angle is 3.
        Assert.Equal(3, this.script.frontWheels[0].parent.localEulerAngles.y, 3);
        // 3 m/s at grip 300 turns the wheel 3 * 300 / 250 / 0.72 = 5 rad/s, 0.1 rad a 0.02 s frame.
        Assert.Equal(4 * 5.7296f, this.script.rearWheels[0].localEulerAngles.x, 2);
        Assert.Equal(4 * 5.7296f, this.script.frontWheels[1].localEulerAngles.x, 2);
    }

    [Fact]
    public void FixedUpdateBeforeMainDoesNothing()
    {
        GameObject body = new GameObject("Truck");
        body.AddComponent(typeof(Rigidbody));
        // This body skips Load and Main, so it has no wheels and FixedUpdate leaves trace at 0
        // even at full throttle.
        truck unloaded = (truck)body.AddComponent(typeof(truck));
        unloaded.throttle = 1;
        unloaded.FixedUpdate();
        Assert.Equal(0, unloaded.trace);
    }

    [Fact]
    public void CenterOfMassIsTheChildsLocalPositionOrTheRigidbodysOwn()
    {
        truck moved = Scene.Load();
        // Moving the body before Start shows that the center of mass is copied from the child's
        // local position, not its world position.
        moved.transform.position = new Vector3(3, 0, 0);
        moved.Start();
        Assert.Equal(moved.centerOfMass.localPosition, moved.rigidbody.centerOfMass);
        truck other = Scene.Load();
        // With no center-of-mass child, Start keeps the value already on the rigidbody.
        other.centerOfMass = null;
        other.rigidbody.centerOfMass = new Vector3(0, 0.3f, 0);
        other.Start();
        Assert.Equal(new Vector3(0, 0.3f, 0), other.rigidbody.centerOfMass);
    }

    private float[] MotorTorques(float forwardSpeed)
    {
        // The second identical step lets FixedUpdate use the throttle that the first step's Update
        // read.
        Scene.Step(this.script, 0, 1, 0, 0, 0, 0, forwardSpeed);
        Scene.Step(this.script, 0, 1, 0, 0, 0, 0, forwardSpeed);
        return System.Array.ConvertAll(this.wheels, wheel => wheel.collider.motorTorque);
    }

    private float[] Brakes()
    {
        return System.Array.ConvertAll(this.wheels, wheel => wheel.collider.brakeTorque);
    }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        // Each axis is compared to four decimal places, because positions pass through quaternion
        // rotations.
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
        Assert.Equal(expected.z, actual.z, 4);
    }
}
