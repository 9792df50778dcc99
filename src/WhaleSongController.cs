/*
 * Sing plays a two-note song picked by two signature numbers. After 2 seconds it emits one sound
 * pulse carrying the target name.
 */
using UnityEngine;

public class WhaleSongController : MonoBehaviour
{
    public bool IsSameSource(SoundWaveSource otherSource)
    {
        return otherSource == soundWaveSource;
    }

    [SerializeField] private WhaleSongPlayer songPlayer;
    [SerializeField] private SoundWaveSource soundWaveSource;
    
    [SerializeField] private bool randomiseSignituresOnStart;
    
    [SerializeField] private int songSigniture1;
    [SerializeField] private int songSigniture2;
    
    private void Start ()
    {
        if (randomiseSignituresOnStart)
        {
            // The upper bound is exclusive, and the values stay non-negative so the song player's
            // modulo picks a valid note.
            songSigniture1 = UnityEngine.Random.Range(0, int.MaxValue);
            songSigniture2 = UnityEngine.Random.Range(0, int.MaxValue);
        }
    }

    public void Sing (string target)
    {
        songPlayer.PlayHighLow(songSigniture1, songSigniture2);
        
        // The sound plays at once; the pulse follows after a 2-second delay, as a single pulse.
        StartCoroutine(
            GenerateSoundWaves(target, 2f, 1, 1f)
        );
    }

    private System.Collections.IEnumerator GenerateSoundWaves (string target, float delay, int count, float interval = 1f)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < count; i++)
        {
            // Only the first pulse carries the target; later ones pass null.
            soundWaveSource.EmitPulse(i == 0 ? target : null);
            yield return new WaitForSeconds(interval);
        }
    }
}
