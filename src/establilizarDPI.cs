/*
 * An empty MonoBehaviour that adds no behaviour of its own.
 */
using UnityEngine;

public class establilizarDPI : MonoBehaviour {
}
