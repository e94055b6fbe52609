using System.Collections.Generic;
using UnityEngine;

public class DiscoBall : MonoBehaviour
{
    //The rotation
    private Vector3 discoRot;

    //The lights that are controlled by this script
    [HideInInspector]
    public List<Light> lights;

    //our angle direction multipliers
    int[] signs = { 1, -1, 1 };


    //The color, which is in hue rotation between 0 to 1 (an HSV color)
    private Vector3 color;
    private Vector3 angle;

    void Start()
    {
        color = new Vector3(0, .3f, .6f);
        angle = new Vector3(60, 45, 52.5f);

        for (int i = 0; i < lights.Count; i++)
        {
            // Widens each light's range by 5 per unit of average scale above 1; scale 3 adds 10,
            // scale 1 adds nothing.
            lights[i].range += Mathf.Round(Vector3Average(transform.localScale)) * 5 - 5;
        }
    }

    //This rotates the indicator
    void Update()
    {
        //updates orientation
        discoRot += new Vector3(0, 45 * Time.deltaTime, 0);
        transform.localEulerAngles = discoRot;

        //if there are 3 lights controlled
        if (lights.Count == 3)
        {
            //using the color variable, this should set all the colors of the lights controled by the script
            lights[0].color = Color.HSVToRGB(color.x, 1, 1, true);
            lights[1].color = Color.HSVToRGB(color.y, 1, 1, true);
            lights[2].color = Color.HSVToRGB(color.z, 1, 1, true);

            //this rotates the spotlights
            lights[0].transform.localEulerAngles = new Vector3(angle.x, lights[0].transform.localEulerAngles.y, lights[0].transform.localEulerAngles.z);
            lights[1].transform.localEulerAngles = new Vector3(angle.y, lights[1].transform.localEulerAngles.y, lights[1].transform.localEulerAngles.z);
            lights[2].transform.localEulerAngles = new Vector3(angle.z, lights[2].transform.localEulerAngles.y, lights[2].transform.localEulerAngles.z);
        }

        // Steps are per frame, not per second, so the speed of hue and tilt changes depends on
        // frame rate.
        color = new Vector3(SpinColorWheel(color.x), SpinColorWheel(color.y), SpinColorWheel(color.z));
        angle = new Vector3(UpdateAngle(angle.x, 0), UpdateAngle(angle.y, 1), UpdateAngle(angle.z, 2));
    }

    //Makes the lights spin through the colors of the hue wheel, wrapping back to the start
    private float SpinColorWheel(float color)
    {



        // Hue wraps back to 0 after passing 1, stepping by 0.0025 each frame.
        if (color >= 1)
            color = 0;
        else
            color += .0025f;

        return color;
    }

    //Updates the angles, by making them switch signs if they reach a specific amount. 
    private float UpdateAngle(float angle, int spot)
    {
        // Reverses direction at the 45 and 60 bounds, so each tilt swings back and forth between
        // them in steps of 0.25.
        if (angle >= 60 || angle <= 45)
        {
            signs[spot] = -signs[spot];
        }

        angle += signs[spot] * .25f;

        return angle;
    }

    //Returns the average of the vector's components
    private float Vector3Average(Vector3 myVector)
    {
        float average = myVector.x + myVector.y + myVector.z;
        average /= 3;

        return average;
    }
}
