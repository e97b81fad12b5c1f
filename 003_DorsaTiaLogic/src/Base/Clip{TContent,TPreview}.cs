/*
 * Generic base for clips that keeps typed content and two lazily built previews, and it maps them
 * onto the untyped members of Clip. Setting Content clears both cached previews. Each preview
 * getter calls its abstract generator whenever it finds no cached value. Derived classes supply
 * the generators and the two equality checks. Equals requires the same runtime type and then
 * compares the short previews and the content, while hashing and ToString follow Content.
 */
using System;
using System.Runtime.Serialization;
using DorsaTia.Logic.Exceptions;

namespace DorsaTia.Logic.Base
{
	/// <summary>
	/// KnownType lets DataContractSerializer resolve these six derived types when data is declared
	/// as this base type.
	/// </summary>
	[KnownType(typeof(ClipEmail))]
	[KnownType(typeof(ClipText))]
	[KnownType(typeof(ClipImage))]
	[KnownType(typeof(ClipGuid))]
	[KnownType(typeof(ClipWww))]
	[KnownType(typeof(ClipTimestamp))]
	[DataContract(Namespace = "http://clipboard.example/2012/11", Name = "ClipGeneric")]
	public abstract class Clip<TContent, TPreview> : Clip, IEquatable<Clip<TContent, TPreview>>
		where TContent : class, IDorsaTiaCloneable
		where TPreview : class
	{
		private TContent content;
		private TPreview previewShort;
		private TPreview previewLong;

		protected Clip()
		{
			// used by DataContractSerializer
		}

		protected Clip(string dataFormat, TContent content, ClipType clipType, string appOrigin)
			: this(dataFormat, content, clipType, appOrigin, null)
		{
		}

		protected Clip(string dataFormat, TContent content, ClipType clipType, string appOrigin, string description)
			: base(dataFormat, clipType, appOrigin, description)
		{
			Content = content;
		}

		public TContent Content
		{
			get { return content; }
			set
			{
				content = value;
				// Clearing the caches forces the next PreviewShort or PreviewLong read to rebuild
				// from the new content. Without this, stale previews of the old content would be
				// returned.
				previewShort = default(TPreview);
				previewLong = default(TPreview);
			}
		}

		public TPreview PreviewShort
		{
			// A cached null counts as "not built", so a generator that returns null is called
			// again on every read.
			get { return previewShort != null ? previewShort : (previewShort = GeneratePreviewShort()); }
		}

		public TPreview PreviewLong
		{
			get { return previewLong != null ? previewLong : (previewLong = GeneratePreviewLong()); }
		}

		protected abstract TPreview GeneratePreviewShort();

		protected abstract TPreview GeneratePreviewLong();

		protected abstract bool PreviewShortEquals(TPreview otherPreviewShort);

		protected abstract bool ContentEquals(TContent otherContent);

		protected override Type ContentTypeInternal
		{
			get { return typeof (TContent); }
		}

		protected override IDorsaTiaCloneable ContentInternal
		{
			get { return Content; }
			set
			{
				// Rejects null and any object that is not a TContent with a DorsaTiaException. The
				// setter then routes through Content, so the previews are reset as well.
				if (value == null || !(value is TContent))
					throw new DorsaTiaException("Setting the ContentInternal not possible: invalid argument");
				Content = (TContent) value;
			}
		}

		protected override Type PreviewTypeInternal
		{
			get { return typeof (TPreview); }
		}

		protected override object PreviewShortInternal
		{
			get { return PreviewShort; }
		}

		protected override object PreviewLongInternal
		{
			get { return PreviewLong; }
		}

		public bool Equals(Clip<TContent, TPreview> other)
		{
			// Clips of different runtime types are never equal, even with the same TContent. With
			// null Content the base Clip comparison decides. Otherwise both the short preview and
			// the content must match, and either side's short preview may be generated here.
			if (other == null || GetType() != other.GetType())
				return false;

			if (Content == null)
				return base.Equals(other);

			return
				PreviewShortEquals(other.PreviewShort) &&
				ContentEquals(other.Content);
		}

		public override bool Equals(object other)
		{
			if (other == null || GetType() != other.GetType())
				return false;

			return Equals(other as Clip<TContent, TPreview>);
		}

		/// <summary>
		/// Hashes by Content alone, or by the base Clip hash when Content is null, matching the
		/// split used in Equals.
		/// </summary>
		public override int GetHashCode()
		{
			if (Content == null)
				return base.GetHashCode();

			return Content.GetHashCode();
		}

		public override string ToString()
		{
			if (Content == null)
				return base.ToString();
			
			return Content.ToString();
		}
	}
}
