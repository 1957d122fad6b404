/*
 * Shows an about dialog filled from the running assembly's version and its assembly-level
 * attributes, then colors the window and its text blocks for the saved theme. The constructor does
 * all of this once, after InitializeComponent has created the named controls, and the only other
 * member closes the window from its button. Theme "0" gives white backgrounds with black text, and
 * any other value gives #1E1E1E backgrounds with LightGray text.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace みまもりカム;

/// <summary>
/// Interaction logic for AboutWindow.xaml
/// </summary>
public partial class AboutWindow : Window
{
    /// <summary>
    /// アバウト画面のメインイベント
    /// アセンブリ情報を取得して表示する。
    /// </summary>
    public AboutWindow()
    {
        // InitializeComponent must run first, because it creates textVersion, textAppName and the
        // other named elements that every later line writes to.
        InitializeComponent();

        // アセンブリから追加情報を取得
        var assembly = Assembly.GetExecutingAssembly();

        // アセンブリの名前情報を取得
        var name = assembly.GetName();

        // バージョン情報を取得
        var ver = name.Version;

        // デバッグ用に名前とバージョンを表示
        Console.WriteLine("アセンブリ名: " + name.Name);
        Console.WriteLine("バージョン: " + ver.ToString());

        textVersion.Text = ver.ToString();

        // GetCustomAttributes(false) returns every attribute applied to the assembly, in no fixed
        // order. Each one is tested against five attribute types, and when a type is absent its
        // text block keeps whatever the XAML gave it.
        foreach (var attribute in assembly.GetCustomAttributes(false))
        {
            // AssemblyTitle からタイトル情報を取得
            var titleAttribute = attribute as AssemblyTitleAttribute;
            // The title attribute acts only as a trigger here. The text shown is the simple name
            // from GetName(), not the title string, so textAppName stays untouched when no
            // AssemblyTitle is present.
            if (titleAttribute != null)
            {
                Console.WriteLine("タイトル: " + titleAttribute.Title);
                textAppName.Text = name.Name;
            }

            // AssemblyDescription から説明情報を取得
            var descriptionAttribute = attribute as AssemblyDescriptionAttribute;
            if (descriptionAttribute != null)
            {
                // The description can be long, and it is shown as given with no trimming.
                textDescription.Text = descriptionAttribute.Description;
            }

            // AssemblyCompany から会社情報を取得
            var companyAttribute = attribute as AssemblyCompanyAttribute;
            if (companyAttribute != null)
            {
                textCompanyName.Text = companyAttribute.Company;
            }

            // AssemblyProduct から製品情報を取得
            var productAttribute = attribute as AssemblyProductAttribute;
            if (productAttribute != null)
            {
                // The product name goes only to the console; no control receives it.
                Console.WriteLine("製品: " + productAttribute.Product);
            }
        
            // AssemblyCopyright から著作者を取得
            var copyrightAttribute = attribute as AssemblyCopyrightAttribute;
            if (copyrightAttribute != null)
            {
                textAuthor.Text = copyrightAttribute.Copyright;
            }
        }

        // Only the exact string "0" selects these colors; any other value, including one that is
        // not "1", takes the else branch.
        if (Properties.Settings.Default.Theme == "0")
        {
            AppAboutWindow.Background = new SolidColorBrush(Colors.White);
            AppAboutWindow.Foreground = new SolidColorBrush(Colors.Black);

            AppGrid.Background = new SolidColorBrush(Colors.White);

            textAppName.Background = new SolidColorBrush(Colors.White);
            textAppName.Foreground = new SolidColorBrush(Colors.Black);

            textVersion.Background = new SolidColorBrush(Colors.White);
            textVersion.Foreground = new SolidColorBrush(Colors.Black);

            textAuthor.Background = new SolidColorBrush(Colors.White);
            textAuthor.Foreground = new SolidColorBrush(Colors.Black);

            textCompanyName.Background = new SolidColorBrush(Colors.White);
            textCompanyName.Foreground = new SolidColorBrush(Colors.Black);

            textDescription.Background = new SolidColorBrush(Colors.White);
            textDescription.Foreground = new SolidColorBrush(Colors.Black);
        }
        else
        {
            AppAboutWindow.Foreground = new SolidColorBrush(Colors.LightGray);
            // ColorConverter.ConvertFromString returns object, hence the cast to Color before each
            // brush is built.
            AppAboutWindow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));

            AppGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));

            textAppName.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            textAppName.Foreground = new SolidColorBrush(Colors.LightGray);

            textVersion.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            textVersion.Foreground = new SolidColorBrush(Colors.LightGray);

            textAuthor.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            textAuthor.Foreground = new SolidColorBrush(Colors.LightGray);

            textCompanyName.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            textCompanyName.Foreground = new SolidColorBrush(Colors.LightGray);

            textDescription.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            textDescription.Foreground = new SolidColorBrush(Colors.LightGray);
        }
    }

    /// <summary>
    /// アバウト画面を閉じるイベント
    /// アバウト画面を閉じる
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // Close returns control to whoever opened the window; from the main window that is a modal
        // ShowDialog call.
        Close();
    }
}
