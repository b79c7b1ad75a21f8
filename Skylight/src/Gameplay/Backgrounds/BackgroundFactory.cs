/*
 * Maps a zero-based stage number to a new background, 0 through 6 to Background1 through
 * Background7.
 */
using System;

namespace Skylight.Gameplay.Backgrounds
{
    static class BackgroundFactory
    {
        public static Background Create( int stageNo )
        {
            switch( stageNo )
            {
                case 0: return new Background1();
                case 1: return new Background2();
                case 2: return new Background3();
                case 3: return new Background4();
                case 4: return new Background5();
                case 5: return new Background6();
                case 6: return new Background7();
            }
            // Any other number, including a negative one, throws ArgumentException.
            throw new ArgumentException();
        }
    }
}
