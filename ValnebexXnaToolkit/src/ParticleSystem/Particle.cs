/*
 * Holds one particle's state as public fields, with a read-only Id whose backing field can be set
 * only by code in the same assembly. IsActive compares Age with Lifetime.
 */
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.ParticleSystem {
  public struct Particle {
    internal int id;

    public float Lifetime;
    public float Age;

    public Vector2 Position;
    public Vector2 Velocity;
    public Vector2 Acceleration;

    public float RadialAcceleration;
    public float SpiralAcceleration;

    public float Scale;
    public float ScaleDelta;

    public float Rotation;
    public float RotationDelta;

    public Vector4 Tint;
    public Vector4 TintDelta;

    public int Id {
      get {
        return id;
      }
    }

    public bool IsActive {
      get {
        // The comparison is strict: with Lifetime 2 and Age 2 the particle is inactive, and with
        // Lifetime 0 it is inactive at Age 0.
        return Age < Lifetime;
      }
    }
  }
}
