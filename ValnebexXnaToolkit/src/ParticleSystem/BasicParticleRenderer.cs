/*
 * Draws each particle of a ParticleEmitter as a sprite through one SpriteBatch. BeginDraw stores
 * the emitter, chooses its texture or a 1x1 white fallback, and opens the batch. DrawParticle then
 * reads those stored fields for each particle, and EndDraw submits the batch. DrawParticle
 * therefore depends on a prior BeginDraw, and EndDraw must run before the batch can be begun
 * again.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valnebex.Xna.Toolkit.ParticleSystem {
  public class BasicParticleRenderer : ParticleRenderer<ParticleEmitter> {
    private SpriteBatch spriteBatch;
    private Texture2D defaultTexture;
    private Texture2D texture;

    /// <summary>
    /// Read only in BeginDraw, so a new value takes effect from the next batch.
    /// </summary>
    private BlendState blendMode = BlendState.Additive;
    private ParticleEmitter emitter;

    public BlendState BlendMode { 
      get {
        return blendMode;
      }
      set {
        blendMode = value;
      }
    }

    public GraphicsDevice GraphicsDevice {
      get {
        return spriteBatch.GraphicsDevice;
      }
    }

    public BasicParticleRenderer(GraphicsDevice device) {
      spriteBatch = new SpriteBatch(device);
      // A single white pixel, so with no emitter texture a particle's colour comes from its tint
      // alone.
      defaultTexture = new Texture2D(device, 1, 1, false, SurfaceFormat.Color);
      defaultTexture.SetData(new Color[] { Color.White });
    }

    protected override void BeginDraw(ParticleEmitter emitter) {
      if (emitter == null) {
        throw new ArgumentNullException("emitter");
      }
      this.emitter = emitter;

      if (emitter.ParticleTexture != null) {
        texture = emitter.ParticleTexture;
      } else {
        texture = defaultTexture;
      }

      // Deferred draws sprites in the order they were submitted.
      spriteBatch.Begin(SpriteSortMode.Deferred, blendMode);        
    }

    protected override void DrawParticle(float deltaTime, ref Particle p) {
      // The source rectangle and origin come from the emitter and are shared by every particle,
      // while the Vector4 tint is converted to a Color.
      spriteBatch.Draw(
        texture, 
        p.Position, 
        emitter.ParticleRectangle, 
        new Color(p.Tint), 
        p.Rotation, 
        emitter.ParticleOrigin,
        p.Scale, 
        SpriteEffects.None, 
        0.0f);
    }

    protected override void EndDraw() {
      spriteBatch.End();
    }

    protected override void Dispose(bool disposing) {
      // Releases only the batch and the fallback texture; the emitter's texture is left to its
      // owner.
      if (disposing && !this.IsDisposed) {
        if (spriteBatch != null) {
          spriteBatch.Dispose();
        }

        if (defaultTexture != null) {
          defaultTexture.Dispose();
        }
      }

      base.Dispose(disposing);
    }
  }
}
