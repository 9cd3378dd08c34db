/*
 * Plays a storyboard taken from its template while the control is visible and stops it when
 * hidden.
 */
namespace ZenvoTro.CommonUI.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

public class DotsLoader : ContentControl
{
    private Storyboard _storyboard;

    static DotsLoader()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DotsLoader), new FrameworkPropertyMetadata(typeof(DotsLoader)));
    }

    public DotsLoader()
    {
        IsVisibleChanged += (s, e) => ShowAnimation((bool)e.NewValue);
    }

    private void ShowAnimation(bool isVisible)
    {
        if (isVisible)
        {
            // Does nothing if the template has no storyboard part.
            _storyboard?.Begin();
        }
        else
        {
            _storyboard?.Stop();
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _storyboard = Template.FindName("PART_Storyboard", this) as Storyboard;
        // Syncs with the current visibility, since no visibility change may follow the template
        // being applied.
        ShowAnimation(IsVisible);
    }
}
