/*
 * Applies the Animator's root position as the object's local position. The position is divided per
 * axis by the parent's local scale, so root motion in world units stays correct under a scaled
 * canvas parent.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RootMotionScript : MonoBehaviour {
    #region private property
    private Transform canvas;
    private Animator animator;
    #endregion

    private void Awake() {
        this.canvas = this.transform.parent;
        this.animator = this.GetComponent<Animator>();
    }

    private void OnAnimatorMove() {
        if (this.animator && this.canvas) {
            Vector3 rootPos = this.animator.rootPosition;
            // A root x of 200 under a parent scaled 2 gives a local x of 100.
            Vector3 localPos = new Vector3(rootPos.x / this.canvas.localScale.x, rootPos.y / this.canvas.localScale.y, rootPos.z / this.canvas.localScale.z);
            this.transform.localPosition = localPos;
        }
    }
}
