/*
 * Carries an attached transform along a Curvy spline at traverseSpeed. Attach starts the cargo at
 * its nearest spline point and makes its rigidbody kinematic. Update advances it each frame until
 * the spline's end, where Detach restores physics. Attach and Detach both call Shake, which
 * restarts a decaying vertical wobble of the mesh. The cargo shares that wobble, and Shake also
 * makes every listed creature Flee.
 */
using UnityEngine;

namespace ValroVio {
    public class ClimbPath : MonoBehaviour
    {
        public CurvySplineBase spline;
        public Vector3 cargoOffset;
        public Renderer meshRenderer;
        public ZiplineCreature[] creatures;

        public float traverseSpeed = 20;
        public float shakeDuration = 1;
        public float shakeMagnitude = 1;
        public int shakeCycles = 6;

        Transform cargo;
        float distance;
        Vector3 startOffset;
        float lastShake;
        Vector3 meshStartPos;
        Vector3 meshOffset;

        // Use this for initialization
        void Start()
        {
            // Starting the timer at shakeDuration means no wobble plays before the first Shake.
            lastShake = shakeDuration;
            if (meshRenderer == null)
            {
                meshRenderer = GetComponentInChildren<MeshRenderer>();
            }
            if (meshRenderer != null)
            {
                meshStartPos = meshRenderer.transform.position;
            }
        }

        public void Attach(Transform cargo)
        {
            // Attaching the same cargo again does nothing, so its progress and events are not
            // reset.
            if (cargo != this.cargo)
            {

                this.cargo = cargo;
               
                float tf = spline.GetNearestPointTF(cargo.position);
               

                distance = spline.TFToDistance(tf);
                // startOffset keeps the cargo's gap to its nearest spline point, so it doesn't
                // jump on attach.
                startOffset = cargo.position - SplinePosition;

                if (cargo.rigidbody != null)
                {
                    cargo.rigidbody.isKinematic = true;
                }
                        
                Shake();

                EventManager.TriggerEnteredClimbingPath(this);
            }
        }

        public void Detach()
        {
            if (this.cargo != null)
            {
                

                if (cargo.rigidbody != null)
                {
                    cargo.rigidbody.isKinematic = false;
                    // On release the body moves at traverseSpeed along world +x.
                    cargo.rigidbody.velocity = Vector3.right * traverseSpeed;
                }
                
                Shake();
                this.cargo = null;

                EventManager.TriggerExitedClimbingPath(this);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (meshRenderer != null)
            {

                lastShake += Time.deltaTime;

                if (lastShake < shakeDuration)
                {
                    // The amplitude falls linearly to zero over shakeDuration. With duration 1,
                    // magnitude 1 and 6 cycles, sin(t·6π) makes three full swings. At t = 1/12 the
                    // offset is 11/12 up. The last offset remains after the shake ends.
                    meshOffset = Vector3.up * shakeMagnitude * (shakeDuration - lastShake) *
                        Mathf.Sin(lastShake / shakeDuration * shakeCycles * Mathf.PI);
                    meshRenderer.transform.position = meshOffset + meshStartPos;
                }

            }

            if (cargo != null)
            {

                distance += Time.deltaTime * traverseSpeed;

                UpdateCargoPosition();

                // A TF of 1 is the spline's end.
                if (spline.DistanceToTF(distance) >= 1f)
                {
                    Shake();
                    Detach();
                }
            }

        }

        void Shake()
        {
            lastShake = 0;

            if (creatures != null)
            {

                for (int i = 0; i < creatures.Length; i++)
                {
                    if (creatures[i] != null)
                    {
                        creatures[i].Flee();
                    }
                }
            }
        }

        Vector3 SplinePosition
        {
            get
            {
                return spline.InterpolateByDistance(distance) + cargoOffset;
            }
        }

        void UpdateCargoPosition()
        {
            // The gap shrinks by 5·deltaTime of itself each frame. At 60 fps that is about 8% per
            // frame, so about 93% is gone after half a second.
            startOffset = Vector3.Lerp(startOffset, Vector3.zero, 5f * Time.deltaTime);
            cargo.position = SplinePosition + startOffset + meshOffset;
        }
    }
}
