/*
 * Pulses each star's scale and turns it about Z, with random timing per star.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
    private float cycle;
    private float offset;
    private float offsetR;

    void Start()
    {
        // The int overload of Random.Range excludes 50, so the cycle runs from 2.0 to 4.9 seconds,
        // and the scale swings between 0 and 0.2.
        cycle = Random.Range(20, 50) / 10f;
        offset = Random.Range(0f, cycle);
        offsetR = Random.Range(0, 90);
    }
    
    void Update()
    {
        var scale = Mathf.PingPong( Time.time + offset, cycle) / cycle * 0.2f;
        transform.localScale = new Vector3(scale, scale, scale);
        // The rotation advances one degree per frame and wraps at 90.
        offsetR = (offsetR+1f)%90f;
        transform.localRotation = Quaternion.Euler(0, 0, offsetR);

            
    }
}
