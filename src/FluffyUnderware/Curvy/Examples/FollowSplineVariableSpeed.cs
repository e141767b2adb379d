/*
 * After the base refresh, sets Speed to the x of slot 0's spline user value at CurrentTF.
 */
using UnityEngine;

namespace FluffyUnderware.Curvy.Examples
{
    public class FollowSplineVariableSpeed : FollowSplineAndLookAt
    {
        public override void Refresh()
        {
            base.Refresh();
            Speed = Spline.InterpolateUserValue(CurrentTF, 0).x;
        }
    }
}
