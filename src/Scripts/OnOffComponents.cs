/*
 * Holds a public, inspector-assignable array of InteractionBase components on a GameObject.
 */
using UnityEngine;

public class OnOffComponents : MonoBehaviour
{
	public InteractionBase[]	m_components;
}
