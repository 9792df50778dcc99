/*
 * Thin wrappers that start and stop the whale's audio sources. The fountain sound starts partway
 * into its clip and fades out through a DOTween tween.
 */
using DG.Tweening;
using UnityEngine;

public class WhaleSounds : MonoBehaviour
{
    [SerializeField] private AudioSource flipperSound;
    [SerializeField] private MultiClipAudioSource tailUpSound;
    [SerializeField] private MultiClipAudioSource tailDownSound;
    [SerializeField] private AudioSource bubbleSound;
    [SerializeField] private AudioSource fountainSound;
    [SerializeField] private float fountainSoundStartTime;
    [SerializeField] private AudioSource jawOpenSound;
    [SerializeField] private AudioSource jawCloseSound;
    
    public void PlayFlipperSound()
    {
        flipperSound.Play();
    }
    
    public void PlayTailUpSound ()
    {
        tailUpSound.Play();
    }
    
    public void PlayTailDownSound ()
    {
        tailDownSound.Play();
    }
    
    public void PlayJawOpenSound()
    {
        jawOpenSound.Play();
    }
    
    public void PlayJawCloseSound()
    {
        jawCloseSound.Play();
    }

    public void PlayBubbleSound()
    {
        bubbleSound.Play();
    }
    
    public void StopBubbleSound()
    {
        bubbleSound.Stop();
    }
    
    public void PlayFountainSound()
    {
        // Kills any running fade-out, whose completion callback would otherwise stop the sound
        // that is starting now.
        fountainSound.DOKill();
        
        // Restored because a finished fade leaves the volume at 0.
        fountainSound.volume = 1f;
        fountainSound.time = fountainSoundStartTime;
        fountainSound.Play();
    }
    
    public void StopFountainSound()
    {
        // Fades to silence over 0.3 s and then stops. The volume stays at 0 until
        // PlayFountainSound resets it.
        fountainSound.DOFade(0f, 0.3f)
            .OnComplete(() =>
            {
                fountainSound.Stop();
            });
    }
}
