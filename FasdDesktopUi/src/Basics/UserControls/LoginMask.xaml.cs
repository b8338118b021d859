/*
 * Collects a user name and password, switches the password between masked and plain display, and
 * hides itself on cancel; mouse and touch handlers forward to one shared method per action.
 */
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FasdDesktopUi.Basics.UserControls;

public partial class LoginMask : UserControl
{

    public string UserName { get; set; }
    public string Password { get; set; }

    public LoginMask()
    {
        InitializeComponent();
    }

    private void ShowPasswordIcon_Click()
    {
        // The XAML starts the PasswordBox shown and the TextBox collapsed, so flipping both keeps
        // exactly one of them visible.
        PasswordInputVisible.Visibility = PasswordInputVisible.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        PasswordInput.Visibility = PasswordInput.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        // The text is copied into whichever box becomes visible, so edits carry across both views.
        if (PasswordInputVisible.Visibility == Visibility.Visible)
        {
            PasswordInputVisible.Text = PasswordInput.Password;
        }
        else
        {
            PasswordInput.Password = PasswordInputVisible.Text;
        }

    }

    private void ShowPasswordIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        ShowPasswordIcon_Click();
    }

    private void ShowPasswordIcon_TouchDown(object sender, TouchEventArgs e)
    {
        ShowPasswordIcon_Click();
        e.Handled = true;
    }

    private void DialogButton_Click(object sender)
    {
        if (sender is not FrameworkElement button)
            return;

        // Tags are lowercased before matching, so the case labels must match the XAML Tag values
        // exactly as spelled there.
        switch (button.Tag.ToString().ToLower())
        {
            case "cancle":
                // Hidden keeps the control's layout space, unlike Collapsed.
                this.Visibility = Visibility.Hidden;
                break;
            case "confirm":
                break;
            default:
                break;
        }
    }

    private void DialogButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        DialogButton_Click(sender);
    }

    private void DialogButton_TouchDown(object sender, TouchEventArgs e)
    {
        DialogButton_Click(sender);
        e.Handled = true;
    }
}
