/*
 * A WPF wizard that turns a video file into an animated GIF in steps. Choosing a video stores its
 * path in the static Config and suggests a frame interval. One BackgroundWorker then saves a JPEG
 * thumbnail every interval into HomeDir, and a second loads those frames with Magick.NET, resizes
 * them, applies effects, reduces colours and writes the GIF. Config is the shared state: the UI
 * thread fills it before each RunWorkerAsync, and the worker threads only read it. Progress
 * reports unlock the wizard's buttons, and each page's Selected handler resets that page's
 * controls, so page 3 must run before extraction and page 4 before GIF creation.
 */
using AutoUpdaterDotNET;
using ImageMagick;
using MediaToolkit;
using MediaToolkit.Model;
using MediaToolkit.Options;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Util.Video2Gif.Core;
namespace Util.Video2Gif.Client
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Backing field for CurrentVisualStyle; holds a style name that OnVisualStyleChanged
        /// parses into a Syncfusion VisualStyles value.
        /// </summary>
        string currentVisualStyle;

        /// <summary>
        /// Every set, including setting the same name again, reapplies the skin through
        /// OnVisualStyleChanged.
        /// </summary>
        public string CurrentVisualStyle
        {
            get { return currentVisualStyle; }
            set
            {
                currentVisualStyle = value;
                this.OnVisualStyleChanged();
            }
        }

        public MainWindow()
        {
            InitializeComponent();
            // Only hooks the handler here; OnLoaded runs once the window is loaded and sets the
            // style and the first-page state.
            this.Loaded += OnLoaded;
            // A failing update check is ignored so that the window still opens.
            try
            {
                AutoUpdater.Start("https://syravo.net/downloads/giftyon/update.xml");
            }
            catch
            {
                // do nothing.
            }
        }

        /// <summary>
        /// Asks for the output path first, and does nothing if the dialog returns an empty name. It
        /// then locks the wizard, copies every option from the controls into Config on the UI
        /// thread, and starts a worker. The worker cannot read controls, so Config must be complete
        /// before RunWorkerAsync.
        /// </summary>
        private void BtnCreateGif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Config.GifFile = this.GetGifName();
                if (!string.IsNullOrEmpty(Config.GifFile))
                {

                    // The wizard stays locked until worker_Gif_ProgressChanged sees 100 or
                    // worker_RunWorkerCompleted reports an error.
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    btnCreateGif.IsEnabled = false;
                    lblCreateGifInfo.Visibility = Visibility.Visible;
                    sfWizzard.BackEnabled = false;
                    sfWizzard.NextEnabled = false;
                    sfWizzard.HelpVisible = false;
                    sfWizzard.UpdateLayout();

                    this.progressCreateGif.Visibility = Visibility.Visible;
                    this.progressCreateGif.IsEnabled = true;
                    this.progressCreateGif.IsIndeterminate = false;
                    this.progressCreateGif.Minimum = 0;
                    this.progressCreateGif.Maximum = 100;
                    // A value of 1 rather than 0 shows some progress before the first frame is
                    // reported.
                    this.progressCreateGif.Value = 1;
                    lblCreateGifInfo.Visibility = Visibility.Visible;

                    // IsChecked is a nullable bool, so an indeterminate (null) checkbox counts as
                    // off.
                    Config.OptionsLiquidRescale = this.chkLiquidRescale.IsChecked.HasValue && this.chkLiquidRescale.IsChecked.Value;
                    Config.OptionsGrayScale = this.chkGrayScale.IsChecked.HasValue && this.chkGrayScale.IsChecked.Value;
                    Config.OptionsSepia = this.chkSepia.IsChecked.HasValue && this.chkSepia.IsChecked.Value;
                    Config.OptionsBlur = this.chkBlur.IsChecked.HasValue && this.chkBlur.IsChecked.Value;
                    Config.OptionsNoise = this.chkNoise.IsChecked.HasValue && this.chkNoise.IsChecked.Value;
                    Config.OptionsCharcoal = this.chkCharcoal.IsChecked.HasValue && this.chkCharcoal.IsChecked.Value;
                    Config.OptionsOilPaint = this.chkOilPaint.IsChecked.HasValue && this.chkOilPaint.IsChecked.Value;
                    // Maps the colours index to a palette size: 1 gives 128, 2 gives 64, 3 gives
                    // 32, and 0, -1 (no selection) or any other index gives 256.
                    switch (cboColors.SelectedIndex)
                    {
                        case 1:
                            Config.NrOfColors = 128;
                            break;
                        case 2:
                            Config.NrOfColors = 64;
                            break;
                        case 3:
                            Config.NrOfColors = 32;
                            break;
                        default:
                            Config.NrOfColors = 256;
                            break;
                    }
                    // Maps the speed index to a multiplier on each frame's delay in
                    // worker_Gif_DoWork: index 0 gives 2.0 (twice the delay), 2 gives 0.5 (half),
                    // and any other index gives 1.0.
                    switch (cboSpeed.SelectedIndex)
                    {
                        case 0:
                            Config.OptionsSpeed = 2.0;
                            break;
                        case 2:
                            Config.OptionsSpeed = 0.5;
                            break;
                        default:
                            Config.OptionsSpeed = 1.0;
                            break;
                    }

                    // Entries look like "640 x 480": splitting on 'x' gives "640 " and " 480",
                    // which are trimmed and converted. With nothing selected, selectedResolution
                    // is null and the exception goes to the catch below.
                    string selectedResolution = this.cboGifResolution.SelectedItem as string;
                    string[] widthHeight = selectedResolution.Split('x');
                    Config.ResizeWidth = Convert.ToInt32(widthHeight[0].Trim());
                    Config.ResizeHeight = Convert.ToInt32(widthHeight[1].Trim());

                    // A new worker with fresh handlers is made on every click, so no handler is
                    // attached twice.
                    BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
                    worker.DoWork += this.worker_Gif_DoWork;
                    worker.ProgressChanged += this.worker_Gif_ProgressChanged;
                    worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
                    // worker_Gif_ProgressChanged only accepts completion when DurationTotalMS is
                    // above zero, so it is set before the worker starts.
                    Config.DurationTotalMS = Context.GetDurationTotalMS(Config.VideoFile);
                    worker.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Runs frame extraction on a worker. The extract worker reports the current position in
        /// milliseconds, not a percentage, so the bar's range is 0 to the video length in
        /// milliseconds.
        /// </summary>
        private void BtnExtractFrames_Click(object sender, RoutedEventArgs e)
        {
            progressExtractFrames.Visibility = Visibility.Visible;
            btnExtractFrames.IsEnabled = false;
            lblProgressExtractInfo.Visibility = Visibility.Visible;
            sfWizzard.BackEnabled = false;
            sfWizzard.NextEnabled = false;
            sfWizzard.HelpVisible = false;
            sfWizzard.UpdateLayout();
            this.Cursor = System.Windows.Input.Cursors.Wait;
            this.progressExtractFrames.IsEnabled = true;
            this.progressExtractFrames.IsIndeterminate = false;
            this.progressExtractFrames.Minimum = 0;
            // Set the maximum is the complete duration.
            this.progressExtractFrames.Maximum = Context.GetDurationTotalMS(Config.VideoFile);
            // Clears earlier temp files before new frames are written.
            Context.RemoveAllTempFiles();
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += this.worker_Extract_DoWork;
            worker.ProgressChanged += this.worker_Extract_ProgressChanged;
            worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
            // worker_Extract_ProgressChanged compares reported positions with this value to detect
            // the end.
            Config.DurationTotalMS = Context.GetDurationTotalMS(Config.VideoFile);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Picks the source video. On OK it stores the path, initialises Context, and shows the
        /// name and length. Videos shorter than 271 seconds unlock Next and preset the
        /// extraction-interval slider in milliseconds, from the length. For example, 20 s gives 250
        /// ms (80 frames), 60 s gives 1000 ms (60 frames) and 250 s gives 3000 ms (about 84
        /// frames).
        /// </summary>
        private void btnSelectVideo_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                AutoUpgradeEnabled = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Filter = "Video files (*.avi;*.wmv;*.mgp;*.mp4;*.mov;*.flv;*.swf)|*.avi;*.wmv;*.mpg;*.mp4;*.mov;*.flv;*.swf|All files (*.*)|*.*",
                FilterIndex = 0,
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                ShowHelp = false,
                Title = "Select the video file that you want to convert to GIF"
            };
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Config.VideoFile = openFileDialog.FileName;
                Context.Init(openFileDialog.FileName);
                lblVideoDuration.Content = $"Length: {Context.GetDurationTimeString(Config.VideoFile)}";
                lblVideoFileName.Content = $"File:       {Path.GetFileName(Config.VideoFile)}";
                lblVideoDuration.Visibility = Visibility.Visible;
                lblVideoFileName.Visibility = Visibility.Visible;
                lblVideoWarning.Visibility = Visibility.Hidden;
                // Convert.ToInt32 on a double rounds to the nearest whole number, so 23.6 s counts
                // as 24 and falls into the 500 ms band.
                int durationSeconds = Convert.ToInt32(Context.GetDurationTotalSeconds(Config.VideoFile));
                if (durationSeconds < 271)
                {
                    sfWizzard.NextEnabled = true;
                    if (durationSeconds < 24)
                    {
                        this.sfSliderExtractFrames.Value = 250;
                    }
                    else if (durationSeconds < 42)
                    {
                        this.sfSliderExtractFrames.Value = 500;
                    }
                    else if (durationSeconds < 87)
                    {
                        this.sfSliderExtractFrames.Value = 1000;
                    }
                    else if (durationSeconds < 101)
                    {
                        this.sfSliderExtractFrames.Value = 1250;
                    }
                    else if (durationSeconds < 121)
                    {
                        this.sfSliderExtractFrames.Value = 1500;
                    }
                    else if (durationSeconds < 161)
                    {
                        this.sfSliderExtractFrames.Value = 2000;
                    }
                    else if (durationSeconds < 181)
                    {
                        this.sfSliderExtractFrames.Value = 2250;
                    }
                    else if (durationSeconds < 201)
                    {
                        this.sfSliderExtractFrames.Value = 2500;
                    }
                    else
                    {
                        this.sfSliderExtractFrames.Value = 3000;
                    }
                }
                else
                {
                    lblVideoWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Grayscale and sepia cannot both be checked: checking one clears the other.
        /// </summary>
        private void ChkGrayScale_Checked(object sender, RoutedEventArgs e)
        {
            chkSepia.IsChecked = false;
        }

        /// <summary>
        /// Mirror of ChkGrayScale_Checked.
        /// </summary>
        private void ChkSepia_Checked(object sender, RoutedEventArgs e)
        {
            chkGrayScale.IsChecked = false;
        }

        /// <summary>
        /// Returns the chosen .gif path, or "" when the dialog is cancelled, which BtnCreateGif
        /// treats as "do nothing". OverwritePrompt asks before an existing file is replaced.
        /// </summary>
        private string GetGifName()
        {
            string retValue = "";
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Filter = "GIF files (*.gif)|*.gif|All files (*.*)|*.*",
                FilterIndex = 0,
                AddExtension = true,
                Title = "Create GIF file",
                CreatePrompt = false,
                DefaultExt = ".gif",
                OverwritePrompt = true,
                ValidateNames = true
            };
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                retValue = saveFileDialog.FileName;
            }
            return retValue;
        }

        /// <summary>
        /// Hides the video labels until a file is chosen.
        /// </summary>
        private void InitFirstTimeUI()
        {
            lblVideoDuration.Visibility = Visibility.Hidden;
            lblVideoFileName.Visibility = Visibility.Hidden;
            lblVideoWarning.Visibility = Visibility.Hidden;
            sfWizzard.NextEnabled = false; /// Force the user to select a video file first.
        }

        /// <summary>
        /// Zero-pads a frame number to the digit count of the expected number of frames, so that
        /// frame files sort by name in frame order. For example, 60 s at 250 ms gives 240 frames,
        /// which is 3 digits, so frame 7 becomes "007". A number already that wide or wider is
        /// returned as is.
        /// </summary>
        private string Normalize(int frameNr)
        {
            string retValue = "";
            // The number of digits in the frame count.
            int maxDigits = Convert.ToInt32((Context.GetDurationTotalSeconds(Config.VideoFile) * 1000) / Config.ExtractFrameEveryXMilliSeconds).ToString().Length;
            int currentDigits = frameNr.ToString().Length;
            if (currentDigits < maxDigits)
            {
                for (int i = 0; i < maxDigits - currentDigits; i++)
                {
                    retValue += "0";
                }
                retValue += frameNr.ToString();
            }
            else
            {
                retValue = frameNr.ToString();
            }
            return retValue;
        }

        /// <summary>
        /// Applies the default skin, calls HomeDir.GetPath (its value is discarded; only the call
        /// matters here) and then sets the first-page state.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.CurrentVisualStyle = "Blend";
            _ = HomeDir.GetPath();
            this.InitFirstTimeUI();
        }

        /// <summary>
        /// Parses CurrentVisualStyle into a Syncfusion style and applies it unless the result is
        /// Default.
        /// </summary>
        private void OnVisualStyleChanged()
        {
            Syncfusion.SfSkinManager.VisualStyles visualStyle = Syncfusion.SfSkinManager.VisualStyles.Blend;
            Enum.TryParse(CurrentVisualStyle, out visualStyle);
            if (visualStyle != Syncfusion.SfSkinManager.VisualStyles.Default)
            {
                // The application-wide flag is on only for this one SetVisualStyle call, then
                // turned off again.
                Syncfusion.SfSkinManager.SfSkinManager.ApplyStylesOnApplication = true;
                Syncfusion.SfSkinManager.SfSkinManager.SetVisualStyle(this, visualStyle);
                Syncfusion.SfSkinManager.SfSkinManager.ApplyStylesOnApplication = false;
            }
        }

        /// <summary>
        /// Opens the GIF's containing folder through the shell, and only once the file exists on
        /// disk.
        /// </summary>
        private void OpenFolderWithGif_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(Config.GifFile) && File.Exists(Config.GifFile))
            {
                System.Diagnostics.Process.Start(Path.GetDirectoryName(Config.GifFile));
            }
        }

        /// <summary>
        /// Forwards a touch to the mouse handler; passing null is fine because that handler never
        /// reads its event args.
        /// </summary>
        private void OpenFolderWithGif_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            this.OpenFolderWithGif_MouseDown(sender, null);
        }

        private bool isCanceled = true;
        /// <summary>
        /// Asks for confirmation. On Yes it deletes temp files and shuts down the whole
        /// application, not just the wizard.
        /// </summary>
        private void SfWizzard_Cancel(object sender, RoutedEventArgs e)
        {
            MessageBoxResult answer = System.Windows.MessageBox.Show(
                "Do you really want to cancel?" + Environment.NewLine +
                "This will terminate the application.",
                "Cancel", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
            {
                isCanceled = true;
                Context.RemoveAllTempFiles();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Runs when Finish is pressed on the last page. Cleanup failures are ignored so the folder
        /// can still open, and folder-open failures are ignored so the window still closes.
        /// </summary>
        private void SfWizzard_Finish(object sender, RoutedEventArgs e)
        {
            try
            {
                Context.RemoveAllTempFiles();
            }
            catch
            {
                // do nothing.
            }
            // Open the folder.
            try
            {
                if (!string.IsNullOrEmpty(Config.GifFile) && File.Exists(Config.GifFile))
                {
                    System.Diagnostics.Process.Start(Path.GetDirectoryName(Config.GifFile));
                }
            }
            catch
            {
                // do nothing.
            }
        }

        /// <summary>
        /// Opens the help page in the default browser.
        /// </summary>
        private void sfWizzard_Help(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://syravo.net/giftyon-video-2-gif");
        }

        /// <summary>
        /// Opens an upload web page in the default browser.
        /// </summary>
        private void UploadToGifty_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://giphy.com/upload");
        }

        /// <summary>
        /// Touch counterpart of UploadToGifty_MouseDown; the forwarded null args are never read.
        /// </summary>
        private void UploadToGifty_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            this.UploadToGifty_MouseDown(sender, null);

        }

        /// <summary>
        /// Number of the page last selected; -1 before any page has been selected.
        /// </summary>
        private int pageNr = -1;
        private void WizardPage1_Selected(object sender, RoutedEventArgs e)
        {
            pageNr = 1;
        }

        private void WizardPage2_Selected(object sender, RoutedEventArgs e)
        {
            pageNr = 2;
        }

        /// <summary>
        /// Copies the slider value into ExtractFrameEveryXMilliSeconds. The extract worker and
        /// Normalize both read it, so it is fixed here before the user can start extraction. Next
        /// stays off until extraction reports the end.
        /// </summary>
        private void WizardPage3_Selected(object sender, RoutedEventArgs e)
        {
            pageNr = 3;
            Config.ExtractFrameEveryXMilliSeconds = Convert.ToInt32(this.sfSliderExtractFrames.Value);
            this.btnExtractFrames.Visibility = Visibility.Visible;
            btnExtractFrames.IsEnabled = true;
            this.progressExtractFrames.IsEnabled = false;
            this.progressExtractFrames.Visibility = Visibility.Hidden;
            this.lblProgressExtractInfo.Visibility = Visibility.Hidden;
            sfWizzard.NextEnabled = false;
        }

        /// <summary>
        /// Rebuilds the resolution list on each visit. The native size comes first at index 0, then
        /// half and quarter size, each only if it is wider than 149 and taller than 110, then fixed
        /// presets. For example, 1920x1080 adds "960 x 540" and "480 x 270", and idx 2 selects the
        /// quarter size.
        /// </summary>
        private void wizardPage4_Selected(object sender, RoutedEventArgs e)
        {
            pageNr = 4;
            this.cboGifResolution.Items.Clear();
            // The stored form uses " x " so that every entry has the same format parsed in
            // BtnCreateGif.
            this.cboGifResolution.Items.Add(Context.GetResolutionSize(Config.VideoFile).Replace("x", " x "));
            string[] widthHeight = Context.GetResolutionSize(Config.VideoFile).Trim().Split('x');
            int w = Convert.ToInt32(widthHeight[0].Trim());
            int h = Convert.ToInt32(widthHeight[1].Trim());
            int halfWidth = w / 2;
            int quarterWidth = w / 4;
            int halfHeight = h / 2;
            int quarterHeight = h / 4;
            int idx = 0;
            if (halfWidth > 149 && halfHeight > 110)
            {
                this.cboGifResolution.Items.Add($"{halfWidth} x {halfHeight}");
                idx++;
            }
            if (quarterWidth > 149 && quarterHeight > 110)
            {
                this.cboGifResolution.Items.Add($"{quarterWidth} x {quarterHeight}");
                idx++;
            }
            this.cboGifResolution.Items.Add("640 x 480");
            this.cboGifResolution.Items.Add("640 x 400");
            this.cboGifResolution.Items.Add("640 x 380");
            this.cboGifResolution.Items.Add("512 x 384");
            this.cboGifResolution.Items.Add("512 x 320");
            this.cboGifResolution.Items.Add("512 x 300");
            this.cboGifResolution.Items.Add("426 x 320");
            this.cboGifResolution.Items.Add("426 x 266");
            this.cboGifResolution.Items.Add("426 x 248");
            this.cboGifResolution.Items.Add("320 x 256");
            this.cboGifResolution.Items.Add("320 x 200");
            this.cboGifResolution.Items.Add("320 x 180");
            this.cboSpeed.SelectedIndex = 1;
            // idx points at the last scaled entry added. With none, index 7 lands on "426 x 320"
            // (native size at 0, then six presets before it).
            this.cboGifResolution.SelectedIndex = idx > 0 ? idx : 7;
            // Speed index 1 means a delay multiplier of 1.0, and colours index 0 means 256
            // colours.
            this.cboColors.SelectedIndex = 0;
        }

        /// <summary>
        /// Resets the create step. Next stays off; worker_Gif_ProgressChanged moves the wizard on
        /// by itself once it sees 100.
        /// </summary>
        private void WizardPage5_Selected(object sender, RoutedEventArgs e)
        {
            sfWizzard.NextEnabled = false;
            sfWizzard.FinishVisible = false;
            sfWizzard.FinishEnabled = false;

            this.btnCreateGif.Visibility = Visibility.Visible;
            btnCreateGif.IsEnabled = true;
            this.progressCreateGif.Visibility = Visibility.Hidden;
            this.progressCreateGif.IsEnabled = false;
            lblCreateGifInfo.Visibility = Visibility.Hidden;
            pageNr = 5;
        }

        /// <summary>
        /// Last page: only Finish is offered, and it closes the window, which raises
        /// SfWizzard_Finish.
        /// </summary>
        private void WizardPage6_Selected(object sender, RoutedEventArgs e)
        {
            pageNr = 6;
            this.sfWizzard.FinishButtonClosesWindow = true;
            this.sfWizzard.FinishEnabled = true;
            this.sfWizzard.FinishVisible = true;
            this.sfWizzard.NextEnabled = false;
            this.sfWizzard.NextVisible = false;
        }

        /// <summary>
        /// Runs on the worker thread. It reads the duration with MediaToolkit, then seeks every
        /// ExtractFrameEveryXMilliSeconds and saves one JPEG per step as img_ plus a padded number
        /// in HomeDir. For example, a 10,000 ms video at 1000 ms writes frames at 0 through 9000
        /// (10 files).
        /// </summary>
        private void worker_Extract_DoWork(object sender, DoWorkEventArgs e)
        {
            int nr = 0;
            int ms = 0;
            MediaFile media = new MediaFile { Filename = Config.VideoFile };
            Engine engine = new Engine();
            engine.GetMetadata(media);
            while (ms < media.Metadata.Duration.TotalMilliseconds)
            {
                var options = new ConversionOptions { Seek = TimeSpan.FromMilliseconds(ms) };
                var outputFile = new MediaFile { Filename = $"{HomeDir.GetPath()}\\img_{Normalize(nr)}.jpeg" };
                engine.GetThumbnail(media, outputFile, options);
                ms += Config.ExtractFrameEveryXMilliSeconds;
                nr++;
                // Report progress back to parent thread.
                (sender as BackgroundWorker).ReportProgress(ms);
            }
            engine.Dispose();
        }

        /// <summary>
        /// Runs on the UI thread, since the worker was started from it, so controls can be updated
        /// here.
        /// </summary>
        private void worker_Extract_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage holds milliseconds here, matching the bar's Maximum set in
            // BtnExtractFrames.
            this.progressExtractFrames.Value = e.ProgressPercentage;
            // Completion is detected from the reported position reaching the duration in ms, held
            // in DurationTotalMS. A report that only comes within 1 ms of it also counts.
            if (Config.DurationTotalMS > 0 && e.ProgressPercentage >= Config.DurationTotalMS - 1)
            {
                sfWizzard.BackEnabled = true;
                sfWizzard.BackVisible = true;
                sfWizzard.NextEnabled = true;
                sfWizzard.NextVisible = true;
                sfWizzard.HelpVisible = true;
                progressExtractFrames.IsEnabled = false;
                btnExtractFrames.Visibility = Visibility.Hidden;
                this.lblProgressExtractInfo.Text = "done";
                sfWizzard.UpdateLayout();
                this.UpdateLayout();
                sfWizzard.Focus();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Runs on the worker thread. It loads every img_*.jpeg in HomeDir in name order, sets each
        /// frame's delay, resizes it and applies the chosen effects, then reduces colours,
        /// optimises and writes Config.GifFile. Progress runs from about 1 to 71 across the frames,
        /// then 76, 90 and 100.
        /// </summary>
        private void worker_Gif_DoWork(object sender, DoWorkEventArgs e)
        {
            MagickImageCollection images = new MagickImageCollection();
            try
            {
                var dirInfo = new DirectoryInfo(HomeDir.GetPath());
                var files = dirInfo.GetFiles("img_*.jpeg");
                // Each frame advances progress by an equal share of 70. For example, 35 frames
                // gives 2 each, so reports are 1, 3, 5 ... 69. With no files, the value is never
                // used because of the check below.
                var slice = 70.0 / files.Length;
                double cntr = 1;
                if (files.Length > 0)
                {
                    // Ordering by name gives frame order only because Normalize zero-pads the
                    // numbers ("010" after "009"). The foreach reads the results one at a time.
                    var sorted = from f in files.AsParallel().AsOrdered()
                                 orderby f.Name
                                 select f;
                    foreach (var file in sorted)
                    {
                        images.Add(file.FullName);
                        int idx = images.Count - 1;
                        // GIF delays are in hundredths of a second, so the interval is divided by
                        // 10 (integer division) and then scaled by speed. For example, 500 ms
                        // gives 50, which becomes 100 at speed 2.0 and 25 at 0.5.
                        images[idx].AnimationDelay = (uint)Convert.ToInt32((Config.ExtractFrameEveryXMilliSeconds / 10) * Config.OptionsSpeed);
                        images[idx].Label = file.FullName;
                        // Liquid rescale (seam carving) changes the size by removing low-detail
                        // pixels instead of scaling the whole image.
                        if (Config.OptionsLiquidRescale)
                        {
                            images[idx].LiquidRescale((uint)Config.ResizeWidth, (uint)Config.ResizeHeight);
                        }
                        else
                        {
                            images[idx].Resize((uint)Config.ResizeWidth, (uint)Config.ResizeHeight);
                        }
                        // Effects are applied in this fixed order: sepia, grayscale, blur, noise,
                        // charcoal, oil paint.
                        if (Config.OptionsSepia)
                        {
                            images[idx].SepiaTone();
                        }
                        if (Config.OptionsGrayScale)
                        {
                            images[idx].Grayscale();
                        }
                        if (Config.OptionsBlur)
                        {
                            images[idx].AdaptiveBlur();
                        }
                        if (Config.OptionsNoise)
                        {
                            images[idx].AddNoise(NoiseType.Impulse);
                        }
                        if (Config.OptionsCharcoal)
                        {
                            images[idx].Charcoal();
                        }
                        if (Config.OptionsOilPaint)
                        {
                            images[idx].OilPaint();
                        }
                        (sender as BackgroundWorker).ReportProgress(Convert.ToInt32(cntr));
                        cntr+=slice;
                    }
                    // Quantizes the whole collection down to Config.NrOfColors, from 32 to 256.
                    var settings = new QuantizeSettings();
                    settings.Colors = (uint)Config.NrOfColors;
                    images.Quantize(settings);
                    (sender as BackgroundWorker).ReportProgress(76);
                    // OptimizePlus runs after quantizing, on the frames in their reduced colours.
                    images.OptimizePlus();
                    (sender as BackgroundWorker).ReportProgress(90);
                    // The format written comes from the .gif extension of the chosen path.
                    images.Write(Config.GifFile);
                }
                (sender as BackgroundWorker).ReportProgress(100);
            }
            // A failure reaches worker_RunWorkerCompleted without progress 100, so the wizard
            // does not move on as if the GIF had been written.
            finally
            {
                // Frees the loaded frames whether or not writing succeeded; an exception still
                // reaches worker_RunWorkerCompleted as e.Error.
                images.Dispose();
            }
        }

        /// <summary>
        /// Only an exact report of 100 counts as done. It then unlocks the wizard and moves
        /// straight to the final page with MoveNext.
        /// </summary>
        private void worker_Gif_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progressCreateGif.Value = e.ProgressPercentage;
            if (Config.DurationTotalMS > 0 && e.ProgressPercentage == 100 )
            {
                sfWizzard.BackEnabled = true;
                sfWizzard.BackVisible = true;
                sfWizzard.NextEnabled = true;
                sfWizzard.NextVisible = true;
                sfWizzard.HelpVisible = true;
                progressCreateGif.IsEnabled = false;
                btnCreateGif.Visibility = Visibility.Hidden;
                this.lblCreateGifInfo.Text = "done";
                sfWizzard.UpdateLayout();
                this.UpdateLayout();
                sfWizzard.Focus();
                sfWizzard.MoveNext();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shows why an extraction or GIF failed, and gives the wizard back so the step can be
        /// taken again or left.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A run without an error needs nothing here, since the progress handlers have already
            // restored the UI. Next stays disabled after an error, so the step must be run again
            // to go on.
            if (e.Error != null)
            {
                sfWizzard.BackEnabled = true;
                sfWizzard.HelpVisible = true;
                btnExtractFrames.IsEnabled = true;
                btnCreateGif.IsEnabled = true;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                System.Windows.MessageBox.Show(e.Error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
