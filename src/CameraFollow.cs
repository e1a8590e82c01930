using UnityEngine;

/// <summary>
/// Keeps the camera at an offset behind its target, turned with it and looking at it, and holds
/// still while control is lost.
/// </summary>
public class CameraFollow : MonoBehaviour {
    public Transform target;
    public Vector3 offset = new Vector3(0, 5, -10);
    public float mouseSensitivity = 2f;
    private bool frozen;

    void LateUpdate() {
        if (frozen) {
            return;
        }
        transform.position = target.position + target.rotation * offset;
        transform.LookAt(target, Vector3.up);
    }

    public void lossControl(bool loss) {
        frozen = loss;
    }
}
