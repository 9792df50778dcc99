using UnityEngine;

/// <summary>
/// Sits on the whale's jaw. While the jaw is closing, every fish within the mouth goes to the
/// whale's stomach; an open or opening jaw eats nothing.
/// </summary>
public class WhaleMouth : MonoBehaviour
{
    [SerializeField] private WhaleBody whaleBody = default;
    [SerializeField] private WhaleStomach whaleStomach = default;
    [SerializeField] private float mouthRadius = 2f;

    private void Update()
    {
        if (whaleBody.IsJawClosing)
        {
            foreach (Collider collider in Physics.OverlapSphere(transform.position, mouthRadius))
            {
                Fish fish = collider.GetComponent<Fish>();
                if (fish != null)
                {
                    whaleStomach.RegisterFishInMouth(fish);
                }
            }
        }
    }
}
