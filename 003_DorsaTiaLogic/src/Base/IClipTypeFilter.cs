namespace DorsaTia.Logic.Base
{
    public interface IClipTypeFilter : IDorsaTiaCloneable
    {
        ClipType ClipType { get; }

        bool On { get; set; }

        void Switch();
    }
}
