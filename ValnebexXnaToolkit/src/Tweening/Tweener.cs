/*
 * Animates one or more float values together from start values to end values over a duration,
 * using an ITween to shape each value. The caller creates the tweener and calls Start. It then
 * calls Update once per frame with the elapsed time and reads the results through GetPositions or
 * GetPositionByIndex. Playing, completion, reversal, looping and auto-rewind are flags in shared
 * state that Update, Seek and Rewind read and change. Start, Stop and completion raise events that
 * carry a snapshot copy of the current values.
 */
using System;

namespace Valnebex.Xna.Toolkit.Tweening
{
    public partial class Tweener
    {
        private float[] startValues;
        private float[] endValues;
        /// <summary>
        /// Reused output buffer that GetCurrentValues fills in place; GetPositions hands out copies
        /// of it.
        /// </summary>
        private float[] currentPositions;
        private float duration;
        private float currentTime;
        private ITween tween;
        private bool isAutoRewind;
        private bool isLooping;
        private bool isPlaying;
        private bool isTweenCompleted;
        private bool isReversed;

        public float Duration
        {
            get { return duration; }
        }

        public float CurrentTime
        {
            get { return currentTime; }
        }

        /// <summary>
        /// true ならトゥイーン再生完了時に時間を開始時間 ( time =0 ) へ戻す
        /// デフォルトは false
        /// </summary>
        public bool IsAutoRewind
        {
            get { return isAutoRewind; }
            // Turning auto-rewind on clears looping, so the two modes are never both on.
            set
            {
                isAutoRewind = value;
                if (isAutoRewind)
                {
                    isLooping = false;
                }
            }
        }

