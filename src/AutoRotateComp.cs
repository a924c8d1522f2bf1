/*
 * Spins the object about its local up axis at speed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class AutoRotateComp : MonoBehaviour
{
    public float speed = 360f;

    void Update()
    {
        transform.Rotate(Vector3.up, Time.deltaTime * speed);
    }
}
