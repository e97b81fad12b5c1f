using System.Runtime.Serialization;
using System.Threading.Tasks;
using DorsaTia.AppBase.Patterns;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Engine;

namespace DorsaTia.Logic.Types
{
    /// <summary>
    /// A clipboard image stored as a file by the registered IImageManager. Images with the same
    /// MD5 hash are equal; without a hash the GUID decides.
    /// </summary>
    [DataContract(Namespace = "http://DorsaTia/2012/11", Name = "ImageDorsaTia")]
    public class ImageDorsaTia : IDorsaTiaCloneable
    {
        public const string ImageFormat = ClipBoardUtils.DataFormatImage;

        public ImageDorsaTia(string guid, int width, int height)
        {
            Guid = guid;
            Width = width;
            Height = height;
        }

        [DataMember]
        public string Guid { get; private set; }

        [DataMember]
        public int Width { get; private set; }

        [DataMember]
        public int Height { get; private set; }

        [DataMember]
        public string Md5 { get; set; }

        private string Key
        {
            get { return Md5 ?? Guid; }
        }

        public string GetFilePath()
        {
            return IocContainer.Instance.Resolve<IImageManager>().GetImageFilePath(Guid);
        }

        public Task DeleteImageFileAsync()
        {
            return IocContainer.Instance.Resolve<IImageManager>().DeleteImageFileAsync(Guid);
        }

        /// <summary>
        /// The copy gets its own image file, so deleting one never removes the other's file.
        /// </summary>
        public async Task<object> CloneAsync()
        {
            var guid = await IocContainer.Instance.Resolve<IImageManager>().CloneImageAsync(Guid);
            return new ImageDorsaTia(guid, Width, Height) { Md5 = Md5 };
        }

        public override bool Equals(object obj)
        {
            var other = obj as ImageDorsaTia;
            return other != null && Key == other.Key;
        }

        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }
    }
}
