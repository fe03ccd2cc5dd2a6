using UnityEngine;

/// <summary>
/// Homing trail that flies in the UI plane toward targetPosition. Each frame it turns its z angle
/// toward the target and moves forward along its local y. Its turn rate grows every frame by a
/// random acceleration, so it curves wide at first and locks on later. It raises BattleGetExp once,
/// when it comes within targetRange of the target. If it is still flying after maxFlyingTime
/// seconds, it raises the event, logs an error and destroys itself.
/// </summary>
public class SpTrailMotion : MonoBehaviour {
    #region fields
    public Transform targetPosition;
    #endregion

    #region const
    public float laserSpeed = 20f;
    /// <summary>
    /// Picked once per trail in Start as a random value between x and y.
    /// </summary>
    public Vector2 turnRateAcceleration = new Vector2(40f, 70f); // 越大、轉彎越快
    public float targetRange = 50f;

    /// <summary>
    /// In this UI setup, local +y is the flight direction and -z is the up vector for LookRotation.
    /// </summary>
    private static Vector3 UI_FORWARD = new Vector3(0.0f, 1.0f, 0.0f);
    private static Vector3 UI_UP = new Vector3(0.0f, 0.0f, -1.0f);
    #endregion

    #region private property
    public float turnRate = 0; // 越大、轉彎越快
    private float turnAccelRate = 0; // 使轉彎越快
    private bool isArriveTarget = false;
    public Vector2 randomRotationRange = Vector2.zero;

    private float maxFlyingTime = 3;
    #endregion

    // Use this for initialization
    private void Start() {
        this.transform.forward = UI_FORWARD;
        this.transform.up = UI_UP;

        // This assignment replaces the whole rotation set on the two lines before. The trail
        // starts with a random z tilt between randomRotationRange.x and .y.
        this.transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(randomRotationRange.x, randomRotationRange.y));

        this.turnAccelRate = Random.Range(turnRateAcceleration.x, turnRateAcceleration.y);
    }

    // Update is called once per frame
    private void Update() {
        // Once it arrives or times out, the trail no longer moves.
        if (this.isArriveTarget) return;

        var to = this.targetPosition.localPosition;
        var diff = to - this.transform.localPosition;
        var lookRot = Quaternion.LookRotation(diff, UI_UP);
        var targetAngle = lookRot.eulerAngles.z;
        var currAngle = this.transform.localEulerAngles.z;
        // LerpAngle clamps its factor to 1 and takes the short way around. With turnRate 0 the
        // trail goes straight. Once turnRate * deltaTime reaches 1 it points at the target every
        // frame; at 60 fps that needs turnRate 60.
        var newAngle = Mathf.LerpAngle(currAngle, targetAngle, turnRate * Time.deltaTime);
        var newRot = Quaternion.Euler(0, 0, newAngle);

        // 使"轉彎越來越快"
        this.turnRate += this.turnAccelRate * Time.deltaTime;

        this.transform.localRotation = newRot;
        // Translate works in local space, so this moves laserSpeed units per second along the new
        // heading.
        this.transform.Translate(new Vector3(0, this.laserSpeed * Time.deltaTime, 0));

        this.maxFlyingTime -= Time.deltaTime;

        // The timeout path raises BattleGetExp itself, so the experience event still fires even if
        // the target is never reached.
        if (maxFlyingTime <= 0) {
            this.isArriveTarget = true;
            EventManager.instance.SendEvent(EventManager.EventID.BattleGetExp);
            GameObject.Destroy(this.gameObject);

            Debug.LogError("SpTrailMotion: maxFlyingTime");
            return;
        }

        // Checked after moving, so arrival is judged on this frame's new position.
        this.isArriveTarget = IsArriveTarget();
    }

    private bool IsArriveTarget() {
        // Distance is measured in x and y only, ignoring z.
        var diff = Vector2.Distance(this.transform.localPosition, this.targetPosition.localPosition);

        if (diff <= this.targetRange) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleGetExp);
            return true;
        }

        return false;
    }

    #region public function
    #endregion

    #region private function
    #endregion
}
