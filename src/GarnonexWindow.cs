using System;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using System.Media;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Globalization;            //CurrentCultureIgnoreCase
using winet = System.Net;
using Autodesk.Max;
using ManagedServices;

namespace Garnonex {
    public partial class GarnonexWindow : Window {
		
        private DispatcherTimer RayTool_pos;
        private DispatcherTimer RayTool_dock;
        private double numericValue;
        private string InitialDirectory = @"D:\";
		private bool _Expand = true;
		/*-------------------------------------------------------------------------*/
		//Initialize window information
		/*-------------------------------------------------------------------------*/
        public GarnonexWindow() {
            InitializeComponent();
            HookUpLayoutEvents();
            var wndHelper = new WindowInteropHelper(this);
            // Owning the window by the 3ds Max main window keeps it above Max and makes it
            // minimise and close along with Max.
            wndHelper.Owner = AppSDK.GetMaxHWND();
            AppSDK.ConfigureWindowForMax(this);               
            
            var coreInterface = GlobalInterface.Instance.COREInterface13;           
            RayTool_dock = new DispatcherTimer();     
            RayTool_dock.Tick += new EventHandler(RayTool_dock_Tick);   //Finish timing event.
            RayTool_dock.Interval = TimeSpan.FromSeconds(5);            //Define timing event.

            RayTool_pos = new DispatcherTimer();                        //Timing method to keep both interfaces and plugins in sync.
            RayTool_pos.Tick += new EventHandler(RayTool_pos_Tick);              
   
        }
        private void RayTool_pos_Tick(object sender, EventArgs e) {
            try {
                // The script finds the child of the Max window whose class is "ViewPanel" and
                // copies its left, top and height onto the MaxScript global RayDLL_RUN, so the
                // panel keeps following the viewports.
                MaxscriptSDK.ExecuteMaxscriptCommand( @"fn GetViewportsPanelHWND = ( for M_v in (windows.getchildrenhwnd #max) where M_v[4] == ""ViewPanel"" do exit with M_v[1] )
ViewPanelHwnd = GetViewportsPanelHWND()
max_view = (windows.getWindowPos ViewPanelHwnd)

RayDLL_RUN.Left = max_view.x
RayDLL_RUN.Top = max_view.y
RayDLL_RUN.Height = max_view.h

");


            } catch {

                // Any failure stops the follow timer, so a missing panel or script error is not
                // retried every tick.
                RayTool_pos.Stop();

            }

        }
        private void RayTool_dock_Tick(object sender, EventArgs e) {

			// The _Expand flag makes the slide-back run only once until something sets it to true
			// again.
			if(_Expand)
			{
				Ray_AdAnimation(0,-200);//--Interface slide back
				_Expand = false;
			}
        }
		#region OLD INI Read and write Directly
		//Definition of extraction method
		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		private static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);

		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
		//Read a value from an INI file
		public static string Read_INI(string section, string key, string def, string iniFilePath) {
			// A missing file returns an empty string, not the given default. Only an existing file
			// yields the default for an absent key.
			if (File.Exists(iniFilePath)) {
				var sb = new StringBuilder(1024);
				// The buffer holds 1024 characters, so longer values come back cut short.
				GetPrivateProfileString(section, key, def, sb, sb.Capacity, iniFilePath);
				return sb.ToString();
			} else {
				return "";
			}
		}
		public static string Renderbus_path() {
			return @"C:\Renderbus\";
		}
		#endregion

		#region The status collection part of the plug-in is displayed in the tool
		/*-------------------------------------------------------------------------*/
		//Click the API statistics layer
		/*-------------------------------------------------------------------------*/
		public static void Post_info_to_server(string button) {
			try {
				// "MAX" stands in for the user id when the key is absent.
				var USERID = Read_INI("UserEnv", "userid", "MAX", @"C:\ProgramData\Renderbus\local\env-pic.ini");
				var today = DateTime.Now.ToShortDateString();
				// These ServicePointManager settings are process-wide and also affect every other
				// web request made inside Max. The later Expect100Continue assignment wins, so it
				// ends up false.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
				ServicePointManager.DefaultConnectionLimit = 500;
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.CheckCertificateRevocationList = false;
				ServicePointManager.Expect100Continue = false;
				// The path joins date, user id and button with underscores. The date follows the
				// current culture, so a format such as "3/13/2018" puts slashes into the path.
				var url = "http://203.0.113.10:58989/AAA" + today + "_" + USERID + "_" + button;
				var request = (HttpWebRequest)WebRequest.Create(url);
				request.KeepAlive = true;
				// HTTP/1.0 is sent even though KeepAlive is set.
				request.ProtocolVersion = HttpVersion.Version10;
				request.Method = "post";
				request.ContentType = "text/javascript";

				var response = request.GetResponse();
				StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.Default);
				// The reply body is read only to finish the exchange. Its content is ignored, and
				// every error is swallowed so a click never fails because of the server.
				streamReader.ReadToEnd();
				streamReader.Close();
				response.Close();
			} catch {
			}
		}
		public static void Garnonex_Receives_message(string message) {
		}
        #endregion

