/*
 * Shows live fan speed and per-sensor temperature bars for a supported Mac from a window that
 * lives in the system tray. The constructor starts a background update check, gets the machine
 * from the controller, reports it once if the config says it is not yet validated, and starts a
 * 5-second timer only for a supported model. Window_Initialized must create the tray icon before
 * Window_Loaded makes it visible; Window_Loaded then hides the window, does a first reading and
 * builds the device legend. Each tick clears the shared info dictionary, has the controller refill
 * it, and redraws the speed gauge and bars from it. Keys containing a comma are sensors, and their
 * order in the dictionary picks the color, so legend and bars line up. Closing only hides the
 * window until Quit in the tray menu sets quitRequested.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Core.Computer;
using Core.Hardware.Battery;
using Core.Software;
using System.Windows.Input;
using iFanAutoControl.Updater;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using Winform = System.Windows.Forms;

namespace iFanAutoControl
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Filled by the background update check; its URL is opened from the download image.
        /// </summary>
        private UpdateSotware updater;
        /// <summary>
        /// Holds the machine; Control writes readings into the info dictionary and can be given a
        /// fixed RPM.
        /// </summary>
        private TemperatureControler controler;
        /// <summary>
        /// One start-info and process object are reused for every browser launch; each handler
        /// overwrites FileName before calling Start.
        /// </summary>
        private ProcessStartInfo browserStartInfo;
        private Process browserProcess;
        /// <summary>
        /// Only created for a supported model, so an unsupported machine never refreshes.
        /// </summary>
        private Winform.Timer timer;
        private Winform.NotifyIcon notifyIcon;
        /// <summary>
        /// Shared by Window_Loaded, Timer_Tick, AddDevices and DrawBars. Keys with a comma are
        /// sensors; other keys such as "Fans RPM AVG" and "Tendency" are summary values.
        /// </summary>
        private Dictionary<String, float> info;
        private BackgroundWorker updaterWorker;
        /// <summary>
        /// Direction code for the gauge arrows: 0 is down, 1 is up, anything else shows none.
        /// Starting at 2 keeps both arrows hidden until a reading supplies a value.
        /// </summary>
        float tendency = 2;
        /// <summary>
        /// Tells a real quit apart from the close button, which OnClosing turns into a hide.
        /// </summary>
        private bool quitRequested;

        public MainWindow()
        {
			InitializeComponent();

            
            // Runs the update check off the UI thread; the completed handler runs back on the UI
            // thread, so it can change controls.
            this.updaterWorker = new BackgroundWorker();
            this.updaterWorker.DoWork += new DoWorkEventHandler(updaterWorker_DoWork);
            this.updaterWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updaterWorker_RunWorkerCompleted);
            this.updaterWorker.RunWorkerAsync();

			// Becomes the average fan maximum; two fans with Max 6000 and 6200 give 6100.
			float MaxSpeedAux = 0f;
			this.browserStartInfo = new ProcessStartInfo();
			this.browserProcess = new Process();
			this.info = new Dictionary<String, float>();
			this.controler = new TemperatureControler();

			Core.Computer.MacComputer pc = this.controler.GetPC();

			// Case-insensitive, so "False" also matches. Success stores "true", so the report goes
			// out only once; a failed send is retried on the next start.
			if (String.Compare(this.GetConfiguration("Validated"), "false", true) == 0)
			{
				Updater.InformationSender informationSender = new InformationSender();
				if (informationSender.SendInformation(pc))
				{
					this.UpdateConfigurationKey("Validated", "true");
				}
			}

			if (pc.IsValidModel())
			{
                txtModel.Content = pc.Model.Name;
                
				foreach (Core.Hardware.Fan.Fan fan in pc.Fans)
				{
					MaxSpeedAux += fan.Max;
				}
				MaxSpeedAux /= pc.Fans.Count;
				// The label is the only place the maximum is kept; Timer_Tick parses it back with
				// ToSingle and ToInt32 for the gauge scale.
				this.MaxSpeed.Content = MaxSpeedAux.ToString();

				this.MinSpeed.Content = 0;

				//Timer
				this.timer = new Winform.Timer();
				this.timer.Tick += new EventHandler(Timer_Tick);
				this.timer.Interval = 5 * 1000; // 5 seconds
				this.timer.Start();
			}
			else
			{
				// No timer is created on this path, so the window only ever shows the message and
				// the model name.
				this.SupportMessage.Visibility = Visibility.Visible;
                txtModel.Content = pc.Model.Name;
				
				// A Mac of an unsupported model gets the first message; any other manufacturer
				// gets the second.
				if (pc.IsValidManufacturer())
				{
					this.CompatibilityMessage.Text = "Sorry, This app does not support this Mac model!";
				}
				else
				{
					this.CompatibilityMessage.Text = "Sorry, This app works with Mac computers only!";
				}
			}

			//Set Temperature radio button
			this.ReadTemperatureScale();

        }

        /// <summary>
        /// Result is null when no newer version was found or the check failed, and then the window
        /// is left unchanged.
        /// </summary>
        void updaterWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
				this.updater = (UpdateSotware)e.Result;
				if (updater.URL != null)
				{
					ConnectionLabel.Text = "New Version Avaible";
					// Color index 1 is red, marking the status bar for the update notice.
					ConnectionBar.Fill = new SolidColorBrush(GetColorByNumber(1));
					
					// The bug and home links give way so the download image takes their place.
					BugImage.Visibility = Visibility.Hidden;
					BugLink.Visibility = Visibility.Hidden;

					HomeImage.Visibility = Visibility.Hidden;
					HomeLink.Visibility = Visibility.Hidden;
					
					DownloadImage.Visibility = Visibility.Visible;
				}
            }
        }

        /// <summary>
        /// Runs on the worker thread; the updater is handed back through e.Result only when it
        /// reports a newer version.
        /// </summary>
        void updaterWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.updater = new UpdateSotware();
            if (this.updater.HasNewVersion())
            {
                e.Result = this.updater;
            }
            else
            {
                e.Result = null;
            } 
        }

        /// <summary>
        /// Anything other than exactly "C", including a missing key, selects Fahrenheit.
        /// </summary>
        private void ReadTemperatureScale()
        {
            if (this.GetConfiguration("TemperatureScale") == "C") {
                this.CelsiusRadioButton.IsChecked = true;
            }
            else
            {
                this.FahrenheitRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// The tray icon gets a single Quit item and stays invisible until Window_Loaded turns it
        /// on.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            Winform.ToolStripMenuItem item = new Winform.ToolStripMenuItem();
            item.Name = "Quit this Application";
            item.Text = "Quit";
            item.Click += new EventHandler(this.contextMenuQuit_Click);

            Winform.ContextMenuStrip contextMenuStrip = new Winform.ContextMenuStrip();
            contextMenuStrip.Items.Add(item);

            this.notifyIcon = new Winform.NotifyIcon();
            this.notifyIcon.Click += new EventHandler(this.NotifyIcon_Click);
            this.notifyIcon.ContextMenuStrip = contextMenuStrip;

            this.notifyIcon.Icon = Properties.Resources.iFanAutoControl;
        }

        /// <summary>
        /// quitRequested must be set before Close so OnClosing lets the window close; disposing
        /// removes the icon from the tray.
        /// </summary>
        void contextMenuQuit_Click(object sender, EventArgs e)
        {
            this.quitRequested = true;
            this.notifyIcon.Dispose();
            base.Close();
        }

        /// <summary>
        /// Toggles the window, keeping its taskbar entry in step with its visibility.
        /// </summary>
        void NotifyIcon_Click(object sender, EventArgs e)
        {
            if (this.Visibility == Visibility.Hidden)
            {
                this.Show();
                this.ShowInTaskbar = true;
            }
            else
            {
                this.Hide();
                this.ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// The window starts hidden, reachable from the tray icon.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Hide();
            this.notifyIcon.Visible = true;

            // Get Info
            Core.Computer.MacComputer pc = this.controler.GetPC();
            // Is valid Model?
            if (pc.IsValidModel())
            {
                // The legend is built only here from this first reading and is not rebuilt on
                // ticks.
                this.controler.Control(ref this.info);
                this.AddDevices(this.info);
            }
        }

        protected void Timer_Tick(object sender, EventArgs e)
        {
            // Clear all
            this.info.Clear();

            // Fix read error 
            this.controler.GetPC().Battery.ReadSensor();
            // The battery is read just before the check so the status reflects this tick.
            if (this.controler.GetPC().Battery.BatteryStatus == BatteryStatus.Unknow)
            {
                // When the battery state reads as unknown, the fans are held at 3000 RPM.
                this.controler.Control(ref this.info, 3000);
            }
            else
            {
                // Clearing above means only this tick's readings are drawn.
                this.controler.Control(ref this.info);
            }

            // get te tendency v by ref
            if (this.info.ContainsKey("Tendency"))
            {
                // When the key is absent the previous tick's direction stays in use.
                this.tendency = this.info["Tendency"];
            }

            // Tendency
            this.DrawTendence(this.info["Fans RPM AVG"], System.Convert.ToInt32(System.Convert.ToSingle(this.MaxSpeed.Content)), this.tendency);

            // Graph Temperature and percent
            this.DrawBars(this.info);
        }

        /// <summary>
        /// Hides rather than closes, so the timer keeps updating in the background.
        /// </summary>
        private void CloseWindows(object sender, RoutedEventArgs e)
        {
			if (this.Visibility == Visibility.Visible)
			{
				this.Visibility = Visibility.Hidden;
			}
        }

        /// <summary>
        /// Scales rpm against maxSpeed onto a 53.309-pixel gauge: 3050 of 6100 is 50 percent, a
        /// height of about 26.65.
        /// </summary>
        private void DrawTendence(float rpm, int maxSpeed, float tendency)
        {
            double maxHeight = 53.309;
            double percent = rpm * 100 / maxSpeed;
            double calc = percent * maxHeight / 100;

            this.RPMRectangleSpeed.Height = calc;

            // The cast drops the fraction, so 3050.9 shows as 3050.
            this.ActualSpeed.Content = (int)rpm;

            if (tendency == 0) // DOWN 
            {
                this.DecreaseRectangle.Visibility = System.Windows.Visibility.Visible;
                this.IncreaseRectangle.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (tendency == 1) // UP
            {
                this.DecreaseRectangle.Visibility = System.Windows.Visibility.Hidden;
                this.IncreaseRectangle.Visibility = System.Windows.Visibility.Visible;
            }
            else // STAY
            {
                this.DecreaseRectangle.Visibility = System.Windows.Visibility.Hidden;
                this.IncreaseRectangle.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Adds one legend entry per key containing a comma, using the text after the first comma;
        /// a key "a,b" shows "b". i only counts sensor keys, so entry n gets the same color as bar
        /// n in DrawBars.
        /// </summary>
        private void AddDevices(Dictionary<String, float> info)
        {
            this.Devices.Children.Clear();

            int i = 0;
            foreach (KeyValuePair<String, float> pair in info)
            {
                String[] aux = pair.Key.Split(',');

                if (aux.Length > 1)
                {
                    this.Devices.Children.Add(this.GetDeviceElement(aux[1], i));
                    i++;
                }
            }
        }

        /// <summary>
        /// Each sensor value is scaled against 105 degrees onto a 275-pixel bar, and each row sits
        /// 25 pixels below the last. For 52.5 degrees, percent is 50 and the bar is 137.5 pixels.
        /// </summary>
        private void DrawBars(Dictionary<String, float> info)
        {
            int i = 0, top = 0;
            double maxLenght = 275;
            double maxTemperature = 105;

            double percent = 0;
            double lenght = 0;

            this.TemperatureBars.Children.Clear();

            foreach (KeyValuePair<String, float> pair in info)
            {

                percent = 0;
                lenght = 0;

                String[] key = pair.Key.Split(',');
                if (key.Length > 1)
                {
                    percent = pair.Value * 100 / maxTemperature;
                    lenght = percent * maxLenght / 100;

                    // Label Temperature & Percent
                    Label mLabel = new Label();
                    // Fahrenheit converts only the shown temperature: 50 becomes 122.00F, while
                    // the percent stays based on the original value.
                    if (this.CelsiusRadioButton.IsChecked == true)
                    {
                        mLabel.Content = "T: " + pair.Value.ToString("00.00") + "° | P: " + percent.ToString("00.00") + "%";
                    }
                    else
                    {
                        mLabel.Content = "T: " + ((pair.Value * 9 / 5) + 32).ToString("00.00") + "F | P: " + percent.ToString("00.00") + "%";
                    }
                    mLabel.FontSize = 10;

                    // The label goes just right of the bar if its roughly 95 pixels fit, otherwise
                    // it moves back over the bar. A 200-pixel bar gives 295, which is past 275, so
                    // the margin is 110.
                    if (lenght + 95 < maxLenght)  // 95 => rectangle lenght
                    {
                        mLabel.Margin = new Thickness(lenght + 5, top - 4, 1, top - 2);
                    }
                    else
                    {
                        mLabel.Margin = new Thickness(lenght - 90, top - 4, 1, top - 2);
                    }

                    // Rectangle Colors
                    Rectangle rectangleColor = new Rectangle();
                    rectangleColor.Width = 3;
                    rectangleColor.Height = 16;
                    // Uses the same index as AddDevices, so bar and legend entry share a color.
                    rectangleColor.Fill = new SolidColorBrush(GetColorByNumber(i));
                    rectangleColor.Margin = new Thickness(0, top - 0.5, 1, top - 0.5);

                    // Rectangle Bar
                    Rectangle rectangleBar = new Rectangle();
                    rectangleBar.Fill = new SolidColorBrush(GetColorByNumber(i));
                    rectangleBar.Height = 15;
                    rectangleBar.Width = lenght;
                    rectangleBar.Margin = new Thickness(6, top, 6, top);

                    // Rectangle Background
                    Rectangle backgroundRectangle = new Rectangle();
                    // A gray track at full length shows how far the bar is from 105 degrees.
                    backgroundRectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 178, 178, 178));
                    backgroundRectangle.Stroke = new SolidColorBrush(Colors.Black);
                    backgroundRectangle.Height = 17;
                    backgroundRectangle.Width = maxLenght;
                    backgroundRectangle.Margin = new Thickness(5, top - 1, 5, top + 1);

                    top = top + 25;

                    this.TemperatureBars.Children.Add(rectangleColor);
                    this.TemperatureBars.Children.Add(backgroundRectangle);
                    this.TemperatureBars.Children.Add(rectangleBar);
                    this.TemperatureBars.Children.Add(mLabel);

                    i++;
                }
            }
        }

        /// <summary>
        /// Builds one legend row: a colored mark and the wrapped sensor name, 288 pixels wide.
        /// </summary>
        public UIElement GetDeviceElement(String name, int number)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Margin = new Thickness(2, 0, 2, 0);

            Rectangle rectangle = new Rectangle();
            rectangle.Width = 3;
            rectangle.Height = 7;
            rectangle.Fill = new SolidColorBrush(GetColorByNumber(number));

            TextBlock text = new TextBlock();
            text.Text = name;
            text.FontSize = 11;
            text.Margin = new Thickness(3, 0, 0, 0);
            text.TextWrapping = System.Windows.TextWrapping.Wrap;
            text.Foreground = new SolidColorBrush(Color.FromRgb(178, 184, 70));

            sp.Children.Add(rectangle);
            sp.Children.Add(text);
            sp.Width = 288;

            return sp;
        }

        /// <summary>
        /// Indexes 3 and 4 both give lime, and any index past 7 falls back to black.
        /// </summary>
        private Color GetColorByNumber(int value)
        {
            switch (value)
            {
                case 0: return Colors.Green;
                case 1: return Colors.Red;
                case 2: return Colors.Orange;
                case 3: return Colors.Lime;
                case 4: return Colors.Lime;
                case 5: return Colors.Navy;
                case 6: return Colors.Violet;
                case 7: return Colors.Teal;
                default: return Colors.Black;
            }
        }


        /// <summary>
        /// Returns null when the key is not in appSettings.
        /// </summary>
        private String GetConfiguration(String key)
        {
            return ConfigurationManager.AppSettings[key];
        }

		/// <summary>
		/// Writes the value to the executable's config file. RefreshSection makes the next
		/// GetConfiguration read the saved value instead of the cached one.
		/// </summary>
		public void UpdateConfigurationKey(String key, String value)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Opens the update link only when it is an absolute http or https URL; anything else is
        /// ignored.
        /// </summary>
        private void DownloadImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri downloadUri;
            if (!Uri.TryCreate(this.updater.URL, UriKind.Absolute, out downloadUri)
                || (downloadUri.Scheme != Uri.UriSchemeHttp && downloadUri.Scheme != Uri.UriSchemeHttps))
            {
                return;
            }
            this.browserStartInfo.FileName = downloadUri.AbsoluteUri;
            this.browserStartInfo.WindowStyle = ProcessWindowStyle.Maximized;
            this.browserProcess.StartInfo = this.browserStartInfo;
            this.browserProcess.Start();
        }

        /// <summary>
        /// Lets the user move the window by dragging with the left button.
        /// </summary>
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Saves the choice; DrawBars reads the radio state on each tick, so the unit changes at
        /// the next refresh.
        /// </summary>
        private void CelsiusRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.CelsiusRadioButton.IsChecked == true)
            {
                this.UpdateConfigurationKey("TemperatureScale", "C");
            }
        }

        private void FahrenheitRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.FahrenheitRadioButton.IsChecked == true)
            {
                this.UpdateConfigurationKey("TemperatureScale", "F");
            }
        }

        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            this.browserStartInfo.FileName = "http://sourceforge.net/tracker/?func=add&group_id=396614&atid=1645597";
            this.browserStartInfo.WindowStyle = ProcessWindowStyle.Maximized;
            this.browserProcess.StartInfo = this.browserStartInfo;
            this.browserProcess.Start();
        }

        private void iFanAutoControlSite_Click(object sender, RoutedEventArgs e)
        {
            this.browserStartInfo.FileName = "http://sourceforge.net/projects/ifanautocontrol/";
            this.browserStartInfo.WindowStyle = ProcessWindowStyle.Maximized;
            this.browserProcess.StartInfo = this.browserStartInfo;
            this.browserProcess.Start();
        }

        /// <summary>
        /// While the window is visible and Quit was not chosen, closing is cancelled and the window
        /// is hidden instead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!this.quitRequested && this.Visibility == Visibility.Visible)
            {
                this.Visibility = Visibility.Hidden;
                e.Cancel = true;
            }
            base.OnClosing(e);
        }
    }
}
