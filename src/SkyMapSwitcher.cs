/*
 * Keeps the water particle emitter with the player but below the surface, and toggles the child
 * camera's field of view on F7 plus F6. It plays the emerge or submerge sound on the frame that
 * CameraDepth's above-water flag changes.
 */
using UnityEngine;

public class SkyMapSwitcher : MonoBehaviour {


	[SerializeField] ParticleSystem waterParticels;
    [SerializeField] AudioSource emergeSound;
    [SerializeField] AudioSource submergeSound;
	
	// Update is called once per frame
	void Update () {

        var scale = waterParticels.shape.scale;

        var p = WhalePlayer.Position;
        // Caps the height at minus half the shape's Y scale, minus 1; a scale of 10 keeps the
        // emitter at or below -6.
        p.y = Mathf.Min(-scale.y/2-1, p.y);


        waterParticels.transform.position = p;

        if (Input.GetKey(KeyCode.F7) )
        {
            if(Input.GetKeyDown(KeyCode.F6))
            {
                GetComponentInChildren<Camera>().fieldOfView = GetComponentInChildren<Camera>().fieldOfView == 90 ? 60 : 90;
            }

        }

        if(CameraDepth.IsAboveWater != CameraDepth.WasAboveWater)
        {
            if (CameraDepth.IsAboveWater)
            {

                emergeSound.Play();
                submergeSound.Stop();
            }
            else
            {
                submergeSound.Play();
                emergeSound.Stop();

            }
        }

    }
}
