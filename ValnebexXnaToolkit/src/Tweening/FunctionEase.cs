/*
 * Adapts any easing function to the ITween interface by storing it together with a fixed array of
 * extra arguments, which is passed along on every GetValue call. Both can be changed after
 * construction. The parameterless constructor uses linear easing with no extra arguments.
 */
namespace Valnebex.Xna.Toolkit.Tweening
{
    using Valnebex.Xna.Toolkit.Tweening.Easing;

    /// <summary>
    /// トゥイーンのイージングを任意の関数を用いて行う
    /// </summary>
    public class FunctionEase : ITween
    {
        private EasingFunction easingFunction;
        private float[] parameters;

        public EasingFunction EasingFunction
        {
            get { return easingFunction; }
            set { easingFunction = value; }
        }

        /// <summary>
        /// Setting null stores an empty array instead, so the easing function never receives null
        /// extra arguments from this class.
        /// </summary>
        public float[] Parameters
        {
            get
            {
                return parameters;
            }

            set
            {
                parameters = value;
                if (parameters == null)
                {
                    parameters = new float[0];
                }
            }
        }

        public FunctionEase() : this(Easing.Linear.EaseNone, new float[0])
        {
        }

        public FunctionEase(EasingFunction easingFunction, params float[] options)
        {
            EasingFunction = easingFunction;
            Parameters = options;
        }

        #region ITween メンバ

        /// <summary>
        /// With no easing function set, the value stays at begin for every time.
        /// </summary>
        public float GetValue(float time, float begin, float change, float duration)
        {
            if (EasingFunction == null)
            {
                return begin;
            }

            return EasingFunction(time, begin, change, duration, Parameters);
        }

        #endregion
    }
}
