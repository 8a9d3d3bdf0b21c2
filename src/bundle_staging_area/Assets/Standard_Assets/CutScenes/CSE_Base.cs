using UnityEngine;
using System.Collections;

/// <summary>
/// Base class of all cutscene elements (CSE): one step of a Cutscene with its generic parameters, a component beside it
/// (cloned with the cutscene, its target remapped into the clone).
/// The Get_ properties name the parameters an element uses (empty: not used), Run() plays the element.
/// </summary>
[System.Serializable]
public abstract class CSE_Base : MonoBehaviour
{
    public bool m_blockParam = true;
    public bool m_bParam1 = false;
    public string m_sParam = string.Empty;
    public Transform m_trTarget = null;

    public CSE_Base()
    {
        InitializeDefaultParams();
    }

    public virtual string Name()
    {
        return "Cutscene Element";
    }

    /// <summary>
    /// Sets the default parameters of a new element
    /// </summary>
    protected virtual void InitializeDefaultParams()
    {
    }

    /// <summary>
    /// When set, the cutscene waits until the element has finished running
    /// </summary>
    public virtual string Get_blockParam
    {
        get { return "Block"; }
    }

    public virtual string Get_sParam
    {
        get { return string.Empty; }
    }

    public virtual string Get_trTarget
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Plays the element, started as coroutine by the Cutscene
    /// </summary>
    public abstract IEnumerator Run();
}
