/*
 * Plays a short beep through a native wrapper, passing 333 for both arguments.
 */
using DorsaTia.Logic.Engine;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.Win.Common.Engine
{
    public class SoundManager : ISoundManager
    {
        public void PlaySound()
        {
            NativeMethods.Beep32(333, 333);
        }
    }
}
