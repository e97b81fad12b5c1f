using System;
using System.IO;
using System.Windows.Threading;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.File;
using MvvmCross.Wpf.Platform;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.AppBase.Patterns;
using DorsaTia.Logic.Engine;
using DorsaTia.Logic.MVC;
using DorsaTia.Win.Common;
using DorsaTia.Win.Common.Engine;


public sealed class AppSetup : MvxWpfSetup
{
	private DorsaTia.Core.App app;


	public AppSetup(Dispatcher uiThreadDispatcher, IMvxWpfViewPresenter presenter)
		: base(uiThreadDispatcher, presenter)
	{
	}


	protected override IMvxApplication CreateApp()
	{
		// Registered before App exists so it can resolve them.
		RegisterServices();
		return app = new DorsaTia.Core.App();
	}


	protected override IMvxTrace CreateDebugTrace()
	{
		return new DorsaTia.Core.MvxDebugTrace();
	}


	protected override void InitializeLastChance()
	{
		base.InitializeLastChance();
		// app is set by CreateApp, which runs earlier; mounting waits for the base setup to
		// finish.
		app.MountMainDatabase();
		ValidateLicense();
	}


	/// <summary>
	/// Validates the licence once at start, after the database the time-server setting lives in is
	/// mounted. Being async void, its failures (clock manipulation, WMI) are raised on the
	/// dispatcher, whose unhandled-exception handler passes them to DesktopApp.HandleException.
	/// </summary>
	private static async void ValidateLicense()
	{
		await Mvx.Resolve<DorsaTia.Core.Services.ILicensingService>().ValidateLicenseAsync();
	}


	private void RegisterServices()
	{
		string storageFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), StringTable.vt(-1662748754));
		SafeFileStore fileStore = new SafeFileStore(storageFilePath);
		fileStore.EnsureFolderExists(storageFilePath);
		Mvx.RegisterSingleton<IMvxFileStore>(fileStore);
		Mvx.RegisterSingleton<IMvxFileStoreAsync>(fileStore);
		Mvx.RegisterSingleton<IUserInteraction>(Mvx.IocConstruct<UserInteractionService>);
		// The engine classes of 003 and 007 (ClipboardManager, ImageDorsaTia) resolve their image store here.
		IocContainer.Instance.Register<IImageManager, ImageManager>(typeof(IImageManager).FullName).AsSingleton();
		Mvx.RegisterSingleton<ModelFactory>(CreateModel);
		base.CreatableTypes().EndingWith(StringTable.vt(-1662751927)).AsInterfaces()
			.RegisterAsLazySingleton();
		MoveLegacyFile(fileStore);
	}


	/// <summary>
	/// The clip model of the home view, over the Windows engine; its files go to the data folder.
	/// </summary>
	private static IDorsaTiaModel CreateModel()
	{
		DorsaTiaSettingsDesktop settings = new DorsaTiaSettingsDesktop();
		settings.SetBuiltInSettings(new DorsaTiaSettingsStore());
		return new DorsaTiaModel(settings, new ClipboardManager(), new WindowManager(), Mvx.Resolve<IKeyboardHook>(), IocContainer.Instance.Resolve<IImageManager>(), new GoogleAnalyticsReporter(), System.IO.Path.GetDirectoryName(new FileManager().DesktopDataFolder));
	}


	private static void MoveLegacyFile(IMvxFileStore fileStore)
	{
		if (!fileStore.Exists(StringTable.vt(-1662751905)))
		{
			return;
		}
		// A file already under the new name wins; the old one stays.
		if (fileStore.Exists(StringTable.vt(-1662748754)))
		{
			return;
		}
		// Delete only after a successful copy that does not overwrite, so a failed copy keeps the
		// old file.
		if (fileStore.TryCopy(StringTable.vt(-1662751905), StringTable.vt(-1662748754), false))
		{
			fileStore.DeleteFile(StringTable.vt(-1662751905));
		}
	}
}
