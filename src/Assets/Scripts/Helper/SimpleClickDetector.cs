/*
 * On each left click, casts a ray up to 1000 units from the main camera through the mouse
 * position. If the nearest hit is this object, it sends the message with its string parameter to
 * the target.
 */
using UnityEngine;

public class SimpleClickDetector : MonoBehaviour {
    public GameObject target;
    public string message = "ClickMessage";
    public string param = string.Empty;
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            RaycastHit rh;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rh, 1000)) {
                // Only the nearest collider counts, so another collider in front of this object
                // blocks the click.
                if (rh.collider.gameObject.GetInstanceID() == gameObject.GetInstanceID()) {
                    if (target != null)
                        target.SendMessage(message, param);
                }
            }
        }
    }
}
