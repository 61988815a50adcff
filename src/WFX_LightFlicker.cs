/*
 * Toggles the required Light on and off, switching each time the countdown from time runs out.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour {
    // flickering time
    public float time = 0.05f;
    private float timer;

    void Start ()
    {
        timer = time;
        StartCoroutine("Flicker");
    }
    IEnumerator Flicker()
    {
        while (true)
        {
            GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
            do
            {
                // The countdown is checked after each yield, so every state lasts at least one
                // frame, even when time is zero.
                timer -= Time.deltaTime;
                yield return null;
            }
            while (timer > 0);
            timer = time;
        }
    }
}
