namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// The clip a pattern made; HasText is false when the pattern gave no text.
    /// </summary>
    public class CreateClipResult
    {
        public CreateClipResult(IClip clip, bool hasText)
        {
            Clip = clip;
            HasText = hasText;
        }

        public IClip Clip { get; private set; }

        public bool HasText { get; private set; }
    }
}
