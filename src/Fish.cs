using UnityEngine;

/// <summary>
/// Both methods are empty; the component adds no behaviour.
/// </summary>
public class Fish : MonoBehaviour
{
    
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
