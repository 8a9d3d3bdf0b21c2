/*
 * Gates a set of receivers behind a test on the states reported by a list of linked interactions.
 * A sender reports a state by calling InteractablePlay with a parameter whose last two digits are
 * not 00; that parameter is split into an instance ID and a state, and the state is stored in the
 * matching element. A parameter ending in 00 runs CheckCondition instead, and Stop and Reset run
 * it too. When the test passes, each receiver is triggered through DelayedTrigger after its delay.
 * Elements are found by instance ID through FindConditionElement, which reads the shared
 * m_findElementID field, so that field must be set before each Find.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Interaction/Condition (ALPHA)")]
public class InteractableCondition : Interactable
{
    [HideInInspector] public InteractableTarget[] m_receiverList;

    [System.Serializable]
    public class ConditionElement
    {
        public InteractionBase interactionBase;
        public int instanceID;
        public int currentState;
        public int initialState;
        public int conditionState;
    }

    [SerializeField] [HideInInspector] public List<ConditionElement> m_condElementList;

    /// <summary>
    /// allElementsInState needs every element at m_targetState, and nElementsInState needs at least
    /// m_minimumNumberRequired of them there. individualConditionPerElement compares each element
    /// with its own conditionState.
    /// </summary>
    public enum ConditionMode { allElementsInState, nElementsInState, individualConditionPerElement };
    [HideInInspector] public ConditionMode m_conditionMode;
    public int m_targetState;
    public int m_minimumNumberRequired = 1;

    public void InitList()
    {
        if (m_condElementList == null)
        {
            m_condElementList = new List<ConditionElement>();
        }
    }
    /// <summary>
    /// Re-adding an interaction with the same instance ID drops the old element and appends a fresh
    /// one at the end, so its edited states go back to 1. The result is true in every case.
    /// </summary>
    public bool AddConditionElement(InteractionBase iB)
    {
        InitList();

        ConditionElement newElement = new ConditionElement();
        newElement.interactionBase = iB;
        newElement.conditionState = 1; // 1 default, everthing else has to be set by editor
        newElement.currentState = 1;
        newElement.initialState = 1;
        newElement.instanceID = iB.GetInstanceID();

        m_findElementID = iB.GetInstanceID();
        ConditionElement foundElement = m_condElementList.Find(FindConditionElement);
        if (foundElement != null)
        {
            m_condElementList.Remove(foundElement);
        }

        m_condElementList.Add(newElement);

        return true;
    }

    /// <summary>
    /// Search key for FindConditionElement. List.Find passes the predicate only the element, so the
    /// ID travels through this field.
    /// </summary>
    private int m_findElementID = -1;
    bool FindConditionElement(ConditionElement element)
    {
        if (element.instanceID == m_findElementID)
        {
            return true;
        }
        return false;
    }

    private bool CheckCondition()
    {
        // An empty list passes. With m_minimumNumberRequired at 0 or less, nElementsInState passes
        // whatever the states are.
        if (m_condElementList.Count > 0)
        {
            switch (m_conditionMode)
            {
                case ConditionMode.allElementsInState:
                {
                    foreach (ConditionElement cE in m_condElementList)
                    {
                        if (cE.currentState != m_targetState)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                case ConditionMode.nElementsInState:
                {
                    int numberElements = 0;
                    foreach (ConditionElement cE in m_condElementList)
                    {
                        if (cE.currentState == m_targetState)
                        {
                            numberElements++;
                        }
                    }
                    if (numberElements >= m_minimumNumberRequired)
                    {
                        return true;
                    }
                    return false;
                }

                case ConditionMode.individualConditionPerElement:
                {
                    foreach (ConditionElement cE in m_condElementList)
                    {
                        Debug.Log("cE current=" + cE.currentState + " cond=" + cE.conditionState);
                        if (cE.currentState != cE.conditionState)
                        {
                            return false;
                        }
                    }
                    return true;
                }

                default:
                    Debug.LogWarning("Unknown condition mode, condition fails by default!");
                    return false;
            }
        }
        Debug.Log("Condition with nothing to test for... passing true.");
        return true;
    }

    void ParseConditionInput(int param)
    {
        // Integer division splits a positive parameter: 12345 gives ID 123 and state 45. The state
        // takes only the last two digits, so states run from 0 to 99.
        int ID = Mathf.FloorToInt(param/100);
        int value = param - ID*100;

        m_findElementID = ID;
        ConditionElement cE = m_condElementList.Find(FindConditionElement);
        // A report from an ID that is not in the list is logged and dropped.
        if (cE != null)
        {
            cE.currentState = value;
        }
        else
        {
            Debug.LogWarning("Unknown sender for condition information! (" + ID + "; " + value + ")");
        }
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        // Takes the absolute value and keeps its last two digits. 500 and -500 both give 0 and run
        // the test, while 12345 gives 45 and is stored as a state. Mathf.Sign returns 1 for 0, so
        // a parameter of 0 also runs the test.
        float returnSign = Mathf.Sign(param);
        int realParam = param * (int)returnSign;
        int returnParam = Mathf.RoundToInt(realParam / 100);
        returnParam = realParam - returnParam*100;
        Debug.Log("Condition play: " + param + " ID=" + returnParam);

        if (returnParam < 1)
        {
            if (CheckCondition())
            {
                if (m_enableDebugLog)
                {
                    Debug.Log("Condition passed!");
                }

                for (int j = 0; j < m_receiverList.Length; j++)
                {
                    if (m_receiverList[j].m_receiver != null)
                    {
                        // PlayOnSelection picks the action this receiver gets for a Play. A result
                        // with Stop or Reset bits is logged as a warning but is still sent.
                        Interactable.PlayOnTrigger p = PlayOnSelection(m_receiverList[j], Interactable.PlayOnTrigger.Play);
                        if ((p & (Interactable.PlayOnTrigger.Stop | Interactable.PlayOnTrigger.Reset)) > 0)
                        {
                            Debug.LogWarning("NEW BEHAVIOUR!", this);
                        }
                        StartCoroutine(DelayedTrigger(m_receiverList[j].m_receiver, m_receiverList[j].m_delay, m_receiverList[j].m_parameter, p, traceDepth));

                    }
                }
            }
            else
            {
                if (m_enableDebugLog)
                {
                    Debug.Log("Condition not passed!");
                }
            }
            // base runs only for test requests, not for state reports, and it runs whether or not
            // the test passed.
            base.InteractablePlay(param, traceDepth);
        }
        else
        {
            ParseConditionInput(param);
        }
    }

    public override void InteractableStop(int traceDepth)
    {
        // Stop and Reset forward to receivers only when the current states pass, and they call
        // base either way.
        if (CheckCondition())
        {
            for (int j = 0; j < m_receiverList.Length; j++)
            {
                if (m_receiverList[j].m_receiver != null)
                {
                    Interactable.PlayOnTrigger p = PlayOnSelection(m_receiverList[j], Interactable.PlayOnTrigger.Stop);
                    if ((p & (Interactable.PlayOnTrigger.Play | Interactable.PlayOnTrigger.Reset)) > 0)
                    {
                        Debug.LogWarning("NEW BEHAVIOUR!", this);
                    }
                    StartCoroutine(DelayedTrigger(m_receiverList[j].m_receiver, m_receiverList[j].m_delay, m_receiverList[j].m_parameter, p, traceDepth));

                }
            }
        }
        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        if (CheckCondition())
        {
            for (int j = 0; j < m_receiverList.Length; j++)
            {
                if (m_receiverList[j].m_receiver != null)
                {
                    Interactable.PlayOnTrigger p = PlayOnSelection(m_receiverList[j], Interactable.PlayOnTrigger.Reset);
                    if ((p & (Interactable.PlayOnTrigger.Play | Interactable.PlayOnTrigger.Stop)) > 0)
                    {
                        Debug.LogWarning("NEW BEHAVIOUR!", this);
                    }
                    StartCoroutine(DelayedTrigger(m_receiverList[j].m_receiver, m_receiverList[j].m_delay, m_receiverList[j].m_parameter, p, traceDepth));
                }
            }
        }
        base.InteractableReset(traceDepth);
    }
}
