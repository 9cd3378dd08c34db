using Unity;

namespace ZenvoTro.Util.Unity
{
    /// <summary>
    /// A dependency resolved from the container only if it is registered there.
    /// </summary>
    public class OptionalDependency<T>
    {
        private readonly IUnityContainer _container;

        public OptionalDependency(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Checks registration only; an unregistered concrete type gives default even when Unity
        /// could build it.
        /// </summary>
        public bool HasValue => _container.IsRegistered<T>();

        public T GetDependencyOrDefault()
        {
            return HasValue ? _container.Resolve<T>() : default;
        }
    }
}
