/*
 * Shows a privacy policy window; the constructor only recolors the window and its textDescription
 * block. The saved Theme "0" gives white with black text, and any other value gives #1E1E1E with
 * LightGray text.
 */
using System.Windows;
using System.Windows.Media;

namespace みまもりカム;

/// <summary>
/// Interaction logic for PrivacyPolicyWindow.xaml
/// </summary>
public partial class PrivacyPolicyWindow : Window
{
    /// <summary>
    /// プライバシーポリシー画面のメインイベント
    /// </summary>
    public PrivacyPolicyWindow()
    {
        // This must run before the color code below, which uses the named elements it creates.
        InitializeComponent();

        if (Properties.Settings.Default.Theme == "0")
        {
            PrivacyPolicyAppWindow.Background = new SolidColorBrush(Colors.White);
            PrivacyPolicyAppWindow.Foreground = new SolidColorBrush(Colors.Black);

            textDescription.Background = new SolidColorBrush(Colors.White);
            textDescription.Foreground = new SolidColorBrush(Colors.Black);
        }
        else
        {
            PrivacyPolicyAppWindow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            PrivacyPolicyAppWindow.Foreground = new SolidColorBrush(Colors.LightGray);

            textDescription.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            textDescription.Foreground = new SolidColorBrush(Colors.LightGray);
        }
    }
}
