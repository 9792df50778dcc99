/*
 * Plays a high note and then a low note as one-shots on a shared AudioSource. Each note waits for
 * its EndTime before the next one plays.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SongNote
{
    public AudioClip Clip;
    public float StartTime = -1f;
    public float EndTime = -1f;
}

public class WhaleSongPlayer : MonoBehaviour
{
    [SerializeField] private List<SongNote> highNotes;
    [SerializeField] private List<SongNote> lowNotes;
    [SerializeField] private AudioSource source;
    
    private void PlayNote(SongNote note)
    {
        source.PlayOneShot(note.Clip);
    }
    
    [ContextMenu("TestSound")]
    private void PlayTest()
    {
        if (!Application.isPlaying)
        {
            Debug.LogWarning("Can only test in Play Mode");
            return;
        }
        StartCoroutine(PlayNotes(
            highNotes[Random.Range(0, highNotes.Count)],
            lowNotes[Random.Range(0, lowNotes.Count)]));
    }

    /// <summary>
    /// The modulo maps any non-negative signature onto a list index, which needs both lists to be
    /// non-empty.
    /// </summary>
    public void PlayHighLow(int highIndex, int lowIndex)
    {
        StartCoroutine(PlayNotes(
            highNotes[highIndex % highNotes.Count],
            lowNotes[lowIndex % lowNotes.Count]));
    }

    private System.Collections.IEnumerator PlayNotes(params SongNote[] notes)
    {
        foreach(SongNote note in notes)
        {
            PlayNote(note);
            // EndTime is used as the wait length after the note starts; StartTime is not read
            // here.
            yield return new WaitForSeconds(note.EndTime);
        }
    }
}
