using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Watches properties of observable objects and raises <see cref="Changed"/>, through the dispatcher, when one of them changes.
    /// </summary>
    public class ObservableWatcher
    {
        private readonly IDispatcherService _dispatcherService;

        private ObservableWatcher(IEnumerable<KeyValuePair<INotifyPropertyChanged, string[]>> sources, IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService;
            foreach (var source in sources)
            {
                // The array is kept as given; changing it later changes which properties are
                // watched.
                string[] propertyNames = source.Value;
                source.Key.PropertyChanged += (sender, e) =>
                {
                    // A null or empty property name, which stands for all properties, matches only
                    // when listed itself.
                    if (propertyNames.Contains(e.PropertyName))
                    {
                        // Invoke blocks the raising thread until the handlers have run on the user
                        // interface thread, so command state is updated before the setter returns.
                        _dispatcherService.Invoke(() => Changed?.Invoke(this, EventArgs.Empty));
                    }
                };
            }
        }

        /// <summary>
        /// Raised when a watched property changes.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Starts a watcher on the given properties of the object.
        /// </summary>
        public static Builder WithObject(INotifyPropertyChanged source, params string[] propertyNames)
        {
            return new Builder().WithObject(source, propertyNames);
        }

        /// <summary>
        /// Gathers the objects and properties to watch.
        /// </summary>
        public class Builder
        {
            private readonly List<KeyValuePair<INotifyPropertyChanged, string[]>> _sources = new List<KeyValuePair<INotifyPropertyChanged, string[]>>();

            internal Builder()
            {
            }

            /// <summary>
            /// Also watches the given properties of the object.
            /// </summary>
            public Builder WithObject(INotifyPropertyChanged source, params string[] propertyNames)
            {
                // The same object may be added again; each entry subscribes on its own, so a
                // property listed twice raises Changed twice.
                _sources.Add(new KeyValuePair<INotifyPropertyChanged, string[]>(source, propertyNames));
                return this;
            }

            /// <summary>
            /// Creates the watcher, which raises its changes through the dispatcher.
            /// </summary>
            public ObservableWatcher Build(IDispatcherService dispatcherService)
            {
                return new ObservableWatcher(_sources, dispatcherService);
            }
        }
    }
}
