using System;
using Unity;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Creates view models and has the container inject their dependencies.
    /// </summary>
    public class ViewModelFactory
    {
        private readonly IUnityContainer _container;

        public ViewModelFactory(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Creates the view model with the factory, then injects its dependency properties and injection methods.
        /// </summary>
        public T Create<T>(Func<T> factory)
        {
            T viewModel = factory();
            // BuildUp runs after the constructor, so injected properties are null inside it; work
            // needing them belongs in an injection method such as OnAfterInjection.
            _container.BuildUp(viewModel);
            return viewModel;
        }
    }
}
