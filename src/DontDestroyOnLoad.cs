/*
 * Keeps its game object alive across scene loads.
 */
using UnityEngine;
public class  DontDestroyOnLoad : MonoBehaviour {
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
}
