/*
 * Keeps this object at the player's position plus preSnapOffset, with each axis passed through
 * RoundTo(snapTo), in edit mode as well.
 */
using UnityEngine;
using ExtraMath;

[ExecuteInEditMode]
public class FollowWhale : MonoBehaviour
{
    [SerializeField] float snapTo = 5;
    [SerializeField] Vector3 preSnapOffset = Vector3.zero;
	// Update is called once per frame
	void Update ()
    {
        Vector3 positionToSetTo = WhalePlayer.Position + preSnapOffset;

        // A snapTo of 0 skips the rounding, so the object follows the player exactly.
        if (snapTo != 0)
        {
            positionToSetTo.x = positionToSetTo.x.RoundTo(snapTo);
            positionToSetTo.y = positionToSetTo.y.RoundTo(snapTo);
            positionToSetTo.z = positionToSetTo.z.RoundTo(snapTo);
        }


        transform.position = positionToSetTo;
	    
	}
}
