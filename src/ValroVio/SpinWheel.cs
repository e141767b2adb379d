/*
 * Runs a physics-driven prize wheel on a Rigidbody. Holding spinButton calls SpinWarmup each
 * frame, so FixedUpdate applies a steady warm-up torque; releasing the mouse calls Spin, which
 * applies a random torque. Trigger contacts with SpinWheelReward colliders track the last slot
 * entered. Once the wheel is slow, FixedUpdate pulls it toward that slot and its nearer neighbour.
 * Update calls BeginStop when the slot is close and nearly still, and one second later StopSpin
 * raises OnSpinEnd with that reward.
 */
namespace ValroVio {
  using System;
  using System.Collections.Generic;
  using UnityEngine;

  [RequireComponent(typeof(Rigidbody))]
  public class SpinWheel : MonoBehaviour {
    public Rigidbody wheelBody;
    public PressDownButton spinButton;
    public Transform wheelRender;

    /// <summary>
    /// NonSerialized, so these values come from the initializers and not the Inspector.
    /// </summary>
    [NonSerialized]
    public float spinTorqueMin = 125f;

    [NonSerialized]
    public float spinTorqueMax = 200f;

    [NonSerialized]
    public float magneticForce = 20f;

    public List<SpinWheelReward> slots = new List<SpinWheelReward>();

    public delegate void SpinEnd(SpinWheelReward reward);
    public event SpinEnd OnSpinEnd;

    private bool startedSpin = false;
    private bool beginStop = false;
    private bool isWarmup = false;

    private float spinTime = 0f;

    private SpinWheelReward currentReward;

    private Transform cachedTransform;

    void Start() {
      cachedTransform = transform;
      spinButton.OnButtonDown += SpinWarmup;
    }

    void Update() {
      if(startedSpin && !beginStop) {
        spinTime += Time.deltaTime;
        // After a 0.5 s grace period, stopping needs the slot within 0.25 units and angular speed
        // below 0.5 (squared 0.25).
        if (spinTime > 0.5f) {
          if (currentReward != null) {
            float dist = Vector3.Distance(currentReward.transform.position, transform.position);
            if(dist < 0.25f) {
              if(wheelBody.angularVelocity.sqrMagnitude < 0.25f) {
                BeginStop();
              }

            }
          }          
        }

        // Drag eases from the 0 set by Spin toward 2, slowing the wheel gradually.
        wheelBody.angularDrag = Mathf.Lerp(wheelBody.angularDrag, 2f, Time.deltaTime);
      }

      if(isWarmup) {
        // Releasing the mouse after warm-up launches the real spin.
        if(Input.GetMouseButtonUp(0)) {
          this.Spin();
        }
      }


      if (wheelRender != null && wheelBody != null) {
        wheelRender.transform.rotation = wheelBody.rotation * Quaternion.AngleAxis(90, Vector3.left);
      }
    }

    void FixedUpdate() {
      if(isWarmup) {
        // Returning here keeps magnetic and stop torques off during warm-up.
        wheelBody.AddRelativeTorque(10 * Vector3.up);
        return;
      }

      if(currentReward != null && startedSpin) {
        float dist = Vector3.Distance(currentReward.transform.position, this.cachedTransform.position);
        // The sign of the slot's x offset picks the torque direction toward it.
        float rot = Mathf.Sign(currentReward.transform.position.x - this.cachedTransform.position.x);

        if (beginStop) {
          // Stopping phase: spin is zeroed each physics step and replaced by a torque that grows
          // with distance, nudging the slot into place.
          wheelBody.angularVelocity = Vector3.zero;
          wheelBody.AddRelativeTorque(Vector3.up * (100f * dist * rot));
        }
        else if (wheelBody.angularVelocity.sqrMagnitude < 100f) {
          int index = slots.IndexOf(currentReward);
          if(index >= 0) {
            int nextIndex = index + 1;
            int prevIndex = index - 1;
            // Wraps around the list: index 0 takes the last slot as prev, and the last index takes
            // slot 0 as next.
            SpinWheelReward next = slots[nextIndex >= 0 ? nextIndex % slots.Count : slots.Count + nextIndex];
            SpinWheelReward prev = slots[prevIndex >= 0 ? prevIndex % slots.Count : slots.Count + prevIndex];

            float nextDist = Vector3.Distance(next.transform.position, this.cachedTransform.position);
            float prevDist = Vector3.Distance(prev.transform.position, this.cachedTransform.position);
            SpinWheelReward gravReward = nextDist < prevDist ? next : prev;
            float gravDist = nextDist < prevDist ? nextDist : prevDist;

            if(dist > 0 && gravDist > 0) {
              float gravRot = Mathf.Sign(gravReward.transform.position.x - this.cachedTransform.position.x);
              // Inverse-distance pull toward both slots; e.g. dist 0.5 and gravDist 2 on the same
              // side give 2 + 0.5 = 2.5, times magneticForce 20 = 50.
              float force = (rot / dist) + (gravRot / gravDist);
              wheelBody.AddRelativeTorque(Vector3.up * (this.magneticForce * force));
            }
          }
        }
      }
    }

    void BeginStop() {
      beginStop = true;
      // FixedUpdate keeps settling the wheel during this second.
      Invoke("StopSpin", 1f);
    }

    void StopSpin() {
      if(OnSpinEnd != null) {
        OnSpinEnd(currentReward);
      }
      wheelBody.angularVelocity = Vector3.zero;
      startedSpin = false;
      beginStop = false;
    }

    public void SpinWarmup() {
      if(!startedSpin) {
        // Caps the warm-up speed; Spin raises the cap to 2000.
        wheelBody.maxAngularVelocity = 10f;
        isWarmup = true;
      }
    }

    public void Spin() {
      if (startedSpin) {
        return;
      }

      if (wheelBody != null) {
        float orbitForce = UnityEngine.Random.Range(this.spinTorqueMin, this.spinTorqueMax);
        wheelBody.angularDrag = 0;
        wheelBody.maxAngularVelocity = 2000f;
        // Clears warm-up speed so only the random torque sets the spin.
        wheelBody.angularVelocity = Vector3.zero;
        wheelBody.AddRelativeTorque(Vector3.down * orbitForce);
      }

      startedSpin = true;
      spinTime = 0f;
      isWarmup = false;
      // Stays hidden until EnableSpin shows it again.
      spinButton.gameObject.SetActive(false);
    }

    public void EnableSpin() {
      spinButton.gameObject.SetActive(true);
    }

    void OnTriggerEnter(Collider other) {
      // Only the latest entered reward shows its active look; the previous one is switched back.
      if(other.GetComponent<SpinWheelReward>() != null) {
        if(currentReward != null) {
          currentReward.Activate(false);
        }
        currentReward = other.GetComponent<SpinWheelReward>();
        currentReward.Activate(true);
      }
    }
  }
}
