/*
 * A placeholder clip with Unicode format, null content, ClipType.None and no origin. Its previews
 * are two resource texts read into fields when the instance is created. Icons, creation text and
 * size are empty, no additional info is added, and a text filter never matches it.
 */
using System.Runtime.InteropServices;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
    [ComVisible(false)]
    public class ClipTooLarge : Clip<StringDorsaTia, StringDorsaTia>
	{
		#region Fields

		/// <summary>
		/// These field initializers run before the base constructor. The generators return these
		/// same objects, so every read yields the resource texts.
		/// </summary>
		private readonly StringDorsaTia previewShort = new StringDorsaTia(DorsaTiaResources.ClipTooLargePreviewShort);
		private readonly StringDorsaTia previewLong = new StringDorsaTia(DorsaTiaResources.ClipTooLargePreviewLong);

		#endregion
		#region Constructors

		public ClipTooLarge()
			: base(ClipBoardUtils.DataFormatUnicode, null, ClipType.None, null)
		{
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
			return previewShort;
		}

		protected override StringDorsaTia GeneratePreviewLong()
		{
			return previewLong;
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
		/// Equals reaches this only when Content is non-null. With the null content passed to the
		/// base, Equals uses the base Clip comparison instead.
		/// </summary>
		protected override bool PreviewShortEquals(StringDorsaTia otherPreviewShort)
		{
			// this should only happen in list when there is only one clip available
			return true;
		}

		protected override bool ContentEquals(StringDorsaTia otherContent)
		{
			// this should only happen in list when there is only one clip available
			return true;
		}

		#endregion
	}
}
