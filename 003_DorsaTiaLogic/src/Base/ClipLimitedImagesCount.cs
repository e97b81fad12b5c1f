/*
 * A placeholder clip with Unicode format, null content, ClipType.None and no app origin, whose two
 * preview texts come from the caller. It shows no icons, creation text or size. It adds no
 * additional info and never matches a text filter.
 */
using System.Runtime.InteropServices;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
    [ComVisible(false)]
    public class ClipLimitedImagesCount : Clip<StringDorsaTia, StringDorsaTia>
	{
		#region Fields

		private readonly string previewShort;

		private readonly string previewLong;

		#endregion
		#region Constructors

		/// <summary>
		/// The two strings are kept as given. Each preview generator wraps its string in a new
		/// StringDorsaTia, which the base caches until Content is next assigned.
		/// </summary>
		public ClipLimitedImagesCount(string previewShort, string previewLong)
			: base(ClipBoardUtils.DataFormatUnicode, null, ClipType.None, null)
		{
			this.previewShort = previewShort;
			this.previewLong = previewLong;
		}

		#endregion
		#region Properties

		public override string CreatedLocalLocalized
		{
			get { return string.Empty; }
		}

		protected override string ClipTypeIconWhiteInternal
		{
			get { return string.Empty; }
		}

		protected override string ClipTypeIconBlackInternal
		{
			get { return string.Empty; }
		}


		#endregion
		#region Private methods

		protected override StringDorsaTia GeneratePreviewShort()
		{
			return new StringDorsaTia(previewShort);
		}

		protected override StringDorsaTia GeneratePreviewLong()
		{
			return new StringDorsaTia(previewLong);
		}

		protected override void AddDefaultAdditionalInfo()
		{
			// do nicht
		}

		protected override bool CorrespondsToTextFilterInternal(string textFilterLowerCase)
		{
			return false;
		}

		protected override string GetSize()
		{
			return string.Empty;
		}

		/// <summary>
		/// Equals reaches this only when Content is non-null. With the null content set by this
		/// constructor, Equals uses the base Clip comparison instead.
		/// </summary>
		protected override bool PreviewShortEquals(StringDorsaTia otherPreviewShort)
		{
			// this should only happen in slideView when there is only one clip available
			return true;
		}

		/// <summary>
		/// Like the preview check, this is reached only if Content has been assigned after
		/// construction.
		/// </summary>
		protected override bool ContentEquals(StringDorsaTia otherContent)
		{
			// this should only happen in slideView when there is only one clip available
			return true;
		}

		#endregion
	}
}
