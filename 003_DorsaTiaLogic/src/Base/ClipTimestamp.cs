/*
 * Holds a text clip tagged ClipType.Timestamp with StringDorsaTia content and previews, and it
 * accepts only the Unicode or ANSI clipboard formats. Short and long previews use the same
 * trim-and-cut helper with different limits. The base caches each preview until Content changes.
 * Filtering, size and additional info read the content, and equality compares the short preview
 * and then the content.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
	[ComVisible(false)]
	[DataContract(Namespace = "http://clipboard.example/2012/11", Name = "ClipTimestamp")]
	public class ClipTimestamp : Clip<StringDorsaTia, StringDorsaTia>
	{
		public ClipTimestamp()
		{
			// used by DataContractSerializer
		}

		public ClipTimestamp(string dataFormat, StringDorsaTia content, string appOrigin)
			: this(dataFormat, content, appOrigin, null)
		{
		}

		/// <summary>
		/// Content is already stored by the base constructor when this check runs. A non-text
		/// format throws a DorsaTiaException naming the format and the runtime type.
		/// </summary>
		public ClipTimestamp(string dataFormat, StringDorsaTia content, string appOrigin, string title)
			: base(dataFormat, content, ClipType.Timestamp, appOrigin, title)
		{
			if (dataFormat != ClipBoardUtils.DataFormatUnicode && dataFormat != ClipBoardUtils.DataFormatAnsi)
				throw new DorsaTiaException(string.Format("Invalid clip data format \"{0}\" for clip type \"{1}\"", dataFormat, GetType()));
		}

		protected override string ClipTypeIconWhiteInternal
		{
			// no ending "Icon" please
			get { return "ic_action_clock"; }
		}

		protected override string ClipTypeIconBlackInternal
		{
			// no ending "Icon" please
			get { return "ic_action_time"; }
		}


		protected override StringDorsaTia GeneratePreviewShort()
		{
			return GeneratePreview(MaxPreviewShortTextLength);
		}

		protected override StringDorsaTia GeneratePreviewLong()
		{
			return GeneratePreview(MaxPreviewLongTextLength);
		}

		/// <summary>
		/// Stores the content length as invariant digits under DefaultInfoProperties.Count; for
		/// example, 19 characters becomes "19".
		/// </summary>
		protected override void AddDefaultAdditionalInfo()
		{
			// to complete ClipBoardFilter with DefaultInfoProperties.Count
			AdditionalInfo.Add(DefaultInfoProperties.Count, Content.Length.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Null or empty content returns false even if Description would match. Otherwise the
		/// lowercased content is searched first and a non-empty lowercased Description second.
		/// </summary>
		protected override bool CorrespondsToTextFilterInternal(string textFilterLowerCase)
		{
			if (StringDorsaTia.IsNullOrEmpty(Content))
				return false;

			return
				Content.ToLower().Contains(textFilterLowerCase) ||
				(!StringDorsaTia.IsNullOrEmpty(Description) && Description.ToLower().Contains(textFilterLowerCase));
		}

		protected override string GetSize()
		{
			return Content.Length + " chars";
		}

		/// <summary>
		/// A null argument never matches. Otherwise StringDorsaTia's == compares it with this
		/// clip's cached or freshly generated short preview.
		/// </summary>
		protected override bool PreviewShortEquals(StringDorsaTia otherPreviewShort)
		{
			if (otherPreviewShort == null)
				return false;
			
			return PreviewShort == otherPreviewShort;
		}

		protected override bool ContentEquals(StringDorsaTia otherContent)
		{
			return Content == otherContent;
		}

		/// <summary>
		/// Example with a limit of 5: " 12:30:00 " trims to 8 characters and becomes "12:30".
		/// "9:00" is shorter and stays whole. Null or whitespace-only content returns
		/// EmptyItemPreview.
		/// </summary>
		private StringDorsaTia GeneratePreview(int maxPreviewTextLength)
		{
			if (Content == null)
				return EmptyItemPreview;

			var trimmedContent = Content.Trim();
			
			if (string.IsNullOrEmpty(trimmedContent))
				return EmptyItemPreview;

			return new StringDorsaTia(trimmedContent.Length < maxPreviewTextLength ? trimmedContent : trimmedContent.Substring(0, maxPreviewTextLength));
		}
	}
}