        /// <summary>
        /// true なら トゥイーン再生完了時に、自動的に終了時間 ( time= duration )から開始する
        /// デフォルトは false
        /// </summary>
        public bool IsLooping
        {
            get { return isLooping; }
            // Turning looping on clears auto-rewind, for the same reason.
            set
            {
                isLooping = value;
                if (isLooping)
                {
                    isAutoRewind = false;
                }
            }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        public bool IsReversed
        {
            get { return isReversed; }
        }

        public bool IsCompleted
        {
            get { return isTweenCompleted; }
        }

        public ITween Tween
        {
            get { return tween; }
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event EventHandler<TweenEventArgs> TweenStart = delegate { };
        public event EventHandler<TweenEventArgs> TweenStop = delegate { };
        public event EventHandler<TweenEventArgs> TweenCompleted = delegate { };

        /// <summary>
        /// The arrays must be non-null, non-empty and the same length, and the tween must be
        /// non-null. The values are computed at time 0 straight away, so the positions are valid
        /// before Start is called.
        /// </summary>
        public Tweener(float[] startValues, float[] endValues, float duration, ITween tween)
        {
            if (startValues == null)
                throw new ArgumentNullException("startValues");
            if (startValues.Length == 0)
                throw new ArgumentException("空の配列です。", "startValues");
            if (endValues == null)
                throw new ArgumentNullException("endValues");
            if (endValues.Length == 0)
                throw new ArgumentException("空の配列です。", "endValues");
            if (tween == null)
                throw new ArgumentNullException("tween");
            if (startValues.Length != endValues.Length)
                throw new Exception("startValues と endValues の配列のサイズが異なります。");

            // The tweener keeps private copies, so later changes to the caller's arrays do not
            // affect the tween.
            this.startValues = (float[])startValues.Clone();
            this.endValues = (float[])endValues.Clone();
            this.currentPositions = new float[startValues.Length];
            this.duration = duration;
            this.tween = tween;

            GetCurrentValues(0, ref currentPositions);
        }

        /// <summary>
        /// The easing-function overloads wrap the function in a FunctionEase with no extra
        /// arguments. The overloads that take no easing use the sine-shaped DefaultEase.
        /// </summary>
        public Tweener(float[] startValues, float[] endValues, float duration, EasingFunction easingFunction)
            : this(startValues, endValues, duration, new FunctionEase(easingFunction))
        {
        }

        public Tweener(float[] startValues, float[] endValues, float duration)
            : this(startValues, endValues, duration, new EasingFunction(DefaultEase))
        {
        }

        /// <summary>
        /// The single-value overloads wrap each value in a one-element array, so index 0 holds the
        /// result.
        /// </summary>
        public Tweener(float startValue, float endValue, float duration, ITween tween)
            : this(new float[] { startValue }, new float[] { endValue }, duration, tween)
        {
        }

        public Tweener(float startValue, float endValue, float duration, EasingFunction easingFunction)
            : this(startValue, endValue, duration,new FunctionEase(easingFunction))
        {
        }

        public Tweener(float startValue, float endValue, float duration)
            : this(startValue, endValue, duration, new FunctionEase(new EasingFunction(DefaultEase)))
        {
        }

        public float[] GetPositions()
        {
            return (float[])currentPositions.Clone();
        }

        public float GetPositionByIndex(int index)
        {
            // Throws IndexOutOfRangeException for an index outside the number of values.
            return currentPositions[index];
        }

        /// <summary>
        /// Does nothing unless the tween is playing and not completed. Values are computed for the
        /// time reached before this call, and dt is added afterwards. Example with duration 1, dt
        /// 0.5 and no looping: the first two calls compute times 0 and 0.5. The third call finds
        /// the time at 1.0 and completes.
        /// </summary>
        public void Update(float dt)
        {
            if (isPlaying == false || isTweenCompleted)
                return;

            if (IsLooping == false && currentTime >= duration)
            {
                // Completion evaluates exactly at the duration rather than at the overshot time
                // and raises TweenCompleted. With auto-rewind and a duration above zero, it then
                // seeks back to 0. That clears the completed flag, so the next Update plays again.
                isTweenCompleted = true;
                GetCurrentValues(duration, ref currentPositions);
                OnTweenCompleted(new TweenEventArgs(currentPositions));
                if (IsAutoRewind)
                    Seek(0);
            }
            else
            {
                // A looping tween starts over from its start values once its time passes the
                // duration.
                if (IsLooping && duration > 0)
                    currentTime %= duration;
                // For a looping tween with duration 2, a time of 2.5 wraps to 0.5 before
                // evaluation.
                GetCurrentValues(currentTime, ref currentPositions);
            }

            currentTime += dt;
        }

        /// <summary>
        /// Resumes from the current time without resetting it or clearing completion, then
        /// refreshes the values and raises TweenStart.
        /// </summary>
        public void Start()
        {
            isPlaying = true;
            GetCurrentValues(currentTime, ref currentPositions);
            OnTweenStart(new TweenEventArgs(currentPositions));
        }

        /// <summary>
        /// Pauses by clearing the playing flag. The time is kept, so Start resumes from it.
        /// </summary>
        public void Stop()
        {
            isPlaying = false;
            GetCurrentValues(currentTime, ref currentPositions);
            OnTweenStop(new TweenEventArgs(currentPositions));
        }

        /// <summary>
        /// Resets the time and completion before starting, so a finished tween plays again from the
        /// beginning.
        /// </summary>
        public void Rewind()
        {
            currentTime = 0f;
            isTweenCompleted = false;
            Start();
        }

        /// <summary>
        /// Clamps the time to [0, duration], so -1 becomes 0 and duration + 1 becomes duration. Any
        /// time short of the duration clears completion; seeking to the end leaves the flag as it
        /// was. The values are refreshed, but no event is raised.
        /// </summary>
        public void Seek(float playheadTime)
        {
            currentTime = playheadTime;
            if (currentTime < 0f)
                currentTime = 0f;
            else if (currentTime > duration)
                currentTime = duration;

            if (currentTime < duration)
                isTweenCompleted = false;

            GetCurrentValues(currentTime, ref currentPositions);
        }

        /// <summary>
        /// Only flips the direction flag. Since GetCurrentValues applies the mirroring, the values
        /// change on the next Update, Seek, Start or Stop, not here.
        /// </summary>
        public void Reverse()
        {
            isReversed = !isReversed;
        }

        /// <summary>
        /// Derived classes can override these hooks to act around raising the events.
        /// </summary>
        protected virtual void OnTweenStart(TweenEventArgs e)
        {
            TweenStart(this, e);
        }

        protected virtual void OnTweenStop(TweenEventArgs e)
        {
            TweenStop(this, e);
        }

        protected virtual void OnTweenCompleted(TweenEventArgs e)
        {
            TweenCompleted(this, e);
        }

        /// <summary>
        /// A zero duration jumps straight to the end values, even when reversed. Otherwise, when
        /// reversed, time t is mirrored to duration - t, so 0.25 of a one-second tween reads the
        /// curve at 0.75. Each value i eases from startValues[i] by endValues[i] - startValues[i].
        /// </summary>
        private void GetCurrentValues(float time, ref float[] result)
        {
            if (duration == 0)
            {
                endValues.CopyTo(result, 0);
                return;
            }

            if (isReversed)
            {
                time = duration - time;
            }

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = tween.GetValue(time, startValues[i], endValues[i] - startValues[i], duration);
            }
        }

        // サイン
        static float DefaultEase(float t, float b, float c, float d, params float[] options)
        {
            // A sine-shaped ease in and out: t = 0 gives b, t = d/2 gives b + c/2 and t = d gives
            // b + c, because the sine argument runs from -π/2 to π/2. The extra arguments are
            // ignored.
            return (float)(c / 2 * (Math.Sin(Math.PI * (t / d - .5)) + 1) + b);
        }
    }
}
