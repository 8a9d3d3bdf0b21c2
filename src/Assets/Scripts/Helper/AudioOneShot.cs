/*
 * A test panel of three stacked buttons. Each plays its clip as a one-shot on the required
 * AudioSource, so quick presses overlap.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class AudioOneShot : MonoBehaviour {
    public AudioClip c1;
    public AudioClip c2;
    public AudioClip c3;
    void OnGUI() {
        if (GUI.Button(new Rect(10f, 10f, 200f, 30f), "S1")) {
            audio.PlayOneShot(c1);
        }
        if (GUI.Button(new Rect(10f, 50f, 200f, 30f), "S2")) {
            audio.PlayOneShot(c2);
        }
        if (GUI.Button(new Rect(10f, 90f, 200f, 30f), "S3")) {
            audio.PlayOneShot(c3);
        }
    }
}
