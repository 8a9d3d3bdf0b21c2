/*
 * Counts Play calls, and once the count reaches m_counterLimit it plays every linked receiver
 * after that receiver's delay. Stop counts down and Reset clears the count.
 */
using UnityEngine;

[AddComponentMenu("Interaction/Counter")]
public class InteractableCounter : Interactable
{
    [HideInInspector] public InteractableTarget[] m_receiverList;
    [HideInInspector] public int m_counterLimit = 0;

    private int m_counter;

    public int GetCurrentCount
    {
        get { return m_counter; }
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        m_counter++;
        // The count keeps rising past the limit, so every Play from then on fires again: with
        // limit 3, the third Play and each later one fire. A limit of 0 fires on the first Play.
        // base runs only when firing.
        if (m_counter >= m_counterLimit)
        {
            if (m_enableDebugLog)
            {
                Debug.Log(Helper.GetDebugFrame() + "Counter limit reached!", this);
            }

            // m_isReady stays false at or over the limit. It turns true again once Stop brings the
            // count below the limit or Reset clears it.
            m_isReady = false;

            for (int j = 0; j < m_receiverList.Length; j++)
            {
                if (m_receiverList[j].m_receiver != null)
                {
                    StartCoroutine(DelayedTrigger(m_receiverList[j].m_receiver, m_receiverList[j].m_delay, m_receiverList[j].m_parameter, Interactable.PlayOnTrigger.Play, traceDepth));
                }
            }

            base.InteractablePlay(param, traceDepth);
        }
        else
        {
            m_isReady = true;
        }
    }

    public override void InteractableStop(int traceDepth)
    { 
        // The count never goes below 0, and Stop does not call base.
        m_counter--;
        if (m_counter < 0)
        {
            m_counter = 0;
        }
        if (m_counter < m_counterLimit)
        {
            m_isReady = true;
        }
    }

    public override void InteractableReset(int traceDepth)
    {
        if (m_enableDebugLog)
        {
            Debug.Log(Helper.GetDebugFrame() + "Counter reset!");
        }

        m_counter = 0;
        m_isReady = true;
        base.InteractableReset(traceDepth);
    }
}
