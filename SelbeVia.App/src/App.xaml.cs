/*
 * Starts the application: it builds a Unity container with the interception extension, registers
 * and initializes the services, applies the chosen language as the UI culture, links WPF command
 * requery to the command manager service, and then shows the main window and loads its view model.
 * The steps run in this order because each later step resolves services that earlier steps
 * registered or initialized.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using SelbeVia.ViewModels;
using Unity;
using Unity.Interception.ContainerIntegration;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;

namespace SelbeVia.App
{
    /// <summary>
    /// The SelbeVia application: builds the container, initializes the services and shows the main window.
    /// </summary>
    public partial class App : Application, IApplication
    {
        // Kept in a field: the command manager holds its handlers through weak references.
        private EventHandler _requerySuggested;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            IUnityContainer container = new UnityContainer();
            container.AddNewExtension<Interception>();
            CompositionRoot.RegisterServices(container);
            // The static logger gets the container's factory before services are initialized, so
            // logging through it from here on uses that factory.
            Logger.SetFactory(container.Resolve<ILoggerFactory>());
            await CompositionRoot.InitializeServicesAsync(container);

            // Sets the current thread's UI culture and the default for new threads to the language
            // service's language, so resources looked up later on any thread use it.
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = container.Resolve<ILanguageService>().CurrentLanguage;

            ICommandManagerService commandManagerService = container.Resolve<ICommandManagerService>();
            _requerySuggested = (sender, args) => commandManagerService.InvalidateRequerySuggested();
            CommandManager.RequerySuggested += _requerySuggested;

            var viewModel = container.Resolve<MainWindowViewModel>();
            MainWindow = new MainWindow { DataContext = viewModel };
            MainWindow.Show();
            // LoadAsync runs after Show, so the window is on screen before its content loads.
            await viewModel.LoadAsync();
        }

        public void Quit()
        {
            Shutdown();
        }
    }
}
