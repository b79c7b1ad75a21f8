/*
 * Tracks the current step, the highest step reached and the run of consecutive new-record steps.
 * It reports each change through events that start out with empty handlers, so raising them needs
 * no null check.
 */
using System;

namespace Skylight.Gameplay
{
	/// <summary>
	/// ステップカウンター
	/// </summary>
	sealed class StepCounter
	{
		/// <summary>
		/// 新記録の段に上った時に呼ばれる。
		/// </summary>
		public event EventHandler NewStepUp = (sender, ee) => { };

		/// <summary>
		/// 既に上ったことのある段に上った時に呼ばれる。
		/// </summary>
		public event EventHandler StepUp = (sender, ee) => { };

		/// <summary>
		/// １段下に下りた時に呼ばれる。
		/// </summary>
		public event EventHandler StepDown = (sender, ee) => { };

		/// <summary>
		/// コンボが中断した時に呼ばれる。
		/// </summary>
		public event EventHandler ComboStepFinished = (sender, ee) => { };

		/// <summary>
		/// 通算ステップで最大を更新した時に呼ばれる。
		/// </summary>
		public event EventHandler TotalStepsUpdated = (sender, ee) => { };

		/// <summary>
		/// 現在の段数を取得する。
		/// </summary>
		public int CurrentSteps { get; private set; }

		/// <summary>
		/// 今までに登った一番高い段を取得する。
		/// </summary>
		public int TotalSteps { get; private set; }

		/// <summary>
		/// 継続ステップアップのカウントを取得する。
		/// 現在継続中でない場合は０を返す。
		/// </summary>
		public int ContinuousSteps { get; private set; }

		/// <summary>
		/// 現在新記録の段上げをしている最中かどうか？
		/// </summary>
		public bool IsContinuousStepUp { get; private set; }

		public StepCounter()
			: this(0)
		{
		}

		public StepCounter(int initialSteps)
		{
			Reset(initialSteps);
		}

		public void Reset(int initialSteps)
		{
			// The current step and the highest step both restart at the given value.
			CurrentSteps = TotalSteps = initialSteps;
			ContinuousSteps = 0;
			IsContinuousStepUp = false;
		}

		/// <summary>
		/// １段上に上がった時。
		/// </summary>
		public void Up()
		{
			// Starting from Reset(1): Up gives step 2, a new record with ContinuousSteps 1. Up
			// again gives 3 and 2. Down gives 2 and 0. Up to 3 only raises StepUp and leaves the
			// count at 0. Up to 4 is a new record with count 1.
			CurrentSteps++;
			if (TotalSteps < CurrentSteps)
			{
				TotalSteps = CurrentSteps;
				IsContinuousStepUp = true;
				ContinuousSteps++;
				OnNewStepUp(EventArgs.Empty);
				OnTotalStepsUpdated(EventArgs.Empty);
			}
			else
			{
				OnStepUp(EventArgs.Empty);
			}
		}

		/// <summary>
		/// １段下に落ちた時。
		/// </summary>
		public void Down()
		{
			// ComboStepFinished is raised before the count is cleared, so its handlers can still
			// read the length of the finished run.
			OnComboStepFinished(EventArgs.Empty);

			CurrentSteps--;
			IsContinuousStepUp = false;
			ContinuousSteps = 0;

			OnStepDown(EventArgs.Empty);
		}

		private void OnNewStepUp(EventArgs e)
		{
			NewStepUp(this, e);
		}

		private void OnStepUp(EventArgs e)
		{
			StepUp(this, e);
		}

		private void OnStepDown(EventArgs e)
		{
			StepDown(this, e);
		}

		private void OnComboStepFinished(EventArgs e)
		{
			ComboStepFinished(this, e);
		}

		private void OnTotalStepsUpdated(EventArgs e)
		{
			TotalStepsUpdated(this, e);
		}
	}
}
