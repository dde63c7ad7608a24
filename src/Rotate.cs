/*
 * Turns a Rigidbody about its local forward axis every frame. speed is in degrees per 1/60 s, so a
 * speed of 2 gives 120 degrees per second at any frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {

    Rigidbody body;
    public float speed = 2f;
    
	void Start () {
        body = GetComponent<Rigidbody>();
	}
	
	void Update () {
        float ft = Time.deltaTime * 60; // do stuff with frame time
        body.MoveRotation(body.rotation * Quaternion.Euler(Vector3.forward * speed * ft));
    }
}
