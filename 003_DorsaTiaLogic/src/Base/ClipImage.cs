/*
 * Wraps an ImageDorsaTia that serves as both the content and the short preview, and it accepts
 * only the image clipboard format. The long preview is null. Equality therefore runs
 * ImagesAreEqual on the same image through both the preview check and the content check. Text
 * filtering matches a fixed keyword list or the description. Deleting the clip's associated data
 * removes the image file after the base cleanup has run.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Base
{
	[DataContract(Namespace = "http://clipboard.example/2012/11", Name = "ClipImage")]
    [ComVisible(false)]
	public class ClipImage : Clip<ImageDorsaTia, ImageDorsaTia>
	{
		#region Constants

		/// <summary>
		/// The filter is tested against this list as one string, so any substring of it matches,
		/// including partial words such as "pho" or "jp".
		/// </summary>
		private const string ImageSearches = "image bitmap picture photo img jpeg jpg png bmp gif tiff raw";

		#endregion
		#region Constructors

		public ClipImage()
		{
			// used by DataContractSerializer
		} 

		public ClipImage(string dataFormat, ImageDorsaTia content, string appOrigin)
			: this(dataFormat, content, appOrigin, null)
		{
		}

		public ClipImage(string dataFormat, ImageDorsaTia content, string appOrigin, string title)
			: base(dataFormat, content, ClipType.Image, appOrigin, title)
		{
			// Only DataFormatImage is accepted. The base constructor has already stored Content
			// when this check throws.
			if (dataFormat != ClipBoardUtils.DataFormatImage)
				throw new DorsaTiaException(string.Format("Invalid clip data format \"{0}\" for clip type \"{1}\"", dataFormat, GetType()));
		}

		#endregion
		#region Properties

		protected override string ClipTypeIconWhiteInternal
		{
			// no ending "Icon" please
			get { return "ic_action_image"; }
		}

		protected override string ClipTypeIconBlackInternal
		{
			// no ending "Icon" please
			get { return "ic_action_picture"; }
		}


		#endregion
		#region Interface

		/// <summary>
		/// Awaits the base cleanup first and only then deletes the image file held by Content.
		/// </summary>
		public override async Task DeleteAssociatedDataAsync()
		{
			await base.DeleteAssociatedDataAsync();

				await Content.DeleteImageFileAsync();
		}

		#endregion
		#region Private methods

		/// <summary>
		/// Null-aware comparison: two nulls are equal and a single null is not. Otherwise
		/// ImageDorsaTia.Equals decides.
		/// </summary>
		public static bool ImagesAreEqual(ImageDorsaTia image1, ImageDorsaTia image2)
		{
			if (image1 == null && image2 == null)
				return true;

			if (image1 == null && image2 != null ||
				image1 != null && image2 == null)
				return false;

			return image1.Equals(image2);
		}
		#endregion

		protected override bool PreviewShortEquals(ImageDorsaTia otherPreviewShort)
		{
			return ImagesAreEqual(PreviewShort, otherPreviewShort);
		}

		protected override bool ContentEquals(ImageDorsaTia otherContent)
		{
			return ImagesAreEqual(Content, otherContent);
		}

		protected override ImageDorsaTia GeneratePreviewShort()
		{
			return Content;
		}

		/// <summary>
		/// Because this returns null, the base PreviewLong cache never fills, so every read calls
		/// this method again and gets null.
		/// </summary>
		protected override ImageDorsaTia GeneratePreviewLong()
		{
			return null;
		}

		/// <summary>
		/// Stores the size with invariant formatting, for example "640x480" for a 640 by 480 image.
		/// GetSize shows the same image as "640 x 480 px".
		/// </summary>
		protected override void AddDefaultAdditionalInfo()
		{
			// to complete ClipBoardFilter with DefaultInfoProperties.ImageSize
			AdditionalInfo.Add(DefaultInfoProperties.ImageSize, string.Format(CultureInfo.InvariantCulture, "{0}x{1}", Content.Width, Content.Height));
		}

		protected override bool CorrespondsToTextFilterInternal(string textFilterLowerCase)
		{
			return
				ImageSearches.Contains(textFilterLowerCase) ||
				(!StringDorsaTia.IsNullOrEmpty(Description) && Description.ToLower().Contains(textFilterLowerCase));
		}

		protected override string GetSize()
		{
			return Content.Width + " x " + Content.Height + " px";
		}
	}
}
