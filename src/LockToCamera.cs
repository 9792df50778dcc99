/*
 * Drives the follow rig from this object. In play mode it deactivates the player, enables
 * FollowTarget.NoLerp, and copies its own position into the rig and the player each frame; in edit
 * mode only the rig moves.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LockToCamera : MonoBehaviour {


    void Start()
    {
        if(Application.isPlaying)
        {
            WhalePlayer.PlayerInstance.gameObject.SetActive(false);
            FollowTarget.NoLerp = true;
        }
    }

	// Update is called once per frame
	void Update () {

        FollowTarget.Position = transform.position;

        if(Application.isPlaying)
        {
            WhalePlayer.PlayerInstance.transform.position = transform.position;
        }
	}
}
