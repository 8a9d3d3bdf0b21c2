/*
 * Moves an object along a named iTween path while a shared helper object follows a second path,
 * and keeps the mover turned toward that helper. Callers get the component through GetInstance and
 * then call MoveOnPath, SetToPathStart or SetToPathEnd. Each of these stops any running animation,
 * loads and reshapes the two node arrays into fields, and starts the AnimateOnPath coroutine. That
 * coroutine moves both objects frame by frame, snaps them to the path end and sends PathComplete.
 * m_targetCamPosition and its flag report where the mover will end up while an animation runs.
 */
using UnityEngine;
using System.Collections;

public class iTweenCameraAnimator : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the newest component and destroys the previous one, so one component is
    /// kept.
    /// </summary>
    static iTweenCameraAnimator s_instance;
    /// <summary>
    /// Look-at target shared by every instance; it is created once, so its name comes from the
    /// first instance's object.
    /// </summary>
    static GameObject s_lookAt;
    /// <summary>
    /// Host object that GetInstance reuses whenever it has to add a new component.
    /// </summary>
    static GameObject s_goal;

    public static iTweenCameraAnimator GetInstance
    {
        get
        {
            // Adding the component runs its Awake, which stores it in s_instance, so later calls
            // take the else branch.
            if (s_instance == null)
            {
                if (s_goal == null)
                    s_goal = new GameObject("iTweenPathAnimatorMain");

                // With a main camera present the host starts at its pose; otherwise it stays where
                // it was, or at the origin if it was just created.
                if (Camera.main != null)
                {
                    s_goal.transform.position = Camera.main.transform.position;
                    s_goal.transform.rotation = Camera.main.transform.rotation;
                }

                iTweenCameraAnimator anim = s_goal.AddComponent(typeof(iTweenCameraAnimator)) as iTweenCameraAnimator;
                
                return anim;
            }
            else
            {
                return s_instance;
            }
        }
    }

    /// <summary>
    /// Where the mover will end, published for other code; meaningful only while the flag below is
    /// true.
    /// </summary>
    public Vector3 m_targetCamPosition;
    public bool m_targetCamPositionActive;

    /// <summary>
    /// Raw progress, which can pass 1 on the last frame before being snapped to exactly 1.
    /// </summary>
    float m_currentPathPercentage;
    Vector3[] m_mainPath;
    Vector3[] m_lookAtPath;
    Transform m_transform;
    Transform m_lookAtTransform;

    void Awake()
    {
        m_targetCamPositionActive = false;
        iTween.Init(this.gameObject);

        //Destroy old instance
        if (s_instance != null && s_instance != this)
            DestroyImmediate(s_instance);

        //Store new instance
        s_instance = this;

        if (s_lookAt == null)
            s_lookAt = new GameObject("iTweenPathAnimatorLookAt_" + this.gameObject.name);

        m_transform = this.transform;
        m_lookAtTransform = s_lookAt.transform;
    }

    /// <summary>
    /// With time 0 the loop is skipped and both objects jump straight to their path ends; either
    /// way they finish at 1.0 and notify onCompleteTarget.
    /// </summary>
    IEnumerator AnimateOnPath(float time, GameObject onCompleteTarget, AnimationCurve curve)
    {
        if (m_mainPath != null && m_lookAtPath != null)
        {
            //Only animate if time is set
            if (time > 0.0f)
            {
                m_targetCamPosition = iTween.PointOnPath(m_mainPath, 1.0f);
                m_targetCamPositionActive = true;

                m_currentPathPercentage = 0.0f;
                while (m_currentPathPercentage < 1.0f)
                {
                    // Progress grows by deltaTime/time per frame: for time 2 at 60 frames per
                    // second each step adds about 0.0083, so the loop runs about 120 frames.
                    m_currentPathPercentage += 1.0f / time * Time.deltaTime;

                    float smoothPercentage = 0;

                    if (curve == null)
                    {
                        // Applying SmoothStep twice gives a stronger ease in and out; SmoothStep
                        // also clamps the overshoot above 1 on the last frame.
                        smoothPercentage = Mathf.SmoothStep(0, 1, m_currentPathPercentage);
                        smoothPercentage = Mathf.SmoothStep(0, 1, smoothPercentage);
                    }
                    else
                    {
                        // Custom curve values are clamped to 0..1 so keys outside that range
                        // cannot push the objects past the path ends.
                        smoothPercentage = Mathf.Clamp01(curve.Evaluate(m_currentPathPercentage));
                    }

                    iTween.PutOnPath(this.gameObject, m_mainPath, smoothPercentage);
                    iTween.PutOnPath(s_lookAt, m_lookAtPath, smoothPercentage);

                    // The mover turns toward the look-at object only after both have moved, so its
                    // aim matches the same progress value.
                    m_transform.LookAt(m_lookAtTransform.position);
                    yield return true;
                }
            }

            // Snapping to exactly 1 removes any overshoot or shortfall from the last frame, and is
            // the only placement when time is 0.
            m_currentPathPercentage = 1.0f;
            iTween.PutOnPath(this.gameObject, m_mainPath, m_currentPathPercentage);
            iTween.PutOnPath(s_lookAt, m_lookAtPath, m_currentPathPercentage);

            m_transform.LookAt(m_lookAtTransform.position);

            if (onCompleteTarget != null)
                onCompleteTarget.SendMessage("PathComplete", SendMessageOptions.DontRequireReceiver);

            // A zero-time jump leaves the flag as it was, for example as set by
            // SetTargetCameraPosAtEndOfPath.
            if (time > 0.0f)
                m_targetCamPositionActive = false;
        }
    }

    public void SetToPathStart(string mainPathName, string lookAtPathName, GameObject onCompleteTarget)
    {
        StopAllCoroutines();

        // Loads the paths from GetPathReversed and makes a zero-time jump, so the objects land on
        // the last nodes of those arrays.
        m_mainPath = iTweenPath.GetPathReversed(mainPathName);
        m_lookAtPath = iTweenPath.GetPathReversed(lookAtPathName);

        StartCoroutine(AnimateOnPath(0, onCompleteTarget, null));
    }

    public void SetToPathEnd(string mainPathName, string lookAtPathName, GameObject onCompleteTarget)
    {
        StopAllCoroutines();

        m_mainPath = iTweenPath.GetPath(mainPathName);
        m_lookAtPath = iTweenPath.GetPath(lookAtPathName);

        StartCoroutine(AnimateOnPath(0, onCompleteTarget, null));
    }

    /// <summary>
    /// Publishes a target position without moving anything; on any exception it logs, publishes the
    /// origin and still marks the target active.
    /// </summary>
    public void SetTargetCameraPosAtEndOfPath(string pathName)
    {
        
        try 
        {
            m_targetCamPosition = iTween.PointOnPath(iTweenPath.GetPath(pathName), 1.0f);
            m_targetCamPositionActive = true;
        }
        catch 
        {
            Debug.LogError("Error getting path: " + pathName + "; Wrong assets might be preloaded -> performance issue!");
            m_targetCamPosition = Vector3.zero;
            m_targetCamPositionActive = true;
        }
        
    }

    public void MoveOnPath(string mainPathName, string lookAtPathName, bool reversePath, float time, GameObject onCompleteTarget, float offsetStartZ, float offsetEndZ, AnimationCurve curve, float pathStart, float pathEnd, Vector3? offsetStartPosition, Vector3? offsetEndPosition , bool useDirectPath)
    {
        // Cancels a running animation so two coroutines never move the objects at once.
        StopAllCoroutines();

        if (!reversePath)
        {
            m_mainPath = iTweenPath.GetPath(mainPathName);
            m_lookAtPath = iTweenPath.GetPath(lookAtPathName);
        }
        else
        {
            m_mainPath = iTweenPath.GetPathReversed(mainPathName);
            m_lookAtPath = iTweenPath.GetPathReversed(lookAtPathName);
        }

        // The path is only reshaped and animated when both paths have nodes; the edits below
        // change these arrays in place.
        if (m_mainPath.Length > 0 && m_lookAtPath.Length > 0)
        {
            //Offset path Z coords (to place in button, etc)
            m_mainPath[0].z += offsetStartZ;
            m_mainPath[m_mainPath.Length - 1].z += offsetEndZ;

            //If direct path is active, remove all nodes in between (can be used to force a straight tween)
            if (useDirectPath)
            {
                // Keeps only the first and last nodes, after the Z offsets above, so the tween
                // runs in a straight line.
                m_mainPath = new Vector3[] { m_mainPath[0], m_mainPath[m_mainPath.Length - 1] }.Clone() as Vector3[];
                m_lookAtPath = new Vector3[] { m_lookAtPath[0], m_lookAtPath[m_lookAtPath.Length - 1] }.Clone() as Vector3[];
            }

            //Set path start & end (only the portion of the path will be traveled)
            if (pathStart > pathEnd || pathEnd < 0 || pathEnd > 1 || pathStart < 0 || pathStart > 1)
                Debug.LogWarning("Invalid path start & end: start > end || Not within range (0-1)", this);

            //Offset beginning of path
            if (pathStart > 0.0f)
                m_mainPath[0] = iTween.PointOnPath(m_mainPath, pathStart);
            // The look-at path is trimmed at the same fraction as the main path.
            if (pathStart > 0.0f)
                m_lookAtPath[0] = iTween.PointOnPath(m_lookAtPath, pathStart);

			//Offset end of path between start and end positions for custom smooth out
            if (pathEnd < 1.0f)
                m_mainPath[m_mainPath.Length - 1] = iTween.PointOnPath(m_mainPath, pathEnd);			
            // Both end points are sampled after the first node was replaced, so for pathStart > 0,
            // pathEnd is a fraction of the already shortened path.
            if (pathEnd < 1.0f)
                m_lookAtPath[m_lookAtPath.Length - 1] = iTween.PointOnPath(m_lookAtPath, pathEnd);
			
            //Per-node offsets
            if (offsetStartPosition != null)
            {
                // Only a nonzero X or Y applies the offset, so a Z-only offset is ignored. Weights
                // fall from 1 at the first node to 0 at the last: for 5 nodes they are 1, 0.75,
                // 0.5, 0.25 and 0.
                if (offsetStartPosition.Value.x != 0.0f || offsetStartPosition.Value.y != 0.0f)
                {
                    for (int i = 0; i < m_mainPath.Length - 1; i++)
                        m_mainPath[i] += offsetStartPosition.Value * ((float)(m_mainPath.Length - 1 - i) / (float)(m_mainPath.Length - 1));

                    for (int i = 0; i < m_lookAtPath.Length; i++)
                        m_lookAtPath[i] += offsetStartPosition.Value * ((float)(m_lookAtPath.Length - 1 - i) / (float)(m_lookAtPath.Length - 1));
                }
            }
            if (offsetEndPosition != null)
            {
                // Weights rise as i/(n-1) and the first node is left alone: for 5 nodes the second
                // through last nodes get 0.25, 0.5, 0.75 and 1.
                if (offsetEndPosition.Value.x != 0.0f || offsetEndPosition.Value.y != 0.0f)
                {
                    for (int i = 1; i < m_mainPath.Length; i++)
                        m_mainPath[i] += offsetEndPosition.Value * ((float)i / (float)(m_mainPath.Length - 1));

                    for (int i = 1; i < m_lookAtPath.Length; i++)
                        m_lookAtPath[i] += offsetEndPosition.Value * ((float)i / (float)(m_lookAtPath.Length - 1)); ;
                }
            }

            StartCoroutine(AnimateOnPath(time, onCompleteTarget, curve));
        }
        else
        {
            // Reached when either path has no nodes; nothing moves and PathComplete is not sent.
            Debug.Log("Path not found: " + mainPathName + " && " + lookAtPathName + "!");
        }
    }

    public void MoveOnPath(string mainPathName, string lookAtPathName, bool reversePath, float time, GameObject onCompleteTarget, float offsetStartZ, float offsetEndZ, AnimationCurve curve, float pathStartPosition, float pathEndPosition, Vector3? offsetStartPosition, Vector3? offsetEndPosition)
    {
        // Defaults to a path that keeps all its nodes.
        MoveOnPath(mainPathName, lookAtPathName, reversePath, time, onCompleteTarget, offsetStartZ, offsetEndZ, curve, pathStartPosition, pathEndPosition, offsetStartPosition, offsetEndPosition, false);
    }

    public void MoveOnPath(string mainPathName, string lookAtPathName, bool reversePath, float time, GameObject onCompleteTarget, float offsetStartZ, float offsetEndZ, AnimationCurve curve, float pathStartPosition, float pathEndPosition)
    {
        MoveOnPath(mainPathName, lookAtPathName, reversePath, time, onCompleteTarget, offsetStartZ, offsetEndZ, curve, pathStartPosition, pathEndPosition, null, null);
    }

    public void MoveOnPath(string mainPathName, string lookAtPathName, bool reversePath, float time, GameObject onCompleteTarget)
    {
        // Defaults to no Z offset at either end.
        MoveOnPath(mainPathName, lookAtPathName, reversePath, time, onCompleteTarget, 0.0f, 0.0f);
    }
    public void MoveOnPath(string mainPathName, string lookAtPathName, bool reversePath, float time, GameObject onCompleteTarget, float offsetStartZ, float offsetEndZ)
    {
        // Defaults to the whole path from 0 to 1 with the double SmoothStep easing and no per-node
        // offsets.
        MoveOnPath(mainPathName, lookAtPathName, reversePath, time, onCompleteTarget, offsetStartZ, offsetEndZ, null, 0.0f, 1.0f);
    }
}
