/*
 * Lets a PasswordBox's text take part in data binding through an attached Password property, kept
 * in step with the box by an attached Enabled switch. Turning Enabled on subscribes to the box's
 * PasswordChanged event, so each edit is copied into Password. Password binds two-way by default,
 * and a value coming from the binding source is pushed back into the box. A comparison on one side
 * stops the round trip from looping.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelbeVia.App.Behaviors
{
	public class PasswordBoxBinder
	{
		public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(PasswordBoxBinder),
			new UIPropertyMetadata(false, EnabledChanged));

		[AttachedPropertyBrowsableForType(typeof(PasswordBox))]
		public static bool GetEnabled(DependencyObject obj)
		{
			return (bool)obj.GetValue(EnabledProperty);
		}

		public static void SetEnabled(DependencyObject obj, bool value)
		{
			obj.SetValue(EnabledProperty, value);
		}
		
		static void EnabledChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Blindé même s'il y a un attribut AttachedPropertyBrowsableForType.
			var _pwdBx = o as PasswordBox;
			if (_pwdBx == null)
				return;

			bool _oldValue = (bool)e.OldValue;
			bool _newValue = (bool)e.NewValue;
			
			// The handler is added or removed only on a real false-to-true or true-to-false
			// transition, so it is never subscribed twice through this path.
			if (_oldValue && !_newValue)
				_pwdBx.PasswordChanged -= passwordBox_PasswordChanged;
			if (_newValue && !_oldValue)
				_pwdBx.PasswordChanged += passwordBox_PasswordChanged;
		}
		
		public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxBinder),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PasswordChanged));
		
		[AttachedPropertyBrowsableForType(typeof(PasswordBox))]
		public static string GetPassword(DependencyObject obj)
		{
			return (string)obj.GetValue(PasswordProperty);
		}
		
		public static void SetPassword(DependencyObject obj, string value)
		{
			obj.SetValue(PasswordProperty, value);
		}
		
		static void PasswordChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Blindé même s'il y a un attribut AttachedPropertyBrowsableForType.
			var _pwdBx = o as PasswordBox;
			if (_pwdBx == null)
				return;
			
			var _newValue = (string)e.NewValue;
			// This comparison breaks the loop: when the box's own edit has just updated Password,
			// the values already match and the box is not rewritten.
			if (_pwdBx.Password != _newValue)
				_pwdBx.Password = _newValue;
		}
		
		private static void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			var _pwdBx = sender as PasswordBox;
			if (_pwdBx == null)
				return;
			// ne test pas si la valeur est modifiée car cela empêche de vider la propriété attachée "Password".
			SetPassword(_pwdBx, _pwdBx.Password);
		}
	}
}
