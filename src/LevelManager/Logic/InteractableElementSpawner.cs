/*
 * Keeps a fixed pool of objects, created on the first enable from random picks of m_objectList,
 * parented under this object and hidden. Each play call shows the next pool slot in round-robin
 * order, places it at the last input event position plus m_fixedOffset, and gives it a random
 * scale and a death time. Update hides expired slots only when m_elementLife is positive; with
 * zero life an element stays until its slot is reused.
 */
using UnityEngine;

[AddComponentMenu("Interaction/Element Spawner")]
public class InteractableElementSpawner : Interactable
{
    public float m_elementLife = 0f;
    public float m_elementLifeVariation = 0f;

    public GameObject[] m_objectList;
    public Vector3 m_fixedOffset;

    public int m_maxElements = 10;
    public float m_elementScale = 1f;
    public float m_elementScaleVariation = .1f;

    private GameObject[] m_instances;
    private float[] m_instanceDeathTime;

    private int m_lastIndex;

    void OnEnable()
    {
        // instances are made once, enabling again keeps them
        if (m_instances != null)
        {
            return;
        }

        m_instances = new GameObject[m_maxElements];
        m_instanceDeathTime = new float[m_maxElements];
        for (int i = 0; i < m_maxElements; i++)
        {
            m_instances[i] = Instantiate(m_objectList[Random.Range(0, m_objectList.Length)]) as GameObject;
            m_instances[i].SetActive(false);
            // A death time far in the past makes every slot count as expired on the first Update,
            // which only keeps it hidden.
            m_instanceDeathTime[i] = -10000f;
            m_instances[i].transform.parent = gameObject.transform;
        }
    }

    void Update()
    {
        if (m_elementLife > 0)
        {
            for (int i = 0; i < m_maxElements; i++)
            {
                // Inactive slots also pass this test each frame; deactivating them again has no
                // visible effect.
                if (m_instanceDeathTime[i] < Time.time)
                {
                    RemoveElement(i);
                }
            }
        }
    }

	private void AddElement()
	{
        // The index is advanced before use, so the first element goes to slot 1 and slot 0 is
        // filled last; with 10 slots the order is 1 to 9, then 0, then 1 again.
        m_lastIndex++;
        if (m_lastIndex >= m_maxElements)
        { 
            m_lastIndex = 0;
        }

        // Reusing a slot hides whatever element it held, so once the pool is full the oldest
        // element disappears.
        RemoveElement(m_lastIndex);

        m_instances[m_lastIndex].SetActive(true);
        m_instances[m_lastIndex].transform.position = m_fixedOffset + new Vector3(InputManager.GetLastEventX, InputManager.GetLastEventY, InputManager.GetLastEventZ);
        // With scale 1 and variation 0.1, each axis gets the same value between 0.9 and 1.1,
        // keeping proportions uniform.
        float scale = m_elementScale + Random.Range(-m_elementScaleVariation, m_elementScaleVariation);
        m_instances[m_lastIndex].transform.localScale = new Vector3(scale, scale, scale);

        // With life 5, variation 1 and the current time at 20, the element expires between 24 and
        // 26.
        m_instanceDeathTime[m_lastIndex] = Time.time + m_elementLife + Random.Range(-m_elementLifeVariation, m_elementLifeVariation);
	}

    private void RemoveElement(int index)
    {
        m_instances[index].SetActive(false);
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        AddElement();

        base.InteractablePlay(param, traceDepth);
    }

    public override void InteractableStop(int traceDepth)
    {
        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        base.InteractableReset(traceDepth);
    }
}
