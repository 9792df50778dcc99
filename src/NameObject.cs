/*
 * Floating label that follows a Conversable, sits belowGameObject units under it, is pulled
 * toCamera units toward the main camera but never nearer than minDistanceToCamera, and faces the
 * camera. It shows the species until the player knows the name, then shows the name and species.
 * It refreshes when a conversation starts.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOTween;

public class NameObject : MonoBehaviour
{
    public float straightness = 1;
    public TextMeshProUGUI textMeshPro;

    public float toCamera;
    public float belowGameObject;
    public float minDistanceToCamera;
    private Conversable conversable;
    private bool isVisible = false;

    public void Initialize(Conversable conversable)
    {
        this.conversable = conversable;
        UpdateText();
        
        conversable.OnStartConversation += HandleStartConversation;
    }

    private void UpdateText()
    {
        if (!isVisible)
        {
            textMeshPro.enabled = false;
            return;            
        }

        textMeshPro.enabled = true;
        
        if (conversable.isNameKnownToPlayer)
        {
            textMeshPro.text = $"{conversable.creatureName}\n({conversable.creatureSpecies})";            
        }
        else
        {
            textMeshPro.text = $"{conversable.creatureSpecies}";
        }
    }
    
    private void Update()
    {
        transform.position = conversable.transform.position + (belowGameObject * Vector3.down);

        Vector3 pointTowardsCamera = (Camera.main.transform.position - transform.position);

        // Example: with toCamera 5 and a minimum of 10, a label 20 units away moves to 15, but one
        // 12 units away would land at 7, so it is placed at exactly 10 instead.
        if (pointTowardsCamera.magnitude - toCamera < minDistanceToCamera)
        {
            // Original position in direction of camera
            transform.position = Camera.main.transform.position +
                                 minDistanceToCamera * (
                                     transform.position - Camera.main.transform.position).normalized;
        }
        else
        {
            transform.position += toCamera * (Camera.main.transform.position - transform.position).normalized;
        }
        
        // Aims at a point straightness units behind the camera along its view axis, using the
        // camera's up vector, so larger values turn labels closer to parallel with the view.
        transform.LookAt(Camera.main.transform.position - (straightness * Camera.main.transform.forward),
            Camera.main.transform.up);

	}

    private void HandleStartConversation()
    {
        UpdateText();
    }

    public void MakeVisible(bool doVisible)
    {
        // Visibility is forced on first so the text stays enabled while it fades. The requested
        // state is only applied once the half-second fade completes, which leaves a hidden label
        // disabled.
        isVisible = true;
        UpdateText();
        textMeshPro.DOFade(doVisible ? 1f : 0f, 0.5f).OnComplete(() =>
        {
            isVisible = doVisible;
            UpdateText();
        });
    }
    
}
