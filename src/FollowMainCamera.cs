/*
 * Every two seconds, moves this object to the main camera's position while keeping its own height.
 */
using System.Collections;
using UnityEngine;

public class FollowMainCamera : MonoBehaviour
{
    private Transform cachedTransform;
    private Transform cameraCachedTransform;

    private Vector3 newPos;

	void Start()
    {
        cachedTransform = transform;
        cameraCachedTransform = Camera.main.transform;

        StartCoroutine(UpdateCameraPos());
    }

    private IEnumerator UpdateCameraPos()
    {
        yield return new WaitForSeconds(2f);

        newPos = cameraCachedTransform.position;
        newPos.y = cachedTransform.position.y;

        cachedTransform.position = newPos;

        // Starts a new run of itself, so the update repeats every two seconds.
        StartCoroutine(UpdateCameraPos());
    }
}
