/*
 * A homing shot that moves along its own facing at speed units per second. While it has no target,
 * it looks for the nearest Enemy within focusDistance and then turns toward it. Entering any
 * trigger other than Player or Friendly damages enemies by damage and destroys the shot.
 */
using UnityEngine;

public class projectile : MonoBehaviour {
    [SerializeField]
    private float speed = 15f;

    [SerializeField]
    [Range(0f, 2f)]
    private float rotationSpeed;

    [SerializeField]
    private float focusDistance = 2f;

    private Transform target;
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private float damage;
    private Vector3 direction;

    // Start is called before the first frame update
    void Start() {
        player = GameObject.FindWithTag("Player");
    }

    // Update is called once per frame
    void Update() {
        if (player == null) {
            try {
                player = GameObject.FindWithTag("Player");
                // This range check runs only on frames where the cached player was null. If no
                // Player exists, the resulting exception is caught and logged.
                if (Vector3.Distance(player.transform.position, transform.position) > 40) {
                    Destroy(gameObject);
                }
            } catch (System.Exception e) {
                Debug.Log("Player Find Error");
            }
        }

        if (target != null) {
            direction = target.position - transform.position;
            direction.Normalize();
            // Slerp by rotationSpeed·deltaTime turns a fraction of the remaining angle each frame;
            // at rotationSpeed 2 and 60 fps that is about 3%.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), rotationSpeed * Time.deltaTime);
        } else {
            try {
                trackClosestEnemy();
            } catch (System.Exception e) {
                Debug.Log("Target Find Error");
            }
        }
        MoveForward(Time.deltaTime);
    }

    void OnTriggerEnter(Collider other) {

        if (other.CompareTag("Player") || other.CompareTag("Friendly")) {
            return;
        } else if (other.CompareTag("Enemy")) {
            other.SendMessage("Damage", damage);
        }

        // Any other trigger, tagged or not, ends the shot.
        Destroy(gameObject);
    }

    void MoveForward(float rate) {
        transform.Translate(rate * speed * Vector3.forward, Space.Self);
    }

    void trackClosestEnemy() {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag("Enemy");
        Transform closest = null;
        float distance = Mathf.Infinity;
        foreach (GameObject go in gos) {
            float curDistance = Vector3.Distance(transform.position, go.transform.position);
            if (curDistance < distance) {
                closest = go.transform;
                distance = curDistance;
            }
        }
        // With no enemies, distance stays Infinity and target stays null. A target once set is
        // kept until it is destroyed, even outside focusDistance.
        if (distance < focusDistance) {
            target = closest.transform;
        } else {
            target = null;
        }
    }
}
