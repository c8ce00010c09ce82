using System;
using UnityEngine;

/// <summary>
/// One wheel of the truck: its collider, its graphics, whether it steers or drives, and the speeds
/// that UpdateWheelGraphics measures at its contact point.
/// </summary>
[Serializable]
public class Wheel
{
    public WheelCollider collider;

    public Transform wheelGraphic;

    public Transform tireGraphic;

    public bool steerWheel;

    public bool driveWheel;

    public Vector3 wheelVelo;

    public Vector3 groundSpeed;
}
