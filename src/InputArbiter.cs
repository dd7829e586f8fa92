/*
 * An empty MonoBehaviour that declares no fields, messages or methods.
 */
using UnityEngine;

public class InputArbiter : MonoBehaviour
{
}
