/*
 * Each frame, adds a random step to the x of the material's _WaveAndDistance and subtracts it from
 * y, scaled by w.
 */
using UnityEngine;

public class AxeyWorksMobileDistortion : MonoBehaviour
{
    private Material material;

    private void Start()
    {
        material = GetComponent<Renderer>().material;
    }

    private void Update()
    {
        Vector4 waveAndDistance = material.GetVector("_WaveAndDistance");

        float wind = waveAndDistance.w;

        // Example: with w = 2 and a 0.02 s frame, the step is Random.value × 0.004.
        float waveByTime = Time.deltaTime * 0.1f * wind * Random.value;

        waveAndDistance.x += waveByTime;
        waveAndDistance.y -= waveByTime;

        material.SetVector("_WaveAndDistance", waveAndDistance);
    }
}
