using UnityEngine;
using DG.Tweening;
using FullSerializer;
using ExtraMath;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class LookAtCamera : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {

        
        // Copies the camera's rotation rather than aiming at it, so flat objects stay parallel to
        // the screen.
        transform.rotation = Camera.main.transform.rotation;
    }
}
