/*
 * Spins the object about its local z axis at zRotation degrees per second. Changes to zRotation
 * after Start are ignored.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{
	public float zRotation = -1;
	
    private Transform cachedTransform;
	
	private Vector3 rotVec;
	
    void Start ()
    {						
        cachedTransform = transform;

		rotVec = new Vector3(0.0f,0.0f,zRotation);
    }
	
    void Update ()
    {
        cachedTransform.Rotate(rotVec * Time.deltaTime);
    }
}
