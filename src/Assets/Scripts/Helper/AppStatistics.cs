/*
 * A debug helper. PrintStats logs, in one message, counts of loaded materials, meshes, textures,
 * behaviours, objects, shaders and game objects, with assets included. Update lists the names of
 * the active root objects on the first frame, and again after each 30-second interval.
 */
using UnityEngine;

public class AppStatistics : MonoBehaviour {
    float time = 0;
    public static void PrintStats() {
        Debug.Log(
            "Materials: " + FindObjectsOfTypeIncludingAssets(typeof(Material)).Length
            + "\nMeshes: " + FindObjectsOfTypeIncludingAssets(typeof(Mesh)).Length
            + "\nTexture2Ds: " + FindObjectsOfTypeIncludingAssets(typeof(Texture2D)).Length
            + "\nMonoBehaviours: " + FindObjectsOfTypeIncludingAssets(typeof(MonoBehaviour)).Length
            + "\nObjects: " + FindObjectsOfTypeIncludingAssets(typeof(Object)).Length
            + "\nShaders: " + FindObjectsOfTypeIncludingAssets(typeof(Shader)).Length + "\nGameObjects: " + FindObjectsOfTypeIncludingAssets(typeof(GameObject)).Length);
    }
    void Update() {
        if (Time.time > time) {
            Object[] objs = FindObjectsOfType(typeof(GameObject));
            foreach (GameObject obj in objs) {
                if (obj.transform.parent == null)
                    Debug.Log("Root Object: " + obj.name);
            }
            // The next listing is due 30 seconds after this one. For example, a listing at 12.4 s
            // runs again on the first frame past 42.4 s.
            time = Time.time + 30;
        }
    }
}