        #region Window and animation methods
		#region Toolbar moves and animation methods
		private void Ray_ToolBar_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			try {
				// DragMove throws unless the left mouse button is down, and that exception is
				// swallowed here.
				this.DragMove();
			} catch {

			}
		}
		public static void ScaleEasingAnimationShow(FrameworkElement element, double from, double to, int m_Second) {
			var transform = new ScaleTransform();
			element.Visibility = Visibility.Visible;
			element.RenderTransform = transform;
			var easing = new PowerEase { EasingMode = EasingMode.EaseIn, Power = 5 };//Power from 2 to 16 

			// The duration is in milliseconds. For example, m_Second = 300 gives 0.3 s.
			var animation = new DoubleAnimation {  From = from,
													To = to,
													EasingFunction = easing,
													Duration = new TimeSpan(0, 0, 0, 0, m_Second) 	}.CreateClock();
			// One clock drives both axes, so X and Y always scale together.
			transform.ApplyAnimationClock(ScaleTransform.ScaleXProperty, animation);
			transform.ApplyAnimationClock(ScaleTransform.ScaleYProperty, animation);

		}
		private void Ray_ToolBar_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {

		}
		private void Ray_ToolBar_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {

		}
		#endregion



		private void StartVisibilityMemory() {
		}
		//Exit tool
		private void Ray_Exit_Click(object sender, RoutedEventArgs e) {
			this.Close();
			// The timer is stopped as well, so it does not keep repositioning after the window
			// closes.
			RayTool_pos.Stop();
		}
		#endregion
		#region Tab related methods
		private void  CheckBox_Checked(object sender, RoutedEventArgs e) {
		}
		#endregion




		//Window loaded: dock beside the viewports and keep following them.
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			MaxscriptSDK.ExecuteMaxscriptCommand( @"
fn GetViewportsPanelHWND = ( for M_v in (windows.getchildrenhwnd #max) where M_v[4] == ""ViewPanel"" do exit with M_v[1] )
ViewPanelHwnd = GetViewportsPanelHWND()
max_view = (windows.getWindowPos ViewPanelHwnd)

RayDLL_RUN.Left = max_view.x
RayDLL_RUN.Top = max_view.y
RayDLL_RUN.Height = max_view.h
");
			// The window re-docks every 2 seconds. Docking also runs once at load, so the window
			// is placed before the first tick.
			RayTool_pos.Interval = new TimeSpan(0, 0, 0, 2);
			RayTool_pos.Start();
		}
		private void Window_Closed(object sender, EventArgs e) {
			RayTool_pos.Stop();
			RayTool_dock.Stop();
		}
		//Mouse away: the dock timer slides the panel away once.
		private void Garnonex_Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
			RayTool_dock.Start();
		}
		private void Garnonex_Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
			RayTool_dock.Stop();
			if(!_Expand)
			{
				Ray_AdAnimation(-200,0);//--Interface slide out
				_Expand = true;
			}
		}
		//Slides the panel's content sideways, from one offset to the other.
		private void Ray_AdAnimation(double from, double to) {
			var transform = new TranslateTransform();
			((FrameworkElement)Content).RenderTransform = transform;
			var animation = new DoubleAnimation { From = from, To = to, Duration = TimeSpan.FromMilliseconds(300) }.CreateClock();
			transform.ApplyAnimationClock(TranslateTransform.XProperty, animation);
		}
		//Unpin: the panel stays where the user drags it.
		private void Close_Garnonex_pos_Click(object sender, RoutedEventArgs e) {
			RayTool_pos.Stop();
		}
		private void Dock_Img_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			Window_Loaded(sender, e);
		}
	}
}
