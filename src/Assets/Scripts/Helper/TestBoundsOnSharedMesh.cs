/*
 * For each mesh collider found, grows a box to enclose the eight corners of its shared mesh
 * bounds, moved into world space by this object's transform. Only the mesh-local center is logged.
 */
using UnityEngine;

public class TestBoundsOnSharedMesh : MonoBehaviour {
    void Start() {
        // This includes colliders on this object and on its children. A child's own transform is
        // never applied; only this object's transform is used.
        Component[] mc = gameObject.GetComponentsInChildren(typeof(MeshCollider));
        foreach (MeshCollider m in mc) {
            // Because the box starts as a zero-size point at the object's position, it always
            // contains that point, even when the mesh lies elsewhere.
            Bounds newBounds = new Bounds(gameObject.transform.position, Vector3.zero);
            // These eight calls cover every min/max combination of x, y and z, so a rotated box is
            // wrapped in its axis-aligned world extent. For example, a unit cube turned 45° about
            // y becomes about 1.41 wide.
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.min.x, m.sharedMesh.bounds.min.y, m.sharedMesh.bounds.min.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.min.x, m.sharedMesh.bounds.max.y, m.sharedMesh.bounds.min.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.max.x, m.sharedMesh.bounds.min.y, m.sharedMesh.bounds.min.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.max.x, m.sharedMesh.bounds.max.y, m.sharedMesh.bounds.min.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.min.x, m.sharedMesh.bounds.min.y, m.sharedMesh.bounds.max.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.min.x, m.sharedMesh.bounds.max.y, m.sharedMesh.bounds.max.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.max.x, m.sharedMesh.bounds.min.y, m.sharedMesh.bounds.max.z));
            newBounds.Encapsulate(gameObject.transform.TransformPoint(m.sharedMesh.bounds.max.x, m.sharedMesh.bounds.max.y, m.sharedMesh.bounds.max.z));
            Debug.Log("MC center: " + m.sharedMesh.bounds.center);
        }
    }

    void Update() {
    }
}
