/*
 * Exercises clip classification, filtering, clips made from patterns, and clip identity in the
 * Logic library. Small subclasses open up what the library keeps abstract or protected.
 * TextClassifier exposes ResolveClipFromText, and the filter subclasses give FilterValue or Type a
 * plain settable property, so a filter can be built and applied directly. TextClip makes a plain
 * Unicode text clip with no source app, used both as filler and as the clip under test.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;
using Xunit;

namespace DorsaTia.Tests
{
    public class LogicClipTests
    {
        /// <summary>
        /// Subclassing ClipboardManagerBase is how the tests reach its protected text resolution;
        /// RegisteredTimestampPatterns can be set on it to turn on date recognition.
        /// </summary>
        private class TextClassifier : ClipboardManagerBase
        {
            public IClip Resolve(string text)
            {
                return ResolveClipFromText(text);
            }
        }

        /// <summary>
        /// This class and the two after it override the filter's value property with an
        /// auto-property, so each filter's value can be set in an initializer.
        /// </summary>
        private class Favorites : FilterFavorites
        {
            public override FavoriteFilterValues FilterValue { get; set; }
        }

        private class Text : FilterText
        {
            public override string FilterValue { get; set; }
        }

        private class Types : FilterTypes
        {
            public override ClipType Type { get; set; }
        }

        private static ClipText TextClip(string text)
        {
            return new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(text), null);
        }

        [Theory]
        [InlineData("some words", typeof(ClipText))]
        [InlineData("jane.doe@example.com", typeof(ClipEmail))]
        [InlineData("https://www.example.com", typeof(ClipWww))]
        [InlineData("http://www.пример.рф", typeof(ClipWww))]
        [InlineData("3f2504e0-4f89-11d3-9a0c-0305e82c3301", typeof(ClipGuid))]
        [InlineData("2024-05-17", typeof(ClipTimestamp))]
        [InlineData(" \r\n\t", typeof(ClipWhiteSpace))]
        [InlineData("", typeof(ClipEmpty))]
        [InlineData("~ NoRightsToReadClipboardInfo ~", typeof(ClipManualRead))]
        public void ClipboardTextIsClassified(string text, Type expected)
        {
            // Dates are recognized only against registered patterns, so the theory registers a
            // yyyy-MM-dd pattern; only the date case depends on it.
            var classifier = new TextClassifier { RegisteredTimestampPatterns = new[] { (ITimestampPattern)new TimestampPattern("yyyy-MM-dd", "Date") } };

            var clip = classifier.Resolve(text);

            Assert.IsType(expected, clip);
        }

        [Fact]
        public void TooLargeTextBecomesAMetaClip()
        {
            // A text of 131073 characters is past the size limit, so the resolver returns a meta
            // clip in place of the text.
            var clip = new TextClassifier().Resolve(new string('x', 131073));

            Assert.IsType<ClipTooLarge>(clip);
            Assert.True(clip.IsMetaClip);
        }

        [Fact]
        public void ClassifiedTextKeepsAFormatTheClipboardCanBeWrittenWith()
        {
            var clip = new TextClassifier().Resolve("jane.doe@example.com");

            // The email clip keeps the Unicode text format and the original text, so it can go
            // back to the clipboard unchanged.
            Assert.Equal(ClipBoardUtils.DataFormatUnicode, clip.DataFormat);
            Assert.Equal("jane.doe@example.com", clip.Content.ToString());
        }

        [Fact]
        public void WithoutRegisteredPatternsADateIsPlainText()
        {
            // With no pattern registered, the date text that the theory classifies as a timestamp
            // falls through to plain text.
            Assert.IsType<ClipText>(new TextClassifier().Resolve("2024-05-17"));
        }

        [Fact]
        public void FavoritesFilterKeepsOnlyFavorites()
        {
            var favorite = TextClip("a");
            favorite.IsFavorite = true;
            var clips = new Clip[] { favorite, TextClip("b") };

            // Only the clip with IsFavorite set passes the Favorites value.
            var filtered = new Favorites { FilterValue = FilterFavorites.FavoriteFilterValues.Favorites }.ApplyFilter(clips);

            Assert.Equal(new Clip[] { favorite }, filtered);
        }

        [Fact]
        public void TextFilterMatchesContentIgnoringCase()
        {
            var hello = TextClip("Hello world");
            var clips = new Clip[] { hello, TextClip("goodbye") };

            // The filter value HELLO keeps the clip Hello world and drops goodbye, so matching
            // ignores case.
            Assert.Equal(new Clip[] { hello }, new Text { FilterValue = "HELLO" }.ApplyFilter(clips));
        }

        [Fact]
        public void TextFilterShorterThanThreeCharactersKeepsAll()
        {
            var clips = new Clip[] { TextClip("Hello"), TextClip("goodbye") };

            // zz matches neither clip, yet both remain: a filter text shorter than three
            // characters is not applied.
            Assert.Equal(2, new Text { FilterValue = "zz" }.ApplyFilter(clips).Count());
        }

        [Fact]
        public void TypeFilterKeepsOnlyThatType()
        {
            var email = new ClipEmail(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("a@b.cd"), null);
            var clips = new Clip[] { email, TextClip("text") };

            Assert.Equal(new Clip[] { email }, new Types { Type = ClipType.Email }.ApplyFilter(clips));
            // ClipType.All lets every clip through.
            Assert.Equal(2, new Types { Type = ClipType.All }.ApplyFilter(clips).Count());
        }

        [Fact]
        public void TimeFilterSplitsOlderFromNewerClips()
        {
            var old = TextClip("old");
            // The creation time is stored as a UTC string in this format; two hours back puts the
            // clip past the one-hour mark, while the recent clip keeps the time it was made.
            old.CreatedUtc = DateTime.UtcNow.AddHours(-2).ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
            var recent = TextClip("recent");
            var clips = new Clip[] { old, recent };
            var filter = new FilterTimeBase();

            filter.FilterValue = FilterTimeBase.TimeFilterValues.OlderThanHour;
            // ToList takes each result before FilterValue is changed for the next check.
            Assert.Equal(new Clip[] { old }, filter.ApplyFilter(clips).ToList());
            filter.FilterValue = FilterTimeBase.TimeFilterValues.NotOlderThanHour;
            Assert.Equal(new Clip[] { recent }, filter.ApplyFilter(clips).ToList());
        }

        [Fact]
        public void TimeFilterValuesMapToTheirDisplayText()
        {
            Assert.Equal("Older than Day", FilterTimeBase.EnumToString(FilterTimeBase.TimeFilterValues.OlderThanDay));
            // GetCurrentValue maps a number to a filter value; the test pins -1.5 to
            // NotOlderThanYear.
            Assert.Equal(FilterTimeBase.TimeFilterValues.NotOlderThanYear, new FilterTimeBase().GetCurrentValue(-1.5));
        }

        [Fact]
        public void TimestampPatternMakesAClipWithTheFormattedTime()
        {
            // The pattern yyyy formats the current local time, so the clip text is this year in
            // the current culture.
            var result = new TimestampPattern("yyyy", "Year").CreateClip();

            Assert.True(result.HasText);
            Assert.IsType<ClipTimestamp>(result.Clip);
            Assert.Equal(DateTime.Now.Year.ToString(CultureInfo.CurrentCulture), result.Clip.Content.ToString());
        }

        [Fact]
        public void EmptyTimestampPatternMakesNoText()
        {
            // An empty format produces no text, and HasText reports false.
            Assert.False(new TimestampPattern("", "Empty").CreateClip().HasText);
        }

        [Fact]
        public async Task GuidPatternMakesAGuidStartingWithThePattern()
        {
            var pattern = new GuidPattern("ab", "Starts with ab");

            // GenerateGuidAsync reports success and must run first; CreateClip then wraps the GUID
            // it made.
            Assert.True(await pattern.GenerateGuidAsync());
            var text = pattern.CreateClip().Clip.Content.ToString();

            Assert.StartsWith("ab", text);
            Assert.True(Guid.TryParse(text, out _));
            // The resolver also classifies the generated text as a GUID clip.
            Assert.IsType<ClipGuid>(new TextClassifier().Resolve(text));
        }

        [Fact]
        public void GuidExampleReplacesTheStartOnlyForAValidPattern()
        {
            var generator = new GuidGenerator();

            Assert.StartsWith("0f", generator.GenerateCustomGuidExample("0f"));
            // xyz is not hexadecimal, so an error text comes back in place of an example GUID.
            Assert.Equal("please enter valid hexadecimal", generator.GenerateCustomGuidExample("xyz"));
        }

        [Fact]
        public void ImageClipRecordsItsSize()
        {
            var clip = new ClipImage(ClipBoardUtils.DataFormatImage, new ImageDorsaTia("image", 640, 480), null);

            // Width and height are kept as text under the ImageSize key, so 640 and 480 give
            // 640x480.
            Assert.Equal("640x480", clip.AdditionalInfo[DefaultInfoProperties.ImageSize]);
        }

        [Fact]
        public void TextClipsWithTheSameTextAreEqual()
        {
            Assert.True(TextClip("same").IsEqualTo(TextClip("same")));
            Assert.False(TextClip("same").IsEqualTo(TextClip("other")));
        }

        [Fact]
        public void ClipWithABadFormatIsRefused()
        {
            // NOINFO is not a format the clip accepts, so the constructor throws the library's own
            // exception.
            Assert.Throws<DorsaTia.Logic.Exceptions.DorsaTiaException>(() => new ClipText("NOINFO", new StringDorsaTia("x"), null));
        }

        [Fact]
        public async Task CloneKeepsIdentityAndContent()
        {
            var clip = TextClip("copy me");
            clip.IsFavorite = true;

            // CloneAsync returns a new object with the same Guid and favorite flag, and that
            // object is equal to the source.
            var clone = (Clip)await clip.CloneAsync();

            Assert.NotSame(clip, clone);
            Assert.Equal(clip.Guid, clone.Guid);
            Assert.True(clone.IsFavorite);
            Assert.Equal(clip, clone);
        }
    }
}
