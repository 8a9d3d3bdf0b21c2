/*
 * Draws a red debug line across the diagonal of the object's mesh bounding box every frame, in the
 * editor as well as in play mode.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class ShowBoundingBox : MonoBehaviour {
    Mesh myMesh;
    void Awake() {
        MeshFilter mesh = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
        if( mesh != null) {
            myMesh = mesh.sharedMesh;
        }

        if( myMesh != null) {
            myMesh.RecalculateBounds();
        }
    }
    // Update is called once per frame
    void Update () {
        if( myMesh == null) {
            return;
        }
        // Center plus and minus extents give the max and min corners in mesh space; TransformPoint
        // then maps them into world space.
        Vector3 topright = myMesh.bounds.center+myMesh.bounds.extents;
        Vector3 bottomleft = myMesh.bounds.center-myMesh.bounds.extents;
        topright = transform.TransformPoint(topright);
        bottomleft = transform.TransformPoint(bottomleft);
        Debug.DrawLine(topright, bottomleft, Color.red);
    }
}
