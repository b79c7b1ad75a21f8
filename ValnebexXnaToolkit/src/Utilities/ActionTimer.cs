/*
 * Countdown timer that the caller drives by passing elapsed time to Update. On each running step
 * Update invokes a callback: with false while time remains, and once with true when the time runs
 * out, after which the timer stops itself.
 */
using System;
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.Utilities
{
    public class ActionTimer
    {
        public delegate void Action(bool finished);

        private double remainingTime; //タイマー
        private bool running; //タイマー実行中か

        public double RemainingTime
        {
            get { return remainingTime; }
        }

        public bool IsRunning
        {
            get { return running; }
        }

        /// <summary>
        /// Calling Start again while the timer is running restarts the countdown from the new
        /// value.
        /// </summary>
        public void Start(double seconds)
        {
            remainingTime = seconds;
            running = true;
        }

        public void Stop()
        {
            remainingTime = 0.0;
            running = false;
        }

        public void Update(double deltaTime, Action action)
        {
            if (running)
            {
                remainingTime -= deltaTime;
                // Overshoot is discarded: with 0.5 left and a step of 0.8, the remaining time is
                // set to 0, not -0.3, and the callback gets true. Running is cleared before the
                // callback, so the callback can call Start to restart the timer.
                if (remainingTime <= 0.0)
                {
                    remainingTime = 0.0;
                    running = false;

                    //アクションを実行する
                    if (action != null)
                        action(true);
                }
                else
                {
                    //アクションを実行する
                    if (action != null)
                        action(false);
                }
            }
        }
    }
}
