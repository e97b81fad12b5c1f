/*
 * Event data holding one IClip, set once by the constructor; the private setter leaves it
 * read-only to handlers.
 */
using System;
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.Engine
{
    public class ClipboardContentChangedEventArgs : EventArgs
    {
        IClip _clip;

        public ClipboardContentChangedEventArgs(IClip clip)
        {
            Clip = clip;
        }

        public IClip Clip
        {
            get { return _clip; }
            private set { _clip = value; }
        }
    }
}
