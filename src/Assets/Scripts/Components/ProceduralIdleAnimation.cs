/*
 * Adds idle wobble to an object by summing several sine waves for rotation and translation. Each
 * wave has its own amplitude, frequency and random phase. Update restores the default pose
 * captured in Awake before applying the offsets each frame, so the motion never accumulates.
 * m_globalScale, eased by FadeGlobal, scales every wave. Listed child objects keep their world
 * pose, because it is saved before the parent moves and written back after.
 */
using System.Collections;
using UnityEngine;

public class ProceduralIdleAnimation : MonoBehaviour
{
	public float m_scale							= 1.0f;
	/// <summary>
	/// Starts at 1, so the wobble runs at full strength until a fade changes it.
	/// </summary>
	private float m_globalScale						= 1.0f;
	
	//sin from the sum of different sin functions
	public Vector3[] m_rotationSinAmplitude;
	public Vector3[] m_rotationSinFrequency;
	
	public Vector3[] m_translationSinAmplitude;
	public Vector3[] m_translationSinFrequency;
	
	/// <summary>
	/// Every entry must be non-null, because Start and Update dereference each one.
	/// </summary>
	public GameObject[] m_excludeChildObject;

	public bool m_debugScale						= false;
	
	private Vector3 m_defaultTranslation;
	private Quaternion m_defaultRotation;
	
	/// <summary>
	/// Each count uses the shorter of the amplitude and frequency arrays, so extra entries in
	/// either are ignored.
	/// </summary>
	private int m_rotationSinFunctionCnt			= 0;
	private int m_translationSinFunctionCnt			= 0;
	
	private Vector3[] m_rotationSinOffset;
	private Vector3[] m_translationSinOffset;

	private Quaternion[] m_excludedChildRotation;
	private Vector3[] m_excludedChildTranslation;

	private Transform m_transform					= null;
	


	private float m_globalScaleLinear = 1.0f;

	public void FadeOutAnimation(float time)
	{
		// Each call starts a separate coroutine; the fades share m_globalScaleLinear.
		StartCoroutine(this.FadeGlobal(time, false));
	}

	public void FadeInAnimation(float time)
	{
		StartCoroutine(this.FadeGlobal(time, true));
	}
	
	private IEnumerator FadeGlobal(float time, bool fadeIn)
	{
		if(time > 0)
		{
			// For time 2, the linear scale moves by dt / 2 per frame, about 0.01 at 50 fps, so a
			// fade takes about 100 frames.
			float inverseTime = 1.0f / time;
			
			// Starting just inside 0 or 1 guarantees the loop condition holds on entry.
			this.m_globalScaleLinear = fadeIn ? 0.0001f : 0.9999f;
			
			while((this.m_globalScaleLinear > 0.0f && !fadeIn) || (this.m_globalScaleLinear < 1.0f && fadeIn))
			{
				this.m_globalScaleLinear += (fadeIn ? 1 : -1) * Time.deltaTime * inverseTime;
				// SmoothStep eases the linear ramp in and out, and the eased value scales the
				// waves.
				this.m_globalScale = Mathf.SmoothStep(0.0f, 1.0f, this.m_globalScaleLinear);
				
				yield return false;
			}
		}
			
		// A non-positive time jumps straight to the final scale. A fade-out also resets the object
		// to its default pose, where it stays because Update skips zero scale.
		if(fadeIn)
		{
			this.m_globalScale = 1.0f;
		}
		else
		{
			this.m_globalScale = 0.0f;
			this.m_transform.rotation = this.m_defaultRotation;
			this.m_transform.position = this.m_defaultTranslation;
		}

		yield return false;
	}
	
	void Awake()
	{
		this.m_transform		= transform;
		this.m_defaultTranslation = this.m_transform.position;
		this.m_defaultRotation	= this.m_transform.rotation;
	}
	
