/*
 * Runs a camera preview. The constructor opens the device given by the saved CamId and starts a
 * BackgroundWorker whose loop reads frames, resizes them to the saved resolution, and hands each
 * one to the UI thread for display and an FPS count. The worker and the UI share bitmapImage, the
 * latest frame as a GDI+ Bitmap, which the save handler copies into a file. The loop runs while
 * the volatile isWorking flag is true; the Closing handler clears it after storing the window
 * position. Menu handlers open the settings, privacy policy and about dialogs modally.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Window = System.Windows.Window;

// OpenCVのラッパークラス：OpenCvSharp 

namespace みまもりカム;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// worker_DoWork runs on a thread-pool thread, so every UI access from it goes through
    /// Dispatcher.Invoke.
    /// </summary>
    private readonly BackgroundWorker worker = new BackgroundWorker();
    private VideoCapture cap; // カメラキャプチャ
    /// <summary>
    /// The worker replaces this field once per frame, and the Bitmap it replaces is disposed inside
    /// the UI callback.
    /// </summary>
    private Bitmap bitmapImage; // 取り込んだイメージを格納
    /// <summary>
    /// After the loop starts, fpsWatch and frameCount are touched only inside the Dispatcher
    /// callback, so they count frames actually delivered to the UI thread.
    /// </summary>
    private Stopwatch fpsWatch = new();
    private int frameCount;
    /// <summary>
    /// The worker reads this flag on every pass and the UI thread clears it; volatile makes the
    /// loop see the cleared value.
    /// </summary>
    private volatile bool isWorking;

    /// <summary>
    /// GetHbitmap creates an unmanaged GDI handle for each conversion, and it must be released with
    /// DeleteObject or one GDI object leaks per frame.
    /// </summary>
    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DeleteObject(IntPtr hObject);


    /// <summary>
    /// メインウィンドウのメインイベント
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();

        // Restores the position that AppWindow_Closing saved; the defaults put the window at 0,0.
        Left = Properties.Settings.Default.Left;
        Top = Properties.Settings.Default.Top;

        if (Properties.Settings.Default.Theme == "0")
        {
            Menu.Background = new SolidColorBrush(Colors.White);
            Menu.Foreground = new SolidColorBrush(Colors.Black);

            AppWindow.Background = new SolidColorBrush(Colors.White);
            AppWindow.Foreground = new SolidColorBrush(Colors.Black);

            MenuItemHeader.Background = new SolidColorBrush(Colors.White);
            MenuItemHeader.Foreground = new SolidColorBrush(Colors.Black);

            label.Foreground = new SolidColorBrush(Colors.Black);
        }
        else
        {
            Menu.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            Menu.Foreground = new SolidColorBrush(Colors.LightGray);

            AppWindow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            AppWindow.Foreground = new SolidColorBrush(Colors.LightGray);

            MenuItemHeader.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E1E1E"));
            MenuItemHeader.Foreground = new SolidColorBrush(Colors.LightGray);

            label.Foreground = new SolidColorBrush(Colors.LightGray);
        }

        // The result of openCam is ignored. If the device does not open, each pass of the worker
        // loop skips reading and only sleeps.
        openCam(ref cap, Properties.Settings.Default.CamId);

        worker.DoWork += worker_DoWork;

        // カメラの処理開始
        if (!worker.IsBusy)
        {
            // isWorking must be set before RunWorkerAsync, or the loop could see false on its
            // first check and exit.
            isWorking = true;
            worker.RunWorkerAsync();
            fpsWatch.Start();
            frameCount = 0;
        }

        // 人数カウント（MainWindow.PeopleCounter.cs）
        InitializeCounter();
    }

    /// <summary>
    /// カメラを開く処理
    /// </summary>
    /// <param name="cap"></param>
    /// <param name="cam_id"></param>
    /// <returns></returns>
    private bool openCam(ref VideoCapture cap, int cam_id)
    {
        // The ref parameter makes this assignment replace the caller's field. VideoCapture(int)
        // opens the device with that index, for example 0 for the default CamId.
        cap = new VideoCapture(cam_id);
        return cap.IsOpened();
    }


    // * バックグラウンドワーカー処理
    private void worker_DoWork(object sender, DoWorkEventArgs e)
    {
        // The resolution is read once when the loop starts, so the Mat size and the resize target
        // stay fixed until the worker runs again.
        var height = Properties.Settings.Default.ResolutionHeight;
        var width = Properties.Settings.Default.ResolutionWidth;

        // A single Mat is reused for every frame; cap.Read overwrites its contents and can
        // reallocate it to the camera's own frame size.
        var mat = new Mat(height, width, MatType.CV_8UC3); // 設定の解像度で作成

        while (isWorking)
        {
            if (cap.IsOpened())
            {
                cap.Read(mat);
                // An empty Mat means no frame was read on this pass, so the pass only sleeps.
                if (!mat.Empty())
                {
                    // 設定の解像度にサイズ変更
                    Cv2.Resize(mat, mat, new OpenCvSharp.Size(width, height), 0, 0, InterpolationFlags.Linear);

                    try
                    {
                        // The old Bitmap is captured before the field is overwritten, so the
                        // callback disposes exactly the frame that was replaced.
                        var previous = bitmapImage;
                        bitmapImage = mat.ToBitmap(); // System.Drawing.Bitmap
                        // Invoke blocks the worker until the UI thread finishes the callback, so
                        // the next Read cannot overwrite mat while it is being copied.
                        Dispatcher.Invoke(() =>
                        {
                            // Freed on the UI thread, where SaveImage_Click copies the field.
                            previous?.Dispose();
                            // While the counter replays its frames, the timer shows them instead.
                            if (cameraMode)
                            {
                                // Hands the frame to the counter's timer, which also runs on the UI thread.
                                mat.CopyTo(img);
                                Image.Source = BitmapImage2BitmapSource(bitmapImage); // 表示用 BitmapSource
                            }

                            // The Image element is resized to the current settings on every frame,
                            // which is 320×240 with the defaults.
                            Image.Height = Properties.Settings.Default.ResolutionHeight;
                            Image.Width = Properties.Settings.Default.ResolutionWidth;

                            frameCount++;
                            // The count covers a window of at least one second. For example, 28
                            // frames counted by the time 1000 ms have elapsed shows "FPS: 28", and
                            // then counting restarts from zero.
                            if (fpsWatch.ElapsedMilliseconds >= 1000)
                            {
                                // FPS を表示する
                                FpsText.Text = $"FPS: {frameCount}";
                                frameCount = 0;
                                fpsWatch.Restart();
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // A failure during conversion or display appears in a message box, and the
                        // loop then continues with the next frame.
                        Dispatcher.Invoke(() => { MessageBox.Show("エラー: " + ex.Message); });
                    }
                }
            }

            // 低負荷のため、少し待機
            Thread.Sleep(30);
        }
    }

    /// <summary>
    /// System.Drawing.Bitmap を BitmapSource に変換して表示用にする
    /// </summary>
    /// <param name="original"></param>
    /// <returns></returns>
    private ImageSource BitmapImage2BitmapSource(Bitmap original)
    {
        // GetHbitmap returns an unmanaged HBITMAP, and the finally block frees it even when the
        // conversion throws.
        var hBitmap = original.GetHbitmap();
        try
        {
            // The pixels are copied into a WPF BitmapSource, so the handle can be deleted right
            // afterwards; Int32Rect.Empty takes the whole bitmap.
            return Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions()
            );
        }
        finally
        {
            DeleteObject(hBitmap);
        }
    }

    public BitmapSource BitmapImage2BitmapSource(BitmapImage original)
    {
        // A BitmapImage is already a BitmapSource, so this overload returns its argument
        // unchanged.
        return original;
    }

    /// <summary>
    /// 現在のフレームを画像ファイルとして保存
    /// </summary>
    private void SaveImage_Click(object sender, RoutedEventArgs e)
    {
        // The field stays null until the worker has delivered its first frame.
        if (bitmapImage == null)
        {
            MessageBox.Show("保存する画像がありません。");
            return;
        }

        var saveFileDialog = new SaveFileDialog
        {
            Filter = "PNG画像 (*.png)|*.png|JPEG画像 (*.jpg)|*.jpg|BMP画像 (*.bmp)|*.bmp",
            Title = "画像の保存",
            FileName = "capture.png"
        };

        // ShowDialog returns true only when the user confirms a file name; cancelling leaves
        // nothing saved.
        if (saveFileDialog.ShowDialog() == true)
            try
            {
                // The handler saves a copy of the current frame, so the worker can replace the
                // field while the file is written.
                using (var img = new Bitmap(bitmapImage))
                {
                    // ファイル拡張子に応じて保存形式を決定
                    var format = System.Drawing.Imaging.ImageFormat.Png;
                    // EndsWith here is case-sensitive, so a name such as "a.JPG" falls through to
                    // PNG; any name that does not end in ".jpg" or ".bmp" is saved as PNG.
                    if (saveFileDialog.FileName.EndsWith(".jpg"))
                        format = System.Drawing.Imaging.ImageFormat.Jpeg;
                    else if (saveFileDialog.FileName.EndsWith(".bmp"))
                        format = System.Drawing.Imaging.ImageFormat.Bmp;

                    img.Save(saveFileDialog.FileName, format);
                }

                MessageBox.Show("保存しました: " + saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存中にエラーが発生しました: " + ex.Message);
            }
    }

    /// <summary>
    /// 設定画面を開く処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SettingsButton_Click(object sender, RoutedEventArgs e)
    {
        // The settings window opens modally, and a theme chosen there reaches this window only
        // through its constructor after a restart.
        new SettingsWindow(new System.Windows.Controls.TextBox()).ShowDialog();
    }

    /// <summary>
    /// プライバシーポリシーウインドウを開くイベント
    /// プライバシーポリシーウインドウを開く
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PrivacyPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        new PrivacyPolicyWindow().ShowDialog();
    }

    /// <summary>
    /// アバウト画面を表示する処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void VersionInfoButton_Click(object sender, RoutedEventArgs e)
    {
        // アバウト画面を表示
        var aboutWindow = new AboutWindow();
        // Owner ties the dialog to this window while it is open.
        aboutWindow.Owner = this; // 親ウインドウを設定
        aboutWindow.ShowDialog(); // モーダル表示
    }

    /// <summary>
    /// Stores the window position and ends the worker loop when the window closes, by its close
    /// button or by 終了.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AppWindow_Closing(object sender, CancelEventArgs e)
    {
        // The position is saved here so the constructor can restore it on the next start.
        Properties.Settings.Default.Left = Left;
        Properties.Settings.Default.Top = Top;
        Properties.Settings.Default.Save();
        // The worker leaves its loop at its next check of the flag, so it can finish the pass it
        // is in.
        isWorking = false;
    }

    /// <summary>
    /// アプリ終了処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExitButton_Click(object sender, RoutedEventArgs e)
    {
        // This ends the whole application, not just this window.
        Application.Current.Shutdown();
    }
}
