/*
 * Tests the clipboard history model and its controller by building a real DorsaTiaModel over
 * interface fakes made with DispatchProxy, plus a controller that holds one faked view. A copy is
 * simulated by seeding the clip the fake clipboard returns and then asking the model to read it.
 * Writes and pastes are checked through the calls the fakes record. Each test instance gets its
 * own temporary folder, deleted in Dispose, so saved history can be reloaded by a fresh model and
 * save or load failures can be provoked by planting bad content there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorsaTia.AppBase;
using DorsaTia.AppBase.Feedback;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.MVC;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;
using Xunit;
using static DorsaTia.Logic.ControlsBase.FilterTimeBase;

namespace DorsaTia.Tests
{
    /// <summary>
    /// Records every call; answers from Values (a value, or a Func over the arguments), else with
    /// the default, a finished task or the stored property value.
    /// </summary>
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Every invocation, property getters and setters included, is appended in order with its
        /// method name and raw argument array; Last searches this list.
        /// </summary>
        public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
        /// <summary>
        /// Keyed by method name, or by property name without the get_/set_ prefix. A stored
        /// Func&lt;object[], object&gt; is called with the arguments instead of being returned.
        /// </summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// DispatchProxy.Create returns a T that is really a Fake instance; the cast through object
        /// exposes it, so a test can seed Values and inspect Calls while the code under test sees
        /// only T.
        /// </summary>
        public static T Create<T>(out Fake fake)
        {
            var proxy = DispatchProxy.Create<T, Fake>();
            fake = (Fake)(object)proxy;
            return proxy;
        }

        /// <summary>
        /// Returns the arguments of the most recent call with that name; Enumerable.Last throws
        /// InvalidOperationException if the method was never called.
        /// </summary>
        public object[] Last(string name)
        {
            return Calls.Last(c => c.Name == name).Args;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add((method.Name, args));
            // Stripping the getter prefix lets a read of HistoryRecording find the key
            // "HistoryRecording"; other method names are used as they stand.
            var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
            // A setter stores its argument under the property name, so reading the property
            // afterwards returns what was set.
            if (method.Name.StartsWith("set_"))
                return Values[method.Name.Substring(4)] = args[0];
            // Seeded values win over defaults; for example, Values["ReadClipFromClipboardAsync"] =
            // Task.FromResult(clip) makes that call return that task.
            if (Values.TryGetValue(name, out var value))
                return value is Func<object[], object> answer ? answer(args) : value;
            var type = method.ReturnType;
            // An unseeded async method without a result completes at once, so the model can await
            // it.
            if (type == typeof(Task))
                return Task.CompletedTask;
            // Task<T> gets Task.FromResult<T>, built by reflection, with a new zero value for a
            // value type or null otherwise; for example, Task<bool> yields a completed false.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GenericTypeArguments[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                    .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
            }
            // Any other method gets a zeroed value type, or null for reference types and void.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    public class MvcModelTests : IDisposable
    {
        /// <summary>
        /// Built from a GUID, so each test instance has its own data folder and no test sees
        /// another's saved files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DorsaTiaMvc" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The window, image and analytics fakes are discarded because no test inspects them.
        /// </summary>
        private Fake settings, clipboard, keyboard, view;
        private DorsaTiaModel model;
        private DorsaTiaController controller;

        public MvcModelTests()
        {
            // xUnit makes a new class instance per test, so every test starts with a fresh model
            // and fresh fakes.
            model = NewModel();
        }

        public void Dispose()
        {
            // The model may never have created the folder, hence the existence check before the
            // recursive delete.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private DorsaTiaModel NewModel()
        {
            var newModel = new DorsaTiaModel(Fake.Create<IDorsaTiaSettings>(out settings), Fake.Create<IClipboardManager>(out clipboard),
                Fake.Create<IWindowManager>(out _), Fake.Create<IKeyboardHook>(out keyboard), Fake.Create<IImageManager>(out _),
                Fake.Create<IGoogleAnalyticsReporter>(out _), folder);
            // Seeded after construction, so any read of HistoryRecording inside the constructor
            // gets the fake's default of false.
            settings.Values["HistoryRecording"] = true;
            // The controller is rebuilt as well; after a second NewModel call it drives the new
            // model, while the model field still holds the earlier one.
            controller = new DorsaTiaController(newModel, new[] { Fake.Create<IDorsaTiaView>(out view) });
            return newModel;
        }

        private static ClipText TextClip(string text)
        {
            // Tests compare clips with Equal, so two TextClip calls with the same text are
            // expected to be equal even though they are different objects.
            return new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(text), null);
        }

        private async Task CopyAsync(IClip clip)
        {
            // Seeded as a completed task because the model awaits this call.
            clipboard.Values["ReadClipFromClipboardAsync"] = Task.FromResult(clip);
            await model.ReadFromClipboardAndFireAsync(true);
        }

        private IClip LastWrittenClip()
        {
            // The arguments of the latest clipboard write; this throws if the model never wrote.
            return (IClip)clipboard.Last("WriteClipToClipboardAsync")[0];
        }

        [Fact]
        public async Task CopiedTextGoesToHistoryAndIsThereAfterAReload()
        {
            await model.LoadAsync();
            await CopyAsync(TextClip("first"));
            await CopyAsync(TextClip("second"));

            Assert.Equal(TextClip("second"), model.CurrentClipboard.CurrentClip);
            // The queue lists the newest first, but its indexer (and so LINQ First) counts from the oldest.
            Assert.Equal(TextClip("first"), model.History.ToList()[0]);

            // Saving writes into the temp folder; a second model built over the same folder then
            // loads it.
            await controller.ModelSaveAsync();
            var reloaded = NewModel();
            await reloaded.LoadAsync();

            // After the reload, "second" comes before "first", the reverse of the indexed order
            // asserted before saving; Take(2) checks only the first two entries.
            Assert.Equal(new IClip[] { TextClip("second"), TextClip("first") }, reloaded.History.ToList().Take(2));
        }

        [Fact]
        public async Task ClipEqualToTheCurrentOneIsNotAddedAgain()
        {
            await model.LoadAsync();
            await CopyAsync(TextClip("same"));
            // The count is taken after the first copy, so the identical second copy must leave it
            // unchanged.
            var historyCount = model.History.Count;

            await CopyAsync(TextClip("same"));

            Assert.Equal(historyCount, model.History.Count);
        }

        [Fact]
        public async Task WithoutHistoryRecordingOnlyTheCurrentClipChanges()
        {
            // Called before any copy, so both copies happen with recording off.
            model.SetHistoryRecording(false);
            await CopyAsync(TextClip("first"));
            await CopyAsync(TextClip("second"));

            Assert.Empty(model.History);
            Assert.Equal(TextClip("second"), model.CurrentClipboard.CurrentClip);
        }

        [Fact]
        public async Task TogglingAFavoriteAddsAndRemovesACopy()
        {
            var clip = TextClip("keep me");
            // Enqueued directly, without a copy, so no LoadAsync is needed.
            model.History.Enqueue(clip);

            await model.ToggleFavoriteClipAsync(clip);

            Assert.True(clip.IsFavorite);
            // The favorite is a separate object that is equal to the clip, while the IsFavorite
            // flag toggles on the original.
            Assert.NotSame(clip, Assert.Single(model.Favorites));
            Assert.Equal(clip, model.Favorites[0]);

            await model.ToggleFavoriteClipAsync(clip);

            Assert.False(clip.IsFavorite);
            Assert.Empty(model.Favorites);
        }

        [Fact]
        public async Task TextTimeAndTypeFiltersNarrowTheHistory()
        {
            var old = TextClip("apple pie");
            // Two hours old in round-trip UTC text, so the one-hour filter drops it while the
            // other two clips, created now, pass.
            old.CreatedUtc = DateTime.UtcNow.AddHours(-2).ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
            var guid = new ClipGuid(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(Guid.NewGuid().ToString()), null);
            foreach (var clip in new IClip[] { old, TextClip("banana"), guid })
                model.History.Enqueue(clip);

            // The uppercase filter still matches "apple pie", so text matching ignores case.
            await model.SetTextFilterAsync("APPLE");
            Assert.Equal(new IClip[] { old }, model.HistoryFiltered);

            await model.ResetAllFiltersAsync();
            // Filters are reset first so the text filter does not also narrow this result.
            await model.SetTimeFilterAsync(TimeFilterValues.NotOlderThanHour);
            Assert.Equal(2, model.HistoryFiltered.Count);
            Assert.DoesNotContain(old, model.HistoryFiltered);

            // Choosing a type puts the time filter back to All, as the last assertion checks, so
            // only the GUID clip is left.
            await model.SetClipTypeFilterAsync(ClipType.Guid);
            Assert.Equal(new IClip[] { guid }, model.HistoryFiltered);
            Assert.Equal(TimeFilterValues.All, model.TimeFilter);
        }

        [Fact]
        public async Task ClearingAFilteredHistoryRemovesOnlyTheShownClips()
        {
            // Seeds the view's confirmation as true so the clear goes ahead.
            view.Values["UserConfirmedDeletionOfHistoryClips"] = true;
            model.History.Enqueue(TextClip("apple"));
            model.History.Enqueue(TextClip("banana"));
            await model.SetTextFilterAsync("banana");

            // Only "banana" passed the filter, so only it is removed, and the text filter is then
            // emptied.
            await model.ClearHistoryAsync();

            Assert.Equal(new IClip[] { TextClip("apple") }, model.History);
            Assert.Equal(string.Empty, model.TextFilter);
        }

        [Fact]
        public async Task AddedTimestampPatternIsCopiedAndPasted()
        {
            var pattern = new TimestampPattern("yyyy", "Year");
            await model.LoadAsync();

            await model.AddTimestampPatternAsync(pattern);
            await model.TimestampShouldBeCurrentClipboardAndPastedAsync(pattern);

            Assert.Contains(pattern, model.TimestampPatterns);
            // The written clip must be a ClipTimestamp, or the cast throws; with the "yyyy"
            // pattern its content is the current local year.
            Assert.Equal(DateTime.Now.Year.ToString(), ((ClipTimestamp)LastWrittenClip()).Content.ToString());
            Assert.Contains(keyboard.Calls, c => c.Name == "SimulateCtrlVSequence");
        }

        [Fact]
        public async Task DefaultTimestampPatternsMakeTimestampsAndAreRegisteredForRecognition()
        {
            await model.LoadAsync();

            // The first default pattern produces exactly six digits.
            Assert.Matches("^[0-9]{6}$", model.TimestampPatterns[0].CreateClip().Clip.Content.ToString());
            // The setter on the fake stored the model's own list under this key, so Same checks
            // that the reference itself was handed over.
            Assert.Same(model.TimestampPatterns, clipboard.Values["RegisteredTimestampPatterns"]);
        }

        [Fact]
        public async Task GeneratedGuidIsCopiedAndPasted()
        {
            await model.LoadAsync();
            await model.GenerateGuidAsync();

            var clip = Assert.IsType<ClipGuid>(LastWrittenClip());
            Assert.True(Guid.TryParse(clip.Content.ToString(), out _));
            // The clip written to the clipboard is the same object the model holds as current.
            Assert.Same(clip, model.CurrentClipboard.CurrentClip);
            Assert.Contains(keyboard.Calls, c => c.Name == "SimulateCtrlVSequence");
        }

        [Fact]
        public async Task GuidWithoutAPatternPastesNothing()
        {
            // A null pattern must not trigger a paste.
            await model.GuidShouldBeCurrentClipboardAndPastedAsync(null);

            Assert.DoesNotContain(keyboard.Calls, c => c.Name == "SimulateCtrlVSequence");
        }

        [Fact]
        public async Task FailedSaveAndLoadReachTheCaller()
        {
            // A file sitting at the folder path makes the save fail with an IOException or a
            // subclass.
            File.WriteAllText(folder, "not a folder");
            await Assert.ThrowsAnyAsync<IOException>(() => controller.ModelSaveAsync());

            File.Delete(folder);
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            // Non-XML content in Data/History.Vu makes loading throw a SerializationException or a
            // subclass.
            File.WriteAllText(Path.Combine(folder, "Data", "History.Vu"), "not xml");
            await Assert.ThrowsAnyAsync<System.Runtime.Serialization.SerializationException>(() => controller.ModelLoadAsync());
        }

        [Fact]
        public async Task NextPageIsShownByTheViews()
        {
            // Two steps from the starting page land on Timestamps.
            await controller.ModelGoToNextPageAsync();
            await controller.ModelGoToNextPageAsync();

            Assert.Equal(DorsaTiaPage.Timestamps, view.Last("SwitchToPage")[0]);
            Assert.Contains(view.Calls, c => c.Name == "DisplayCurrentPageAsync");
        }

        [Fact]
        public async Task PatternBeyondTheLimitIsRefused()
        {
            // LoadAsync is not called, and the count assertion below expects exactly 99, so the
            // list starts empty here.
            for (int i = 0; i < 99; i++)
                model.TimestampPatterns.Add(new TimestampPattern("HH", "Hour"));

            await model.AddTimestampPatternAsync(new TimestampPattern("mm", "Minute"));

            Assert.Equal(99, model.TimestampPatterns.Count);
            // The refusal is reported to the view, and its message contains the limit of 99.
            Assert.Contains("99", (string)view.Last("DisplayLimitationAsync")[0]);
        }
    }
}