	void Start()
	{
		m_rotationSinFunctionCnt = Mathf.Min(m_rotationSinFrequency.Length,
										   m_rotationSinAmplitude.Length);
		
		m_translationSinFunctionCnt = Mathf.Min(
											  m_translationSinFrequency.Length,
											  m_translationSinAmplitude.Length
											  );
		
		m_rotationSinOffset = new Vector3[m_rotationSinFunctionCnt];
		m_translationSinOffset = new Vector3[m_translationSinFunctionCnt];
		
		// Random phases in [-2π, 2π] desynchronise the axes and waves, so the wobble differs per
		// object and per run.
		float offset_range = Mathf.PI * 2.0f;

		for(int pos = 0; pos < m_translationSinOffset.Length; pos++)
		{
			m_translationSinOffset[pos] = new Vector3(Random.Range(-offset_range, offset_range), 
												Random.Range(-offset_range, offset_range), 
												Random.Range(-offset_range, offset_range));
		}
 
		for(int pos = 0; pos < m_rotationSinOffset.Length; pos++)
		{
			m_rotationSinOffset[pos] = new Vector3(Random.Range(-offset_range, offset_range), 
										     Random.Range(-offset_range, offset_range), 
										     Random.Range(-offset_range, offset_range));
		}

		m_excludedChildTranslation = new Vector3[m_excludeChildObject.Length];
		m_excludedChildRotation = new Quaternion[m_excludeChildObject.Length];

		for(int x = 0; x < m_excludeChildObject.Length; x++)
		{
			if(m_excludeChildObject[x] == null)
				Debug.LogError("Exclude Child Object == null! Shorten array or add GameObject to prevent UnassignedReferenceExeption!");

			this.m_excludedChildTranslation[x] = m_excludeChildObject[x].transform.localPosition;
			this.m_excludedChildRotation[x] = m_excludeChildObject[x].transform.localRotation;
		}
	}

	void Update()
	{
		// At zero scale the object is left untouched.
		if(this.m_globalScale > 0.0f)
		{
			for(int x = 0; x < m_excludeChildObject.Length; x++)
			{
				// These are world poses, saved before the parent is reset, so they can be restored
				// after the parent moves.
				this.m_excludedChildTranslation[x] = m_excludeChildObject[x].transform.position;
				this.m_excludedChildRotation[x] = m_excludeChildObject[x].transform.rotation;
			}

			// Resetting to the default pose first makes the offsets absolute rather than
			// cumulative.
			this.m_transform.rotation = this.m_defaultRotation;
			this.m_transform.position = this.m_defaultTranslation;

			Vector3 position_offset = Vector3.zero;
			Vector3 rotation_offset = Vector3.zero;
		
			float scale = this.m_scale * this.m_globalScale;

			//compute trans/rot variations
			for(int x = 0; x < m_rotationSinFunctionCnt; x++)
			{
				// Each axis adds amplitude × scale × sin((time + phase) × frequency). Two waves of
				// amplitude 1 on one axis can reach ±2 degrees.
				rotation_offset += new Vector3(
					Mathf.Sin((Time.time + m_rotationSinOffset[x].x) * m_rotationSinFrequency[x].x) * m_rotationSinAmplitude[x].x * scale,
					Mathf.Sin((Time.time + m_rotationSinOffset[x].y) * m_rotationSinFrequency[x].y) * m_rotationSinAmplitude[x].y * scale,
					Mathf.Sin((Time.time + m_rotationSinOffset[x].z) * m_rotationSinFrequency[x].z) * m_rotationSinAmplitude[x].z * scale
					);
			}

			for(int x = 0; x < m_translationSinFunctionCnt; x++)
			{
				position_offset += new Vector3(
					Mathf.Sin((Time.time + m_translationSinOffset[x].x) * m_translationSinFrequency[x].x) * m_translationSinAmplitude[x].x * scale,
					Mathf.Sin((Time.time + m_translationSinOffset[x].y) * m_translationSinFrequency[x].y) * m_translationSinAmplitude[x].y * scale,
					Mathf.Sin((Time.time + m_translationSinOffset[x].z) * m_translationSinFrequency[x].z) * m_translationSinAmplitude[x].z * scale
					);
			}

			// Rotate takes Euler degrees, and Rotate and Translate both default to the object's
			// local space.
			this.m_transform.Rotate(rotation_offset);
			this.m_transform.Translate(position_offset);

			for(int x = 0; x < m_excludeChildObject.Length; x++)
			{
				m_excludeChildObject[x].transform.position = this.m_excludedChildTranslation[x];
				m_excludeChildObject[x].transform.rotation = this.m_excludedChildRotation[x];
			}

		}
	}
}
