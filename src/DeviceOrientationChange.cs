/*
 * Polls Input.deviceOrientation every frame and raises the static event only when the value
 * differs from the last one seen. Start records the first value, so the starting orientation
 * raises nothing.
 */
using UnityEngine;
using System;

/// <summary>
/// Raises OnOrientationChange whenever the device orientation changes.
/// </summary>
public class DeviceOrientationChange : MonoBehaviour
{
	public static event Action<DeviceOrientation> OnOrientationChange;

	DeviceOrientation last;

	void Start ()
	{
		last = Input.deviceOrientation;
	}

	void Update ()
	{
		DeviceOrientation now = Input.deviceOrientation;
		if (now != last) {
			last = now;
			if (OnOrientationChange != null)
				OnOrientationChange (now);
		}
	}
}
