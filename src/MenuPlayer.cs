using UnityEngine;

public class MenuPlayer : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //move to the right

        Vector3 p = transform.position;
        // The figure moves right at 8 units per second, whatever the frame rate.
        p.x += 8 * Time.deltaTime;
		transform.position = p;
    }
}
