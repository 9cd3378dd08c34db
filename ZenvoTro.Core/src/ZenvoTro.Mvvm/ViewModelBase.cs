using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Base of the view models: notifies the views when a property changes.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called once the container has injected the view model. A derived class marks its override
        /// with <c>[InjectionMethod]</c> to have the container call it.
        /// </summary>
        public virtual void OnAfterInjection()
        {
        }

        /// <summary>
        /// Stores the value in the field and raises <see cref="PropertyChanged"/> when it differs from the old one.
        /// </summary>
        /// <returns>True if the value changed.</returns>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses default equality: a reference type without an Equals override counts as changed
            // only when another instance is set.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // The field is stored before the event, so handlers read the new value.
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // An explicit null name tells listeners that every property changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
