/*
 * Starts the Windows Forms application and builds the service container that supplies its main
 * form. In the agency build, a single "install" argument switches the run to setup: it creates the
 * folder structure, hands the executable path to Engine.OpenInDefaultApplication and returns
 * without opening a window. Otherwise it sets the Swedish culture, registers the code-page
 * encodings and routes UI-thread exceptions to ExceptionHandler. It then registers the services,
 * stores the built provider in ServiceProvider and runs the FormMain that the container resolves.
 */
using Codeuctivity;
using Microsoft.Extensions.DependencyInjection;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;
using Soldatec.Configuration;
using Soldatec.Kram.DatabaseImport;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Kram.Kontroll.Pdf;
using Soldatec.Radar.Arkis.Client;
using System.IO.Abstractions;
using System.Text;

namespace Soldatec.Windows.Applications.Kontrollramverk;

internal static class Program
{
	/// <summary>
	/// Set once in Main after the container is built, so it stays null until that point.
	/// </summary>
	public static IServiceProvider ServiceProvider { get; private set; } = null!;

	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	[STAThread]
	private static void Main(string[] args)
	{
		if (Constants.IsMyndighetsKRAM)
		{
			// Only the exact single argument "install" takes this path, and only in the agency
			// build; any other arguments fall through to the normal start.
			if (args.Length == 1 && args[0] == "install")
			{
				if (!Engine.SkapakatalogstrukturMyndighet())
				{
					// The message does not stop the run: the code still goes on to open the
					// executable and return.
					MessageBox.Show("Det går inte att skapa " + Constants.RootPath + ". Kontrollera att disken finns. För att arbeta mot en annan disk ska du gå till katalogen där RALF installerades och öppna konfigurationsfilen 'RALF.dll.config'. Under <appSettings> ska DeliveryPath ha värdet 'Önskad disk':\\RALF\\Lev och LogPath ska ha värdet 'Önskad disk':\\RALF\\Log.");
				}

				Engine.OpenInDefaultApplication(Application.ExecutablePath);
				Application.Exit();

				return;
			}
		}

		CultureHelper.SetSwedishCultureAsDefault();

		// Without this registration, Encoding.GetEncoding throws for non-Unicode code pages on
		// .NET.
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		// Attached before Application.Run so that unhandled exceptions on the UI thread reach
		// ExceptionHandler instead of the default dialog.
		Application.ThreadException += new ThreadExceptionEventHandler(ExceptionHandler.HandleMainThreadException);

		// Setup DI
		var services = new ServiceCollection();
		ConfigureServices(services);
		ServiceProvider = services.BuildServiceProvider();

		// Resolved from the root provider, so the scoped FormMain and its scoped dependencies live
		// as long as the application.
		Application.Run(ServiceProvider.GetService<FormMain>());
	}

	/// <summary>
	/// Both settings objects are loaded here, while services are registered, so a bad settings file
	/// fails at startup before any form appears.
	/// </summary>
	private static void ConfigureServices(ServiceCollection services)
	{
		// Singletons
		services.AddSingleton(LoadTeckenanalysSettings());
		services.AddSingleton(LoadFilTypsVersionSettings());
		services.AddSingleton<IRadarArkisClient, RadarArkisClient>();

		// Scoped (per request in web, unique in desktop)
		services.AddScoped<IMetadataValidering, MetadataValidering>();
		services.AddScoped<IDbImport, DbImport>();
		services.AddScoped<IEbcdicToAsciiMapper, EbcdicToAsciiMapper>();
		services.AddScoped<ITeckenanalys, Teckenanalys>();
		services.AddScoped<IPdfKontrollService, PdfKontrollService>();
		services.AddSingleton<IMimeMapper, MimeMapper>();
		services.AddScoped<IEardMetsWriter, EardMetsWriter>();
		services.AddScoped<IFileSystem, FileSystem>();
		services.AddScoped<IChecksummekontroll, Checksummekontroll>();

		if (Constants.UseVeraPdf)
		{
			// The factory ignores sp and builds the validator from configuration. When UseVeraPdf
			// is off, no IPdfAValidator is registered at all.
			services.AddScoped<IPdfAValidator, PdfAValidator>(sp => CreatePdfValidatorFromConfig());
		}

		// Transient (when needed, unique in desktop)
		services.AddTransient<IGrundkontroll, Grundkontroll>();
		services.AddTransient<IFaltkontroll, Faltkontroll>();
		services.AddTransient<IFlatfilskontroll, Flatfilskontroll>();

		services.AddScoped<FormMain>();
	}

	private static TeckenanalysSettings LoadTeckenanalysSettings()
	{
		// Settings are read from the TeckenanalysSettings subfolder of the application's base
		// directory.
		return TeckenanalysSettings.LoadFromConfigurationFiles(
			Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeckenanalysSettings"));
	}

	private static FilTypsVersionSettings LoadFilTypsVersionSettings()
	{
		return FilTypsVersionSettings.LoadFromConfigurationFiles(AppDomain.CurrentDomain.BaseDirectory);
	}

	private static PdfAValidator CreatePdfValidatorFromConfig()
	{
		var verapdfPath = Reader.SafeConfigString("VeraPdf", "PathToVeraPdfStartScript", string.Empty);
		var javaPath = Reader.SafeConfigString("VeraPdf", "PathToJava", string.Empty);

		// An empty script path, which is also the default when the key is missing, selects the
		// parameterless constructor and ignores javaPath. Any other value passes both paths, even
		// if javaPath is empty.
		return string.IsNullOrEmpty(verapdfPath)
			? new PdfAValidator()
			: new PdfAValidator(verapdfPath, javaPath);
	}
}
