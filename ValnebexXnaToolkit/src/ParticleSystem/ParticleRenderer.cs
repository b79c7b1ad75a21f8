/*
 * Base for drawing an emitter's particles: Draw converts frame time to seconds, calls BeginDraw,
 * hands particles by reference through the emitter's DoAction to DrawParticle, then calls EndDraw;
 * all three hooks default to doing nothing.
 */
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.ParticleSystem
{
	public abstract class ParticleRenderer<TEmitter> : System.IDisposable where TEmitter : ParticleEmitter
	{
		bool isDisposed;
		public bool IsDisposed
		{
			get
			{
				return isDisposed;
			}
		}
		public void Draw(GameTime gameTime, TEmitter emitter)
		{
			var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
			BeginDraw(emitter);
			emitter.DoAction((ref Particle p) => DrawParticle(dt, ref p));
			EndDraw();
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// An override that skips calling this base leaves IsDisposed false.
			isDisposed = true;
		}
		protected virtual void BeginDraw(TEmitter emitter)
		{
		}
		protected virtual void DrawParticle(float deltaTime, ref Particle p)
		{
		}
		protected virtual void EndDraw()
		{
		}
	}
}
