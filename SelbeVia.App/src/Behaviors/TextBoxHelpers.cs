/*
 * Restricts a TextBox to digit input through an attached IsNumeric flag. Turning it on hooks
 * preview handlers that mark non-digit text and the space key as handled, so they never reach the
 * box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace SelbeVia.App.Behaviors
{
	public class TextBoxHelpers : DependencyObject
	{
		public static readonly DependencyProperty IsNumericProperty =
			DependencyProperty.RegisterAttached(
				"IsNumeric",
				typeof(Boolean),
				typeof(TextBoxHelpers), new PropertyMetadata(false, (s, e) =>
		{
			var target = s as TextBox;

			if (target == null)
				return;

			if ((bool)e.OldValue && !(bool)e.NewValue)
			{
				target.PreviewTextInput -= targetTextbox_PreviewTextInput;
				target.PreviewKeyDown -= targetTextbox_PreviewKeyDown;
			}

			if ((bool)e.NewValue)
			{
				target.PreviewTextInput += targetTextbox_PreviewTextInput;
				target.PreviewKeyDown += targetTextbox_PreviewKeyDown;
			}
		}));

		public static Boolean GetIsNumeric(DependencyObject obj)
		{
			return (Boolean)obj.GetValue(IsNumericProperty);
		}

		public static void SetIsNumeric(DependencyObject obj, Boolean value)
		{
			obj.SetValue(IsNumericProperty, value);
		}

		private static void targetTextbox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Space is blocked at key-down, separately from the text filter below.
			e.Handled = e.Key == Key.Space;
		}

		private static void targetTextbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Only the first character of the composed text is tested, so for input "5a" the '5'
			// passes and the whole text is accepted.
			var data = e.Text.ToCharArray()[0];
			e.Handled = !char.IsNumber(data);
		}
	}
}
