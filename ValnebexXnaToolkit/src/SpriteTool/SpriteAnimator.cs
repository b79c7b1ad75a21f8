/*
 * Plays a named frame sequence from SpriteData over time: SetSequence picks the sequence and its
 * first frame, Start, Stop and Rewind switch playback, and Update steps a frame index at the
 * data's Fps rate. Update reads the frame before stepping, so CurrentFrame trails the index by one
 * call.
 */
using Microsoft.Xna.Framework;

namespace Valnebex.Xna.Toolkit.SpriteTool
{
    /// <summary>
    /// ss5形式アニメーションデータのアニメーション再生役
    /// </summary>
    public class SpriteAnimator 
    {
        SpriteData data;
        SpriteFrameSequence currentSequence;

        int currentFrameIndex;
        SpriteFrame currentFrame;
        /// <summary>
        /// Seconds gathered toward the next step; set back to zero on each step, so time past one
        /// frame period is dropped.
        /// </summary>
        float frameElapsed;
        bool isPlaying;
        bool isLooping;

        public SpriteData Data { get { return data; } }
        public bool IsPlaying { get { return isPlaying; } }
        public bool IsLooping { get { return isLooping; } set { isLooping = value; } }
        public SpriteFrame CurrentFrame { get { return currentFrame; } }

        public SpriteAnimator(SpriteData data)
        {
            this.data = data;
        }

        public void SetSequence(string sequenceName)
        {
            currentSequence = data.Sequences[sequenceName];
            currentFrameIndex = 0;
            currentFrame = currentSequence[0]; //この時点でのフレームはシーケンスの最初のフレームなのでそれを採用

        }

        public void Start()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Rewind()
        {
            currentFrameIndex = 0;
            if (currentSequence != null) currentFrame = currentSequence.GetFrame(0);
            this.Start();
        }

        public void Update(GameTime gameTime)
        {
            if(currentSequence != null && isPlaying){

                //指定インデックスのフレーム情報を取得。
                currentFrame = currentSequence.GetFrame(currentFrameIndex);


                // Without looping the index halts at Duration and that frame is read from then on,
                // while isPlaying stays true.
                if (currentFrameIndex < currentSequence.Duration) //シーケンスの持つ最後のフレームまでは
                {
                    frameElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // At Fps 30 a step needs 1/30 ≈ 0.033 s, so at 60 updates a second the index
                    // moves about every second call.
                    if (frameElapsed >= 1.0f / (float)data.Fps)
                    {
                        //次のフレームへ
                        currentFrameIndex++;
                        frameElapsed = 0;

                        //ループ中にループ先指定を逃したらリセット
                        if(this.IsLooping==true && currentFrameIndex>=currentSequence.Duration){
                            currentFrameIndex=0;
                        }
                    }
                }
            }
        }

    }
}
