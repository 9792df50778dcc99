using UnityEngine;

#pragma warning disable RECS0122

public enum ForceAffector
{
    Velocity      = 1 << 0,
    Acceleration  = 1 << 1,
    All = Velocity | Acceleration
}

public enum ForceAffectant
{
    Force    = 1 << 0,
    Direct   = 1 << 1,
    All = Force | Direct
}

[System.Serializable]
public class AffectorInfo
{
    public ForceAffector Affector = ForceAffector.Acceleration | ForceAffector.Velocity;
    public ForceAffectant Affectant = ForceAffectant.Force;
    public AffectantModifier VelocityModifier;
    public AffectantModifier AccelerationModifier;
    public float VelocityModifierValue = 1.0f;
    public float AccelerationModifierValue = 1.0f;

    /// <summary>
    /// float.MaxValue serves as the starting value until ModifyValues has run.
    /// </summary>
    public float LastVelocityUsed = 3.4028235E+38f;
    public float LastAccelerationUsed = 3.4028235E+38f;

    public Vector3 ForcePerVelocity = Vector3.zero;
    public Vector3 ForcePerAcceleration = Vector3.zero;
    public Vector3 DirectPerVelocity = Vector3.zero;
    public Vector3 DirectPerAcceleration = Vector3.zero;
    public float ValueMultiplier = 1.0f;

    /// <summary>
    /// Is used to optionally modify velocity and acceleration for this test case
    /// </summary>
    /// <param name="velocity">Velocity to calculate with (local space)</param>
    /// <param name="acceleration">Acceleraiton to calculate with (local space)</param>
    public void ModifyValues(ref float velocity, ref float acceleration)
    {
        if (VelocityModifier == AffectantModifier.CapValue)
        {
            // CapValue clamps symmetrically to plus or minus the modifier value scaled by
            // ValueMultiplier. With 2 and 1.5, velocity stays in -3..3.
            velocity = Mathf.Clamp(velocity, -VelocityModifierValue * ValueMultiplier, VelocityModifierValue * ValueMultiplier);
        }
        if (VelocityModifier == AffectantModifier.ThesholdToValue)
        {
            // ThesholdToValue turns the input into a fixed step: at 0.01 or more it becomes the
            // scaled modifier value, otherwise 0. Negative input always gives 0.
            velocity = velocity >= 0.01f ? VelocityModifierValue * ValueMultiplier : 0.0f;
        }
        if (AccelerationModifier == AffectantModifier.CapValue)
        {
            acceleration = Mathf.Clamp(acceleration, -AccelerationModifierValue * ValueMultiplier, AccelerationModifierValue * ValueMultiplier);
        }
        if (AccelerationModifier == AffectantModifier.ThesholdToValue)
        {
            acceleration = acceleration >= 0.01f ? AccelerationModifierValue * ValueMultiplier : 0.0f;
        }

        // Stores the values after modification, so they show what was actually used.
        LastVelocityUsed = velocity;
        LastAccelerationUsed = acceleration;
    }

    /// <summary>
    /// Returns the force or direct vector contribution from a given value type. 
    /// </summary>
    /// <param name="affector">Which type of value is used to calculate - you are asking for</param>
    /// <param name="affectant">Value being calculated back - you are asking for</param>
    public Vector3 GetVector(ForceAffector affector, ForceAffectant affectant)
    {
        // Zero is returned unless the requested flags overlap the flags enabled here. A vector
        // comes back only when a single flag is requested, because the All values match no branch.
        if ((affector & this.Affector) > 0 && (affectant & this.Affectant) > 0)
        {
            //Force + Velocity
            if (affectant == ForceAffectant.Force && affector == ForceAffector.Velocity)
                return this.ForcePerVelocity * ValueMultiplier;
            //Force + Acceleration
            if (affectant == ForceAffectant.Force && affector == ForceAffector.Acceleration)
                return this.ForcePerAcceleration * ValueMultiplier;
            //Direct + Velocity
            if (affectant == ForceAffectant.Direct && affector == ForceAffector.Velocity)
                return this.DirectPerVelocity * ValueMultiplier;
            //Direct + Acceleration
            if (affectant == ForceAffectant.Direct && affector == ForceAffector.Acceleration)
                return this.DirectPerAcceleration * ValueMultiplier;
        }

        return Vector3.zero;
    }
}
