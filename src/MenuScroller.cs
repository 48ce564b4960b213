/*
 * Scrolls the renderer's main texture sideways by speed * 10 offset units per second.
 */
using UnityEngine;

public class MenuScroller : MonoBehaviour
{
   
    
    public float speed;
    float offset;
    
    void Start()
    {
        
    }
    
    void Update()
    {
        Vector2 texOffset = new Vector2(offset, 0);
        GetComponent<Renderer>().material.mainTextureOffset = texOffset;
       
        offset += Time.deltaTime * speed * 10f;
        
        // The offset is wrapped back into 0..1 by subtracting 1, which leaves the position of a
        // repeating texture unchanged.
        if (offset > 1)
        {
            offset -= 1;
        }
    }
}
