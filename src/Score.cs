/*
 * A pickup that, on a Player trigger contact, adds its score and one Virtue charge, then destroys
 * itself.
 */
using UnityEngine;

public class Score : MonoBehaviour
{
    public float score;
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.SendMessage("IncScore", score);
            other.SendMessage("IncVirtueAmmo", 1);
            Destroy(gameObject);
        }
    }

}
