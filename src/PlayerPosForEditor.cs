/*
 * Draws a DrawColor sphere of radius DrawSize at the object's position as a gizmo.
 */
using UnityEngine;

public class PlayerPosForEditor : MonoBehaviour {

    public Color DrawColor = Color.red;
    public float DrawSize = 0.5f;
    void OnDrawGizmos() {
        Gizmos.color = DrawColor;
        Gizmos.DrawSphere(transform.position, DrawSize);
    }
}
