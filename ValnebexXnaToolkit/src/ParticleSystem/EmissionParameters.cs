/*
 * Holds the ranges and start/end values used to set up new particles: lifetime, initial speed,
 * direction and spread, scale, rotation, radial and spiral acceleration, and tint. It only stores
 * values. Some setters clamp their input, while the rest accept any float, including negatives.
 * Min and max pairs are not checked against each other, so a minimum above its maximum is kept as
 * given.
 */
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.ParticleSystem {
  public class EmissionParameters {
    private float minLifetime;
    private float maxLifetime;
    private float minInitialSpeed;
    private float maxInitialSpeed;
    private float directionAngle;
    private float spreadAngle;
    /// <summary>
    /// Scale defaults to 1 at both ends, and tint defaults to Vector4.One, which becomes opaque
    /// white once converted to a Color.
    /// </summary>
    private float scaleStart = 1.0f;
    private float scaleEnd = 1.0f;
    private float scaleVariation;
    private float rotationStart;
    private float rotationEnd;
    private float rotationVariation;
    private float minRadialAcceleration;
    private float maxRadialAcceleration;
    private float minSpiralAcceleration;
    private float maxSpiralAcceleration;
    private Vector4 tintStart = Vector4.One;
    private Vector4 tintEnd = Vector4.One;
    private float tintVariation;
    private float alphaVariation;

    public float MinLifetime {
      get {
        return minLifetime;
      }
      set {
        // Negative lifetimes become 0; for example, -2 is stored as 0. MaxLifetime follows the
        // same rule.
        minLifetime = MathHelper.Clamp(value, 0, float.MaxValue);
      }
    }

    public float MaxLifetime {
      get {
        return maxLifetime;
      }
      set {
        maxLifetime = MathHelper.Clamp(value, 0, float.MaxValue);
      }
    }

    public float MinInitialSpeed {
      get {
        return minInitialSpeed;
      }
      set {
        // Not clamped, so a negative speed is stored as given.
        minInitialSpeed = value;
      }
    }

    public float MaxInitialSpeed {
      get {
        return maxInitialSpeed;
      }
      set {
        maxInitialSpeed = value;
      }
    }

    public float DirectionAngle {
      get {
        return directionAngle;
      }
      set {
        directionAngle = value;
      }
    }

    public float SpreadAngle {
      get {
        return spreadAngle;
      }
      set {
        // Clamped to [0, 2π]; for example, 7 is stored as about 6.283 and -1 as 0.
        spreadAngle = MathHelper.Clamp(value, 0, MathHelper.TwoPi);
      }
    }

    public float ScaleStart {
      get {
        return scaleStart;
      }
      set {
        scaleStart = value;
      }
    }

    public float ScaleEnd {
      get {
        return scaleEnd;
      }
      set {
        scaleEnd = value;
      }
    }

    public float ScaleVariation {
      get {
        return scaleVariation;
      }
      set {
        // Clamped to [0, 1], so 1.5 is stored as 1 and -0.2 as 0. Rotation, tint and alpha
        // variation follow the same rule.
        scaleVariation = MathHelper.Clamp(value, 0, 1);
      }
    }

    public float RotationStart {
      get {
        return rotationStart;
      }
      set {
        rotationStart = value;
      }
    }

    public float RotationEnd {
      get {
        return rotationEnd;
      }
      set {
        rotationEnd = value;
      }
    }

    public float RotationVariation {
      get {
        return rotationVariation;
      }
      set {
        rotationVariation = MathHelper.Clamp(value, 0, 1);
      }
    }

    public float MinRadialAcceleration {
      get {
        return minRadialAcceleration;
      }
      set {
        // Radial and spiral accelerations are not clamped and may be negative.
        minRadialAcceleration = value;
      }
    }

    public float MaxRadialAcceleration {
      get {
        return maxRadialAcceleration;
      }
      set {
        maxRadialAcceleration = value;
      }
    }

    public float MinSpiralAcceleration {
      get {
        return minSpiralAcceleration;
      }
      set {
        minSpiralAcceleration = value;
      }
    }

    public float MaxSpiralAcceleration {
      get {
        return maxSpiralAcceleration;
      }
      set {
        maxSpiralAcceleration = value;
      }
    }

    public Vector4 TintStart {
      get {
        return tintStart;
      }
      set {
        // Each component is stored unchecked, so values outside [0, 1] are kept.
        tintStart = value;
      }
    }

    public Vector4 TintEnd {
      get {
        return tintEnd;
      }
      set {
        tintEnd = value;
      }
    }

    public float TintVariation {
      get {
        return tintVariation;
      }
      set {
        tintVariation = MathHelper.Clamp(value, 0, 1);
      }
    }

    public float AlphaVariation {
      get {
        return alphaVariation;
      }
      set {
        alphaVariation = MathHelper.Clamp(value, 0, 1);
      }
    }
  }
}
