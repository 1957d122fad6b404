/*
 * Counts people in camera frames and shares the count over UDP. A 40 ms timer clones the latest
 * frame from img into a rolling buffer, or, after the record button, plays the buffer back through
 * img until it is empty and then resumes recording. A count blends the buffered frames into a
 * background, diffs the first frame against it, thresholds the result and tallies the changed
 * pixels. All state is static and comes from option.json, whose mode chooses between label output
 * and sending the count, with a relay rebroadcasting received datagrams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using OpenCvSharp;
using Point = OpenCvSharp.Point;
using Window = System.Windows.Window;

namespace みまもりカム;
/// <summary>
/// MainWindow.xaml の相互作用ロジック
/// </summary>
public partial class MainWindow : Window
{

    /// <summary>
    /// True while recording live frames; false while the timer replays the buffer.
    /// </summary>
    public static bool cameraMode = true;
    private DispatcherTimer timer;
    public static byte[] bytes = new byte[1024 * 512];
    public static List<Mat> mats = new List<Mat>();
    public static Mat img = new Mat();
    /// <summary>
    /// The buffer holds at most this many frames, about 0.56 s at the 40 ms tick, because the
    /// oldest is dropped once a 15th is added.
    /// </summary>
    public static int maxFrames = 14;

    public static int ipaddr;
    public static int port;
    public static Config config;
    public static int mode;
    public static byte[]? toSend;
    public static byte[]? toReceive;


    /// <summary>
    /// 人数カウントの準備。MainWindow のコンストラクターから呼ばれる
    /// </summary>
    private void InitializeCounter()
    {
        // LoadConfig returns null on any read or parse failure, so a broken option.json is also
        // overwritten with defaults.
        if (LoadConfig() == null)
        {
            // option.json が無いときは既定値で作成して読み直す
            ConfigClient(null);
            LoadConfig();
        }
        timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromMilliseconds(40);
        timer.Tick += (sender, e) =>
        {
            if (cameraMode)
            {
                // img はワーカーが渡した最新フレーム
                if (!img.Empty())
                {
                    // Cloned so the buffer owns its copy; the evicted oldest clone is disposed.
                    mats.Add(img.Clone());
                    if (mats.Count > maxFrames)
                    {
                        mats[0].Dispose();
                        mats.RemoveAt(0);
                    }
                }
            }
            else
            {
                if (mats.Count > 0)
                {
                    // Playback hands the buffered frames to img oldest first.
                    img = mats[0];
                    mats.RemoveAt(0);
                }
                else
                {
                    // Once the buffer is drained, recording resumes.
                    cameraMode = true;
                    LabelGetCount();
                }
            }

            if (img.Empty())
            {
                return; // まだフレームが無い
            }
            // Encoded as BMP so that WPF's BitmapFrame can decode it for the Image control.
            var stream = img.ToMemoryStream(".bmp");
            Image.Source = BitmapFrame.Create(stream);
        };
        timer.Start();
        // Mode 0 shows counts on the label; any other value starts the relay, which is not
        // awaited, so initialization continues.
        if (mode == 0)
        {
            LabelGetCount();
        }
        else
        {
            ServerStart();
        }
    }
    private void LabelRecordCount(object sender, RoutedEventArgs e)
    {
        // 再生でバッファが空になる前に数える
        LabelGetCount();
        cameraMode = false;
    }

    private void LabelGetCount()
    {
        // With an empty buffer, nothing is shown or sent.
        if (mats.Count == 0)
        {
            return;
        }
        var matAvg = BaseMat();
        var mat = new Mat(mats[0].Size(), MatType.CV_16UC3, new Scalar(0, 0, 0));
        Cv2.Absdiff(mats[0], matAvg, mat);
        Cv2.CvtColor(mat, mat, ColorConversionCodes.BGR2GRAY);
        // The Otsu type makes OpenCV choose the threshold from the histogram, so 128 is not used,
        // and every pixel ends as 0 or 255.
        Cv2.Threshold(mat, mat, 128, 255.0, ThresholdTypes.Otsu);
        mat.GetArray(out byte[] buff);
        var count = 0;
        foreach (var b in buff)
        {
            if (b != 0)
            {
                count++;
            }
        }
        // Integer division: 25,300 changed pixels give 25, and fewer than 1000 give 0.
        count = count / 1000;
        if (mode == 0)
        {
            this.label.Content = $"{count}人";
        }
        else
        {
            // Sent as four big-endian bytes; setUp is not awaited, so its reply is handled in the
            // background.
            toSend = intToBytes(count);
            setUp(toSend);
        }
    }

    private Mat BaseMat()
    {
        var matAvg = mats[0].Clone();
        for (var n = 0; n < mats.Count; n++)
        {
            // Each pass sets matAvg to mats[n]/N plus matAvg*(1-1/N); with N=2 it starts as m0,
            // stays m0, then becomes (m0+m1)/2.
            Cv2.AddWeighted(mats[n], (1.0 / mats.Count), matAvg, 1.0 - 1.0 / mats.Count, 0, matAvg);
        }
        return matAvg;
    }

    public static byte[] intToBytes(int value)
    {
        byte[] bytes = BitConverter.GetBytes(value);

        // リトルエンディアンの場合は逆順にする
        if (BitConverter.IsLittleEndian)
        {
            // A count of 1 becomes 00 00 00 01, in network byte order.
            Array.Reverse(bytes);
        }

        return bytes;
    }

    //server用
    public async Task ServerStart()
    {

        IPEndPoint? remoteIP = null;
        var sendIP = new IPEndPoint(IPAddress.Broadcast, port);

        // Both port values come from LoadConfig, so listening and rebroadcasting use the same
        // configured port.
        var listener = new UdpClient(config.port);

        UdpClient UDPclient = new UdpClient();
        UDPclient.EnableBroadcast = true;

        void ServerUDP()
        {
            while (true)
            {
                toReceive = listener.Receive(ref remoteIP);
                // 自分が送った一斉送信も届くので、送り直さない
                if (remoteIP.Port == (UDPclient.Client.LocalEndPoint as IPEndPoint)?.Port)
                {
                    continue;
                }
                if (toReceive.Length >= 0)
                {
                    UDPclient.Send(toReceive, toReceive.Length, sendIP);
                    System.Console.WriteLine(Encoding.ASCII.GetString(toReceive, 0, toReceive.Length));
                }
                else
                {
                    return;
                }
            }
        }
        // Receive blocks, so the loop runs on a pool thread and the UI thread stays free.
        await Task.Run(() => ServerUDP());



    }

    const string CONFIG_PATH = "option.json";

    /// <summary>
    /// args is ignored; the static settings are reset to the defaults and written.
    /// </summary>
    public void ConfigClient(string[] args)
    {
        Config config = new Config();
        JsonSerializerOptions options = new JsonSerializerOptions
        {

            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
            WriteIndented = true,
        };

        ipaddr = 255;
        port = 201;
        mode = 0;
        config.ipaddr = ipaddr;
        config.port = port;
        config.mode = mode;
        string jsonString = JsonSerializer.Serialize(config, options);


        using FileStream stream = new FileStream(CONFIG_PATH, FileMode.Create);
        using StreamWriter writer = new StreamWriter(stream);
        // The using declarations dispose the writer at method end, flushing the file before
        // InitializeCounter reads it again.
        writer.WriteLine(jsonString);

    }
    public Config? LoadConfig()
    {
        JsonSerializerOptions options = new JsonSerializerOptions
        {

            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
            ReadCommentHandling = JsonCommentHandling.Skip,
        };

        try
        {
            using FileStream openStream = new FileStream(CONFIG_PATH, FileMode.Open);
            // A file holding only null deserializes to null, and the next line then throws, which
            // the catch turns into a null return.
            config = JsonSerializer.Deserialize<Config>(openStream, options);
            ipaddr = config.ipaddr;
            port = config.port;
            mode = config.mode;
            return config;
        }
        catch (Exception)
        {
            return null;
        }



    }
    //client用
    const string HOST = "192.168.1.1";
    const int PORT = 201;


    /// <summary>
    /// Each call opens a new socket, sends to the fixed host, waits for one datagram and prints it
    /// as UTF-8.
    /// </summary>
    public static async Task setUp(byte[]? bytes)
    {

        var udpClient = new UdpClient();
        udpClient.Connect(HOST, PORT);
        await udpClient.SendAsync(bytes, bytes.Length);

        UdpReceiveResult receiveRes = await udpClient.ReceiveAsync();
        string receivedText = Encoding.UTF8.GetString(receiveRes.Buffer);
        Console.WriteLine(receivedText);
    }

}
