using System.Runtime.InteropServices;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// A placeholder for clipboard content in a format that cannot be read. It has no content
    /// and no clip type.
    /// </summary>
    [ComVisible(false)]
    public class ClipUnsupported : Clip<StringDorsaTia, StringDorsaTia>
	{
		private readonly StringDorsaTia preview = new StringDorsaTia("");

		public ClipUnsupported()
			: base(ClipBoardUtils.DataFormatUnicode, null, ClipType.None, null)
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
			return preview;
		}

		protected override StringDorsaTia GeneratePreviewLong()
		{
			return preview;
		}

		protected override void AddDefaultAdditionalInfo()
		{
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
		/// Content is always null, so the base Equals decides and these are never reached.
		/// </summary>
		protected override bool PreviewShortEquals(StringDorsaTia otherPreviewShort)
		{
			return true;
		}

		protected override bool ContentEquals(StringDorsaTia otherContent)
		{
			return true;
		}
	}
}
