/*
 * Serves as the base for a stored clipboard item that can be serialized with
 * DataContractSerializer, shown with previews and filtered. Subclasses supply the content,
 * previews, icons, size text and text matching through protected abstract members, and the public
 * properties forward to them. The base class keeps the shared metadata: a Guid, a creation time
 * kept as an invariant UTC string, tags, and the pinned and favorite flags. It builds
 * AdditionalInfo and Size lazily on first read. The filter buttons call its CorrespondsTo*
 * predicates, and CloneAsync deep-copies a clip through a new instance of its runtime type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// The KnownType list lets the serializer resolve the concrete subclasses and the content types
    /// stored in members declared as Clip, object or a base type, such as Content and Description.
    /// A subclass that is missing from this list fails to deserialize.
    /// </summary>
    [DataContract(Namespace = "http://DorsaTia/2012/11", Name = "Clip")]
    [KnownType(typeof (ClipText))]
    [KnownType(typeof (ClipTimestamp))]
    [KnownType(typeof (ClipGuid))]
    [KnownType(typeof (ClipEmail))]
    [KnownType(typeof (ClipWww))]
    [KnownType(typeof (ClipImage))]
    [KnownType(typeof(ImageDorsaTia))]
    [KnownType(typeof(StringDorsaTia))]
    public abstract class Clip : IClip, IDorsaTiaCloneable, IPinnable
    {
        #region Consts

        /// <summary>
        /// Preview limits: the preview comments below describe short and long image previews as
        /// 64*64 and 128*128 pixels, which matches the two image sizes here.
        /// </summary>
        public const int MaxPreviewShortTextLength = 128;
        public const int MaxPreviewLongTextLength = 1024;
        public const int MaxPreviewShortImageSize = 64;
        public const int MaxPreviewLongImageSize = 128;

        /// <summary>
        /// Seven fractional digits store the full 100 ns tick precision, so a DateTime.UtcNow value
        /// written with this format and read back with ParseExact loses nothing. 'T' and 'Z' are
        /// copied as literals, so the string must match exactly when parsed.
        /// </summary>
        private const string DateTimeSerializationFormat = "yyyy-MM-ddTHH:mm:ss.fffffffZ";

        #endregion Consts

        #region properties

        /// <summary>
        /// Each public property below forwards to a protected abstract member, so subclasses choose
        /// the value while callers see one stable API.
        /// </summary>
        abstract protected Type ContentTypeInternal { get; }

        /// <summary>
        /// Returns the type of the Content property.
        /// </summary>
        public Type ContentType
        {
            get { return ContentTypeInternal; }
        }

        [DataMember]
        public ClipType ClipType { get; set; }

        /// <summary>
        /// Set to a fresh Guid by the full constructor and copied unchanged by CloneAsync, so a
        /// clone carries the same identifier as its source.
        /// </summary>
        [DataMember]
        public string Guid { get; set; }


        /// <summary>
        /// Holds the creation time in DateTimeSerializationFormat. CreatedLocal and
        /// CorrespondsToTimeFilter both parse it with ParseExact, which throws if the value is null
        /// or does not match the format.
        /// </summary>
        private string createdUtc;
        [DataMember]
        public string CreatedUtc
        {
            get { return createdUtc; }
            set { createdUtc = value; }
        }

        public string CreatedLocal
        {
            get
            {
                // ParseExact returns a DateTime of Kind Unspecified, and ToLocalTime treats that
                // kind as UTC. The result therefore moves from UTC to local time and is formatted
                // in the current culture.
                DateTime createdUtcDateTime = DateTime.ParseExact(createdUtc, DateTimeSerializationFormat, CultureInfo.InvariantCulture);
                return createdUtcDateTime.ToLocalTime().ToString();
            }
        }

        public virtual string CreatedLocalLocalized
        {
            get { return CreatedLocal.ToString(); }
        }

        [DataMember]
        public string DataFormat { get; set; }

        /// <summary>
        /// Content is stored as IDorsaTiaCloneable so that CloneAsync can deep-copy it without
        /// knowing the concrete type.
        /// </summary>
        abstract protected IDorsaTiaCloneable ContentInternal { set; get; }

        /// <summary>
        /// The complete content of the Clip. (E. g. the full text or the full image)
        /// </summary>
        [DataMember]
        public object Content
        {
            get { return ContentInternal; }
            // The cast throws InvalidCastException for content that does not implement
            // IDorsaTiaCloneable.
            set { ContentInternal = (IDorsaTiaCloneable)value; }
        }

        abstract protected Type PreviewTypeInternal { get; }

        /// <summary>
        /// Type of the Preview property.
        /// </summary>
        public Type PreviewType
        {
            get { return PreviewTypeInternal; }
        }

        abstract protected object PreviewShortInternal { get; }

        /// <summary>
        /// A short version of the content. (E. g. 64*64 pixels for images or a substring for strings)
        /// </summary>
        public object PreviewShort
        {
            get { return PreviewShortInternal; }
        }

        abstract protected object PreviewLongInternal { get; }

        /// <summary>
        /// A long version of the content. (E. g. 128*128 pixels for images or a substring for strings)
        /// </summary>
        public object PreviewLong
        {
            get { return PreviewLongInternal; }
        }

        /// <summary>
        /// A default behavior for "if preview should be visible".
        /// If there is some text, do not show the preview and vice versa.
        /// This property is used for binding.
        /// </summary>
        public bool PreviewVisible
        {
            // A preview shows only when one exists and there is no description. For example, a
            // clip with a preview and the description "tags" returns false.
            get { return ((PreviewShort != null ||
                           PreviewLong != null) &&
                           StringDorsaTia.IsNullOrEmpty(Description)); }
        }

        /// <summary>
        /// A simple text, dislayed near the clip in tooltip or in description textbox.
        /// This can be the URL for a webpage, or for example the included tags for a picture, for example.
        /// </summary>
        [DataMember]
        public StringDorsaTia Description { get; set; }

        /// <summary>
        /// Shows or hides e. g. the Description sections in the item preview, depending on if there is anything to show.
        /// </summary>
        public bool DescriptionVisible
        {
            get { return StringDorsaTia.IsNullOrEmpty(Description) == false; }
        }



        abstract protected string ClipTypeIconWhiteInternal { get; }
        /// <summary>
        /// URI part to an icon representing the type of the clip, in white color.
        /// </summary>
        public string ClipTypeIconWhite
        {
            get { return ClipTypeIconWhiteInternal; }
        }

        abstract protected string ClipTypeIconBlackInternal { get; }
        /// <summary>
        /// URI part to an icon representing the type of the clip, in black color.
        /// </summary>
        public string ClipTypeIconBlack
        {
            get { return ClipTypeIconBlackInternal; }
        }

        #region AppOriginIcon

        /// <summary>
        /// The name of the process, from which the current clipboard content came.
        /// </summary>
        [DataMember]
        public string AppOrigin { get; set; }

        /// <summary>
        /// Filled once in the full constructor. It has no DataMember, so it is not part of the
        /// serialized data.
        /// </summary>
        public ImageDorsaTia IconAppOrigin { get; private set; }

        private static ImageDorsaTia ExtractProcessIcon()
        {
            return null;
        }
        #endregion AppOriginIcon

        /// <summary>
        /// Not serialized; it is created on first access through AdditionalInfo.
        /// </summary>
        private Dictionary<string, string> additionalInfo;

        /// <summary>
        /// Can contain additional information about a clip, for example the width and hight of an image clip.
        /// </summary>
        public Dictionary<string, string> AdditionalInfo
        {
            get
            {
                // The field is assigned before AddDefaultAdditionalInfo runs, so an override that
                // reads AdditionalInfo gets the same dictionary instead of recursing. The defaults
                // are added once per instance.
                if (additionalInfo == null)
                {
                    additionalInfo = new Dictionary<string, string>();
                    AddDefaultAdditionalInfo();
                }
                return additionalInfo;
            }
        }

        protected abstract void AddDefaultAdditionalInfo();

        [DataMember]
        public Collection<string> Tags { get; set; }


        [DataMember]
        public bool Pinned { get; set; }

        /// <summary>
        /// Caches the result of GetSize. A null result is not cached, so GetSize runs again on the
        /// next read.
        /// </summary>
        private string size;
        public string Size
        {
            get
            {
                if (size == null)
                {
                    size = GetSize();
                }
                return size;
            }
        }

        /// <summary>
        /// Not a DataMember, so it is not serialized, but CloneAsync copies it.
        /// </summary>
        public int QueueOrder { get; set; }

        [DataMember]
        public bool IsFavorite { get; set; }

        public bool FavoriteStarShown { get; set; }


        #region IPinnable

        public bool PreventScrollToTop { get; set; }

        #endregion IPinnable


        /// <summary>
        /// True for the six placeholder clip types that stand for a clipboard state rather than
        /// real captured content.
        /// </summary>
        public bool IsMetaClip
        {
            get
            {
                return
                    this is ClipEmpty ||
                    this is ClipUnsupported ||
                    this is ClipManualRead ||
                    this is ClipWhiteSpace ||
                    this is ClipLimitedImagesCount ||
                    this is ClipTooLarge;
            }
        }

        public static readonly StringDorsaTia EmptyItemPreview = new StringDorsaTia("Clipboard is empty");

        #endregion properties

        #region Methods

        /// <summary>
        /// CloneAsync creates copies with Activator.CreateInstance, so each concrete subclass needs
        /// a public parameterless constructor. This protected one lets those constructors chain
        /// without setting any metadata.
        /// </summary>
        protected Clip() { }

        /// <summary>
        /// Passes a null description, which still becomes a StringDorsaTia instance rather than a
        /// null Description.
        /// </summary>
        protected Clip(string dataFormat, ClipType clipType, string appOrigin) : this(dataFormat, clipType, appOrigin, null) { }

        protected Clip(string dataFormat, ClipType clipType, string appOrigin, string description)
        {
            DataFormat = dataFormat;
            ClipType = clipType;
            AppOrigin = appOrigin;
            Description = new StringDorsaTia(description);
            Guid = System.Guid.NewGuid().ToString();

            // The creation time is captured in UTC and stored as a string, so all later
            // comparisons use DateTime.UtcNow.
            createdUtc = DateTime.UtcNow.ToString(DateTimeSerializationFormat, CultureInfo.InvariantCulture);
            IconAppOrigin = ExtractProcessIcon();

            Tags = new Collection<string>();
        }

        /// <summary>
        /// Receives the filter already lower-cased by CorrespondsToTextFilter, so overrides compare
        /// against lower-case text.
        /// </summary>
        protected abstract bool CorrespondsToTextFilterInternal(string textFilterLowerCase);

        public bool CorrespondsToTextFilter(string textFilter)
        {
            // A null or empty filter matches every clip. Otherwise the filter is lower-cased with
            // the current culture before the subclass compares it.
            return string.IsNullOrEmpty(textFilter) || CorrespondsToTextFilterInternal(textFilter.ToLower());
        }

        public bool CorrespondsToFavoritesFilter(bool favoritesFilter)
        {
            // Passing false lets every clip through; passing true keeps only clips with IsFavorite
            // set.
            return favoritesFilter == false || IsFavorite;
        }

        public bool CorrespondsToTypeFilter(ClipType clipType)
        {
            // ClipType.All and ClipType.None both accept every clip; any other value requires an
            // exact match.
            switch (clipType)
            {
                case ClipType.All:
                case ClipType.None:
                    return true;
                default:
                    return ClipType == clipType;
            }
        }

        public bool CorrespondsToTimeFilter(FilterTimeBase.TimeFilterValues timeFilter)
        {
            // All returns early, so it skips parsing createdUtc.
            if (timeFilter == FilterTimeBase.TimeFilterValues.All) return true;
            
            DateTime createdUtc = DateTime.ParseExact(this.createdUtc, DateTimeSerializationFormat, CultureInfo.InvariantCulture);
            TimeSpan timeSpan = DateTime.UtcNow - createdUtc;

            // With these defaults, a value not handled below keeps the test "age <
            // TimeSpan.MaxValue", which accepts practically every clip.
            TimeSpan criteria = TimeSpan.MaxValue;
            bool older = false;
            switch (timeFilter)
            {
                case FilterTimeBase.TimeFilterValues.OlderThanYear:
                    // A year counts as a fixed 365 days and a month as a fixed 31 days, with no
                    // calendar arithmetic.
                    criteria = new TimeSpan(365, 0, 0, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.OlderThanMonth:
                    criteria = new TimeSpan(31, 0, 0, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.OlderThanWeek:
                    criteria = new TimeSpan(7, 0, 0, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.OlderThanDay:
                    criteria = new TimeSpan(1, 0, 0, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.OlderThan4Hours:
                    criteria = new TimeSpan(4, 0, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.OlderThanHour:
                    criteria = new TimeSpan(1, 0, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.OlderThan15Minutes:
                    criteria = new TimeSpan(0, 15, 0);
                    older = true;
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThanYear:
                    criteria = new TimeSpan(365, 0, 0, 0);
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThanMonth:
                    criteria = new TimeSpan(31, 0, 0, 0);
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThanWeek:
                    criteria = new TimeSpan(7, 0, 0, 0);
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThanDay:
                    criteria = new TimeSpan(1, 0, 0, 0);
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThan4Hours:
                    criteria = new TimeSpan(4, 0, 0);
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThanHour:
                    criteria = new TimeSpan(1, 0, 0);
                    break;
                case FilterTimeBase.TimeFilterValues.NotOlderThan15Minutes:
                    criteria = new TimeSpan(0, 15, 0);
                    break;
            }
            // Both comparisons are strict. A clip 2 hours old passes OlderThanHour (2h > 1h) and
            // fails NotOlderThanHour, and a clip exactly at the limit fails both.
            if (older)
                return timeSpan > criteria;
            else
                return timeSpan < criteria;
        }

        /// <summary>
        /// The default does nothing and returns an already completed task; subclasses override it
        /// when a clip owns stored data.
        /// </summary>
        public virtual Task DeleteAssociatedDataAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Deep-copies this clip with all it's attributes.
        /// </summary>
        public async Task<object> CloneAsync()
        {
            // A new instance of the runtime subclass is created through its public parameterless
            // constructor and then filled field by field.
            Clip copy = (Clip)Activator.CreateInstance(this.GetType());
            copy.CreatedUtc = this.CreatedUtc;
            copy.Guid = this.Guid;
            copy.IsFavorite = this.IsFavorite;

            // Empty or null values are skipped here and for Description and AppOrigin, so the copy
            // keeps whatever its parameterless constructor set.
            if (string.IsNullOrEmpty(DataFormat) == false)
                copy.DataFormat = this.DataFormat;
            copy.ClipType = this.ClipType;
            // The content is deep-copied through its own CloneAsync rather than shared with the
            // source.
            copy.ContentInternal = (IDorsaTiaCloneable)await this.ContentInternal.CloneAsync();
            if (StringDorsaTia.IsNullOrEmpty(Description) == false)
                copy.Description = (StringDorsaTia)await this.Description.CloneAsync();
            if (string.IsNullOrEmpty(AppOrigin) == false)
                copy.AppOrigin = this.AppOrigin;
            // Tags, IconAppOrigin, FavoriteStarShown and PreventScrollToTop are not assigned here.
            // Size and AdditionalInfo are rebuilt lazily on the copy.
            copy.Pinned = this.Pinned;
            copy.QueueOrder = this.QueueOrder;

            return copy;
        }

        /// <summary>
        /// Called at most once per non-null result, because Size caches the value.
        /// </summary>
        protected abstract string GetSize();

        public bool IsEqualTo(IClip other)
        {
            // Clip does not override Equals, so unless a subclass does, this is reference
            // equality. A clone with the same Guid does not count as equal.
            return Equals(other);
        }

        #endregion Methods
    }
}
