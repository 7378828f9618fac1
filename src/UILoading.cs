/*
 * Pulses the alpha of three rectangles along a sine wave with a shared Period, each one shifted by
 * Step seconds, to form a loading indicator.
 */
using System;
using UnityEngine;

public class UILoading : MonoBehaviour
{
    public GameObject Rectangle1;
    public GameObject Rectangle2;
    public GameObject Rectangle3;

    public Color Color;
    public float Period;
    [Range(0.01f, 0.3f)]
    public float Step;

    private float current = 0;
    private UnityEngine.UI.Image Image1;
    private UnityEngine.UI.Image Image2;
    private UnityEngine.UI.Image Image3;

    private void Start()
    {
        Image1 = Rectangle1.GetComponent<UnityEngine.UI.Image>();
        Image2 = Rectangle2.GetComponent<UnityEngine.UI.Image>();
        Image3 = Rectangle3.GetComponent<UnityEngine.UI.Image>();
        // These staggered starting alphas are replaced by the sine values from the first Update
        // onward.
        Image1.color = new Color(Color.r, Color.g, Color.b, 1f);
        Image2.color = new Color(Color.r, Color.g, Color.b, 1f - Step);
        Image3.color = new Color(Color.r, Color.g, Color.b, 1f - Step * 2);
    }

    private void Update()
    {
        // Alpha = (1 + sin(2π·t/Period)) / 2 stays within 0..1. With Period 1 and Step 0.25,
        // rectangle 2 runs a quarter cycle ahead of rectangle 1, and rectangle 3 a half cycle
        // ahead.
        Image1.color = new Color(Color.r, Color.g, Color.b, (1f + Mathf.Sin((current / Period) * Mathf.PI *2)) / 2);
        Image2.color = new Color(Color.r, Color.g, Color.b, (1f + Mathf.Sin(((current + Step) / Period) * Mathf.PI *2)) / 2);
        Image3.color = new Color(Color.r, Color.g, Color.b, (1f + Mathf.Sin(((current + Step *2) / Period) * Mathf.PI *2)) / 2);
        current += Time.deltaTime;
        // Wrapping keeps current within 0..Period, which leaves the sine phase unchanged while
        // keeping the value small.
        current = current % Period;
    }

}
