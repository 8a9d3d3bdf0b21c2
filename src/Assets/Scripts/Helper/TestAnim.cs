/*
 * Passes this component to Helper.MarkGUIActive on every GUI pass.
 */
using UnityEngine;

public class TestAnim : MonoBehaviour {
    public GameObject G1;
    public GameObject G2;
    void OnGUI() {
        Helper.MarkGUIActive(this);
    }
}
