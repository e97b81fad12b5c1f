/*
 * Acts as a clip with no data: it is built with null format, null content, null description and
 * ClipType.None. Every override returns a blank or fixed answer. Previews are empty strings,
 * icons, size and creation text are empty, no additional info is added, and a text filter never
 * matches it.
 */
using System.Runtime.InteropServices;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
    [ComVisible(false)]
    public class ClipEmpty : Clip<StringDorsaTia, StringDorsaTia>
	{
		#region Fields

		/// <summary>
		/// Both previews are created once per instance and returned as they are, so the base cache
		/// always holds these same objects.
		/// </summary>
		private readonly StringDorsaTia previewShort = new StringDorsaTia("");
		private readonly StringDorsaTia previewLong = new StringDorsaTia("");

		#endregion
		#region Constructors

		public ClipEmpty()
		{
			// used by DataContractSerializer
		}

		public ClipEmpty(string appOrigin)
			: base(null, null, ClipType.None, appOrigin, null)
		{
		}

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
		/// Equals reaches this only when Content is non-null. The appOrigin constructor leaves
		/// Content null, so Equals then falls back to the base Clip comparison.
		/// </summary>
		protected override bool PreviewShortEquals(StringDorsaTia otherPreviewShort)
		{
			return true;
		}

		protected override bool ContentEquals(StringDorsaTia otherContent)
		{
			return true;
		}

		#endregion
	}
}
