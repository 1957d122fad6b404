/*
 * Lets the user pick the light or dark theme and stores the choice in the Theme setting. The
 * constructor colors the window for the current theme, fills the combo box with two ComboOption
 * entries whose Value is "0" or "1", and preselects the saved value. ApplyButton_Click writes the
 * selection back, saves the settings and closes the window. MainWindow reads Theme only in its
 * constructor, so a change reaches it only after the application restarts.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TextBox = System.Windows.Controls.TextBox;

namespace みまもりカム;

/// <summary>
/// コンボボックスの表示コントロールクラス
/// </summary>
public class ComboOption
{
    public string DisplayName { get; set; }
    /// <summary>
    /// Value holds the string stored in the Theme setting, "0" for ライト and "1" for ダーク.
    /// </summary>
    public string Value { get; set; }
    public object Background { get; internal set; }
    public SolidColorBrush Foreground { get; internal set; }
}

/// <summary>
/// Interaction logic for SettingsWindow.xaml
/// </summary>
public partial class SettingsWindow : Window
{
    // フィールドにコピー先のTextBoxを保持
    private readonly TextBox _textBox;

    /// <summary>
    /// 設定ウインドウのメインイベント
    /// </summary>
    /// <param name="textBox"></param>
    public SettingsWindow(TextBox textBox)
    {
        // This must run before ThemeComboBox and the other named elements are used.
        InitializeComponent();

        // コピー先のTextBoxをフィールドに保存
        _textBox = textBox;

        // The same check on Theme is repeated for the items and inside the container handler; all
        // three read the setting as it was saved.
        if (Properties.Settings.Default.Theme == "0")
        {
            AppSettingsWindow.Background = new SolidColorBrush(Colors.White);
            AppSettingsWindow.Foreground = new SolidColorBrush(Colors.Black);

            ThemeLabel.Background = new SolidColorBrush(Colors.White);
            ThemeLabel.Foreground = new SolidColorBrush(Colors.Black);

            ThemeComboBox.Background = new SolidColorBrush(Colors.White);
            ThemeComboBox.Foreground = new SolidColorBrush(Colors.Black);
        }
        else
        {
            AppSettingsWindow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            AppSettingsWindow.Foreground = new SolidColorBrush(Colors.LightGray);

            ThemeLabel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            ThemeLabel.Foreground = new SolidColorBrush(Colors.LightGray);

            ThemeComboBox.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            ThemeComboBox.Foreground = new SolidColorBrush(Colors.LightGray);
        }

        // Each option carries its own Foreground and Background brushes, and which pair it gets
        // depends on the saved theme.
        if (Properties.Settings.Default.Theme == "0")
            ThemeComboBox.ItemsSource = new ObservableCollection<ComboOption>
            {
                new()
                {
                    DisplayName = "ライト", Value = "0", Foreground = new SolidColorBrush(Colors.LightGray),
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"))
                },
                new()
                {
                    DisplayName = "ダーク", Value = "1", Foreground = new SolidColorBrush(Colors.LightGray),
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"))
                }
            };
        else
            ThemeComboBox.ItemsSource = new ObservableCollection<ComboOption>
            {
                new()
                {
                    DisplayName = "ライト", Value = "0", Foreground = new SolidColorBrush(Colors.Black),
                    Background = new SolidColorBrush(Colors.White)
                },
                new()
                {
                    DisplayName = "ダーク", Value = "1", Foreground = new SolidColorBrush(Colors.Black),
                    Background = new SolidColorBrush(Colors.White)
                }
            };

        // ドロップダウンリストの状態変更を監視して、ドロップダウントグルのテキスト色を更新
        ThemeComboBox.ItemContainerGenerator.StatusChanged += (sender, e) =>
        {
            // The handler can fire several times. It acts only once the generator reports
            // ContainersGenerated, because before that ContainerFromItem has no ComboBoxItem to
            // return.
            if (ThemeComboBox.ItemContainerGenerator.Status == System.Windows.Controls.Primitives
                    .GeneratorStatus.ContainersGenerated)
            {
                foreach (var item in ThemeComboBox.ItemsSource)
                {
                    // 各アイテムのコンテナに配色を設定
                    var comboBoxItem = (ComboBoxItem)ThemeComboBox.ItemContainerGenerator.ContainerFromItem(item);
                    // ContainerFromItem returns null for an item whose container does not exist
                    // yet, and such an item is skipped.
                    if (comboBoxItem != null)
                    {
                        // The setting is read again on each status change, but within this window
                        // it changes only in ApplyButton_Click, which then closes the window.
                        if (Properties.Settings.Default.Theme == "0")
                        {
                            comboBoxItem.Foreground = new SolidColorBrush(Colors.Black);
                            comboBoxItem.Background = new SolidColorBrush(Colors.White);
                        }
                        else
                        {
                            comboBoxItem.Foreground = new SolidColorBrush(Colors.LightGray);
                            comboBoxItem.Background =
                                new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
                        }
                    }
                }
            }
        };

        // This shows the currently saved theme as selected when the window opens.
        ThemeComboBox.SelectedValue = Properties.Settings.Default.Theme;
        ThemeComboBox.InvalidateVisual();
    }

    /// <summary>
    /// 設定ボタンを押したときのイベント
    /// 選択したテーマを保存する
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ApplyButton_Click(object sender, RoutedEventArgs e)
    {
        // With nothing selected, the old Theme is kept, but the settings are still saved and the
        // restart message is still shown.
        if (ThemeComboBox.SelectedItem != null)
            Properties.Settings.Default.Theme = ThemeComboBox.SelectedValue.ToString();
        Properties.Settings.Default.Save();
        MessageBox.Show("テーマを変更した場合、設定を反映させるために再起動してください！");

        // Close returns control to the ShowDialog call that opened this window.
        Close();
    }
}
