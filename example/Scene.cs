using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Does the engine's part for the truck: lays it out as its scene would hold it, loads it, and runs
/// one frame for each line of standard input.
/// </summary>
public static class Scene
{
    private static readonly string[] axisNames = { "Horizontal", "Vertical", "Fire1", "Fire2" };

    /// <summary>
    /// Builds the truck at the origin, facing +z, with a wheel at each corner resting on the ground,
    /// and runs the script's top-level code as the engine does when the object loads.
    /// </summary>
    public static truck Load()
    {
        GameObject body = new GameObject("Truck");
        body.AddComponent(typeof(Rigidbody));
        truck script = (truck)body.AddComponent(typeof(truck));
        GameObject center = new GameObject("Center Of Mass");
        center.transform.parent = body.transform;
        center.transform.localPosition = new Vector3(0, 0.5f, 0.2f);
        script.centerOfMass = center.transform;
        script.frontWheels = new Transform[] { AddWheel(body, "Front Left Wheel", -1, 1.5f), AddWheel(body, "Front Right Wheel", 1, 1.5f) };
        script.rearWheels = new Transform[] { AddWheel(body, "Rear Left Wheel", -1, -1.5f), AddWheel(body, "Rear Right Wheel", 1, -1.5f) };
        script.Main();
        return script;
    }

    /// <summary>
    /// Sets the axes Horizontal, Vertical, Fire1 and Fire2, and the truck's velocity when three more
    /// values follow, then runs the physics step and the frame update.
    /// </summary>
    public static void Step(truck script, params float[] values)
    {
        for (int i = 0; i < axisNames.Length; i++)
        {
            Input.SetAxis(axisNames[i], values[i]);
        }
        if (values.Length >= 7)
        {
            script.rigidbody.velocity = new Vector3(values[4], values[5], values[6]);
        }
        script.FixedUpdate();
        script.Update();
    }

    public static void Main()
    {
        truck script = Load();
        script.Start();
        // The colliders were made front wheels first, in the order of the wheel arrays.
        Transform[] graphics = new Transform[script.frontWheels.Length + script.rearWheels.Length];
        script.frontWheels.CopyTo(graphics, 0);
        script.rearWheels.CopyTo(graphics, script.frontWheels.Length);
        Component[] colliders = script.GetComponentsInChildren(typeof(WheelCollider));
        int frame = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Step(script, Array.ConvertAll(words, word => float.Parse(word, CultureInfo.InvariantCulture)));
            frame++;
            Console.WriteLine("frame " + frame);
            for (int i = 0; i < colliders.Length; i++)
            {
                WheelCollider collider = (WheelCollider)colliders[i];
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}: steer {1} motor {2} brake {3} grip {4} at {5}",
                    graphics[i].name, collider.steerAngle, collider.motorTorque, collider.brakeTorque, collider.forwardFriction.extremumValue, graphics[i].position));
            }
        }
    }

    /// <summary>
    /// A wheel object with a child transform, and under that the tire, rendered 1.44 high.
    /// </summary>
    private static Transform AddWheel(GameObject body, string name, float x, float z)
    {
        GameObject wheel = new GameObject(name);
        GameObject hub = new GameObject(name + " Hub");
        GameObject tire = new GameObject(name + " Tire");
        hub.transform.parent = wheel.transform;
        tire.transform.parent = hub.transform;
        ((Renderer)tire.AddComponent(typeof(Renderer))).bounds.size = new Vector3(1.44f, 1.44f, 0.5f);
        wheel.transform.parent = body.transform;
        wheel.transform.localPosition = new Vector3(x, 0.72f, z);
        return wheel.transform;
    }
}
