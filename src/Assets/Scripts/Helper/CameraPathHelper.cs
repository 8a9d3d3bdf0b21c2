/*
 * An empty MonoBehaviour that declares no fields and runs no code.
 */
using UnityEngine;

public class CameraPathHelper : MonoBehaviour {
}
