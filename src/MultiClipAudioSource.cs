using UnityEngine;

/// <summary>
/// Plays one of several clips, picked at random, so a repeated sound does not repeat exactly.
/// </summary>
public class MultiClipAudioSource : MonoBehaviour
{
	[SerializeField] AudioSource audioSource;
	[SerializeField] AudioClip[] clips;

	public void Play()
	{
		audioSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
	}
}
