using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Infralution.Localization.Wpf;
using Daltemex.Common;
using PlayerResources = Daltemex.Common.PlayerResources;
using LocalizedLanguage = Daltemex.Controls.LocalizedLanguage;

namespace Daltemex.Splash
{
    public class MoxieSplashScreen : Form
    {
        public enum SplashState
        {
            Initialized,
            Running,
            Failed,
            ShutDownDelay,
            AlphaOut,
            ShutDown,
            Complete
        }

        public static MoxieSplashScreen SplashForm = null;
        public static bool UserClosing = false;

        private const string _BallPrefix = "Daltemex.Splash.Images.Ball_";
        private static string _CopyRightText = "© {0} Daltemex Corporation. All rights reserved";
        private const string _PatentText = "Moxie uses patented technology";

        private static byte _Alpha = 255;  // Image alpha 0-255
        private static EventHandler _Do_SplashComplete_;
        private static Bitmap[] _Images = null; // bitmaps for the animated sequence
        private static int _Index = 0;
        private static Font _MsgFont = null;
        private static string _MsgText = "";
        private static int _MilliSecondsDelay = 1000;
        private static MultimediaTimer _MultimediaTimer = null;
        private static string _ModuleName = string.Empty;
        private static bool _OnTop = false;
        private static Rectangle _ScreenRect = Screen.PrimaryScreen.Bounds;
        private static DateTime _ShutDownDelay = new DateTime();
        private static Bitmap _SplashBitmap = null;  // Splash logo
        private static string _SplashFileName = string.Empty;
        private static SplashState _State = SplashState.Initialized;
        private static bool _SpinBall = true;
        private static Font _TextFont = null;
        private static SizeF _VersionSize = new SizeF(0, 0);
        private static SizeF _CopyRightSize = new SizeF(0, 0);
        private static SizeF _PatentSize = new SizeF(0, 0);
        private static string _VersionText;
        private static Bitmap _WorkingBitmap = null;  // working bitmap drawingarea
        private static Graphics _WorkingGraphics = null; // working graphics
        private static Thread ms_oThread = null; // the thread
        private static bool _showInTaskBar;
        private static bool _MessageUpdated = true;

        public static event EventHandler SplashComplete
        {
            add { _Do_SplashComplete_ += value; }

            remove { _Do_SplashComplete_ -= value; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x00080000; // WS_EX_LAYERED
                return createParams;
            }
        }

        public static SplashState State
        {
            get { return _State; }
        }

        public MoxieSplashScreen()
        {
            InitializeComponent();
        }

        public static CultureInfo CurrentCulture()
        {
            return CultureManager.UICulture;
        }

        public static void DontSpinBall()
        {
            _SpinBall = false;
        }

        public static string GetDate(DateTime date)
        {
            try
            {
                return date.ToString("d");
            }
            catch (Exception)
            {
                return date.ToString("d", CultureManager.UICulture);
            }
        }

        public static string GetFullVersion(string UnformattedVersion)
        {
            if (UnformattedVersion == null || string.IsNullOrEmpty(UnformattedVersion))
            {
                return string.Empty;
            }

            string[] vparts = UnformattedVersion.Split(new[] { '.' });
            if (vparts.Length < 4)
            {
                return UnformattedVersion;
            }

            DateTime vCompileDate = default(DateTime);
            vCompileDate = Convert.ToDateTime("2000/01/01");
            vCompileDate = vCompileDate.AddDays(Convert.ToInt32(vparts[2]));
            string vVersion = Environment.Is64BitProcess ? PlayerResources.Bitness_64 : PlayerResources.Bitness_32;
            return vparts[0] + "." + vparts[1].PadLeft(2, '0') + "." + vparts[2] + "." + vparts[3] + vVersion + "  " + GetDate(vCompileDate);
        }

        public static string GetVersion()
        {
            Assembly vAssembly = Assembly.GetEntryAssembly();
            AssemblyName vAssemblyName = vAssembly.GetName();
            return vAssemblyName.Version.ToString();
        }

        private static DateTime RetrieveLinkerTimestamp()
        {
            const int peHeaderOffset = 60;
            const int linkerTimestampOffset = 8;

            string filePath = Assembly.GetCallingAssembly().Location;
            byte[] bytes = new byte[2048];
            Stream hFile = null;
            try
            {
                hFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                hFile.Read(bytes, 0, 2048);
            }
            finally
            {
                if (hFile != null)
                {
                    hFile.Close();
                }
            }

            int vHeaderOffset = BitConverter.ToInt32(bytes, peHeaderOffset);
            int vSecondsSince1970 = BitConverter.ToInt32(bytes, vHeaderOffset + linkerTimestampOffset);

            DateTime vTimestamp = new DateTime(1970, 1, 1, 0, 0, 0);
            vTimestamp = vTimestamp.AddSeconds(vSecondsSince1970);
            vTimestamp = vTimestamp.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(vTimestamp).Hours);
            return vTimestamp;
        }

        public static void Message(string messageText)
        {
            if (ms_oThread == null || SplashForm == null || _State == SplashState.Complete || _State == SplashState.ShutDownDelay || _State == SplashState.ShutDown)
            {
                return;
            }

            _MsgText = messageText;
            _MessageUpdated = true;
        }

        public static void SetTopMost()
        {
            _OnTop = true;
        }

        public static void StartSplashScreen(string moduleName,bool showInTaskBar)
        {
            if (_State == SplashState.ShutDown)
            {
                return;
            }

            _showInTaskBar = showInTaskBar;
            _ModuleName = moduleName;
            _ScreenRect = GetApplicationPosition(_ModuleName);
            StartSplashScreen();
        }

        public static void StartSplashScreen(string moduleName, int screenLeft)
        {
            if (_State == SplashState.ShutDown)
            {
                return;
            }

            _ModuleName = moduleName;
            var vScreen = Screen.FromRectangle(new Rectangle(screenLeft, 0, 10, 10));
            _ScreenRect = vScreen.Bounds;
            StartSplashScreen();
        }

        private static void StartSplashScreen()
        {
            ms_oThread = new Thread(ShowForm);
            ms_oThread.IsBackground = true;
            ms_oThread.Priority = ThreadPriority.Normal;
            ms_oThread.SetApartmentState(ApartmentState.STA);
            ms_oThread.Start();
        }

        public static void StopSplashScreen(int milliseconds)
        {
            if (SplashForm == null)
            {
                return;
            }

            if (_State != SplashState.Running)
            {
                return;
            }

            _MilliSecondsDelay = milliseconds;
            _State = SplashState.ShutDownDelay;
            _ShutDownDelay = DateTime.Now;
        }

		public static void RemoveFromTaskBar()
		{
            if (SplashForm != null)
            {
				SplashForm.ShowInTaskbar = false;
			}
		}

        private static Rectangle GetApplicationPosition(string moduleName)
        {
            Rectangle vScreenRect = ScreenDefaults();
            string vProfileName = string.Format(@"{0}\{1}.Profile", MoxiePaths.ProgramDataPath, moduleName);
            if (File.Exists(vProfileName))
            {
                XmlTextReader xmlIn = new XmlTextReader(vProfileName);
                xmlIn.XmlResolver = null;
                try
                {
                    xmlIn.Read(); // get xmlheader
                    while (xmlIn.Read())
                    {
                        if (xmlIn.Name == "FormState")
                        {
                            vScreenRect = LoadFormState(xmlIn);
                        }
                        else if (xmlIn.Name == "Settings")
                        {
                            int vLanguage;
                            if (int.TryParse(xmlIn.GetAttribute("Language"), out vLanguage))
                            {
                                LocalizedLanguage.SetupLanguage("System");
                            }
                            else
                            {
                                string vLang = xmlIn.GetAttribute("Language");
                                LocalizedLanguage.SetupLanguage(vLang);
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                }
                xmlIn.Close();
            }

            return vScreenRect;
        }

        private static void GetBitmap(int imageIndex, string Text)
        {
            if (SplashForm == null || _State == SplashState.ShutDown)
            {
                return;
            }

            _WorkingGraphics.Clear(Color.Transparent);
            _WorkingGraphics.DrawImage(_SplashBitmap, 0, 0, 650, 375);
            _WorkingGraphics.DrawImage(_Images[imageIndex], 0, 0, 256, 256);

            if (_CopyRightSize.Width == 0)
            {
                _CopyRightSize = _WorkingGraphics.MeasureString(_CopyRightText, _TextFont);
            }
            _WorkingGraphics.DrawString(_CopyRightText, _TextFont, SystemBrushes.ControlText, new PointF(SplashForm.Width - (_CopyRightSize.Width + 54), 275));

            if (_PatentSize.Width == 0)
            {
                _PatentSize = _WorkingGraphics.MeasureString(_PatentText, _TextFont);
            }
            _WorkingGraphics.DrawString(_PatentText, _TextFont, SystemBrushes.ControlText, new PointF(SplashForm.Width - (_PatentSize.Width + 54), 292));

            if (_VersionSize.Width == 0)
            {
                _VersionSize = _WorkingGraphics.MeasureString(_VersionText, _TextFont);
            }
            _WorkingGraphics.DrawString(_VersionText, _TextFont, SystemBrushes.ControlText, new PointF(SplashForm.Width - (_VersionSize.Width + 54), 312));

            if (!string.IsNullOrEmpty(Text))
            {
                _WorkingGraphics.DrawString(Text, _MsgFont, SystemBrushes.ControlText, new PointF(28, 332));
            }
        }

        private static Bitmap[] GetBitmaps(string namePrefix)
        {
            ArrayList vResourceSet = new ArrayList();

            string[] vResourceNames = Assembly.GetCallingAssembly().GetManifestResourceNames();
            foreach (string vResourceName in vResourceNames)
            {
                if (vResourceName.Contains(namePrefix))
                {
                    vResourceSet.Add(vResourceName);
                }
            }
            vResourceSet.Sort(new CaseInsensitiveComparer());

            Bitmap[] bitmaps = new Bitmap[vResourceSet.Count];
            Assembly _thisExe = Assembly.GetExecutingAssembly();
            int vIndex = 0;
            foreach (string vResource in vResourceSet)
            {
                Stream vResourceStream = _thisExe.GetManifestResourceStream(vResource);
                bitmaps[vIndex] = new Bitmap(vResourceStream);
                vIndex++;
            }

            return bitmaps;
        }

        private static Rectangle LoadFormState(XmlTextReader xmlIn)
        {
            Rectangle vScreenRect = ScreenDefaults();

            int vTop = vScreenRect.Top;
            int vLeft = vScreenRect.Left;
            int vWidth = vScreenRect.Width;
            int vHeight = vScreenRect.Height;

            int vValue;
            if (int.TryParse(xmlIn.GetAttribute("Top"), out vValue))
            {
                vTop = vValue;
            }
            if (int.TryParse(xmlIn.GetAttribute("Left"), out vValue))
            {
                vLeft = vValue;
            }
            if (int.TryParse(xmlIn.GetAttribute("Width"), out vValue))
            {
                vWidth = vValue;
            }
            if (int.TryParse(xmlIn.GetAttribute("Height"), out vValue))
            {
                vHeight = vValue;
            }

            var vScreen = Screen.FromRectangle(new Rectangle(vLeft, vTop, vWidth, vHeight));
            return vScreen.Bounds;
        }

        private static Rectangle ScreenDefaults()
        {
            return Screen.PrimaryScreen.Bounds;
        }

        private static void SelectBitmap(Bitmap bitmap, byte aplha)
        {
            if (SplashForm == null || _State == SplashState.ShutDown)
            {
                return;
            }

            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new FormatException("The bitmap must be 32bpp with alpha-channel.");
            }

            IntPtr screenDc = NativeMethods.GetDC(IntPtr.Zero);
            IntPtr memDc = NativeMethods.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try
            {
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                oldBitmap = NativeMethods.SelectObject(memDc, hBitmap);

                var size = new NativeMethods.Size(bitmap.Width, bitmap.Height);
                var pointSource = new NativeMethods.Point(0, 0);
                var pointWindow = new NativeMethods.Point(SplashForm.Left, SplashForm.Top);

                var blend = new NativeMethods.BLENDFUNCTION
                {
                    BlendOp = NativeMethods.AC_SRC_OVER,
                    BlendFlags = 0,
                    SourceConstantAlpha = aplha,
                    AlphaFormat = NativeMethods.AC_SRC_ALPHA
                };

                NativeMethods.UpdateLayeredWindow(SplashForm.Handle, screenDc, ref pointWindow, ref size, memDc, ref pointSource, 0, ref blend, NativeMethods.ULW_ALPHA);
            }
            finally
            {
                NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    NativeMethods.SelectObject(memDc, oldBitmap);
                    NativeMethods.DeleteObject(hBitmap);
                }
                NativeMethods.DeleteDC(memDc);
            }
        }

        private static void ShowForm()
        {
            if (_State != SplashState.Initialized)
            {
                return;
            }
            _State = SplashState.Running;

            SplashForm = new MoxieSplashScreen();

            _SplashFileName = string.Format(@"Images.{0}.png", _ModuleName);
            _SplashBitmap = new Bitmap(SplashForm.GetType(), _SplashFileName);

            if (string.Compare(_ModuleName, "Studio", StringComparison.OrdinalIgnoreCase) == 0)
            {
                SplashForm.Icon = SplashResources.Studio;
            }
            else 
            {
                SplashForm.Icon = SplashResources.Player;
            }

            _Images = GetBitmaps(_BallPrefix);

            OperatingSystem os = Environment.OSVersion;
            if (os.Version.Major >= 6)
            {
                _MsgFont = new Font("Segoe UI", 16, GraphicsUnit.Pixel);
                _TextFont = new Font("Segoe UI", 14, GraphicsUnit.Pixel);
            }
            else
            {
                _MsgFont = new Font("Tahoma", 10);
                _TextFont = new Font("Tahoma", 8);
            }

            var vCopyRightYear = RetrieveLinkerTimestamp();
            _CopyRightText = String.Format(_CopyRightText, vCopyRightYear.Year.ToString());
            _CopyRightSize = new SizeF(0, 0);

            _VersionText = string.Format("Version  {0}", GetFullVersion(GetVersion()));
            _VersionSize = new SizeF(0, 0);

            _PatentSize = new SizeF(0, 0);

            SplashForm.TopMost = false;
            SplashForm.ShowInTaskbar = _showInTaskBar;
            SplashForm.FormBorderStyle = FormBorderStyle.None;
            SplashForm.Size = _SplashBitmap.Size;
            SplashForm.DoubleBuffered = true;
            SplashForm.MaximumSize = _SplashBitmap.Size;
            SplashForm.MinimumSize = _SplashBitmap.Size;
            SplashForm.Left = _ScreenRect.Left + ((_ScreenRect.Width - SplashForm.Width) / 2);
            SplashForm.Top = _ScreenRect.Top + (((_ScreenRect.Height - SplashForm.Height) / 2) - 62);

            SplashForm.VisibleChanged += SplashForm_VisibleChanged;

            SplashForm.StartPosition = FormStartPosition.Manual;

            SplashForm.ShowDialog();
        }

        private static void SplashForm_VisibleChanged(object sender, EventArgs e)
        {
            if (SplashForm != null && SplashForm.Visible)
            {
                SplashForm.TopMost = true;
                _WorkingBitmap = new Bitmap(_SplashBitmap.Width, _SplashBitmap.Height, PixelFormat.Format32bppArgb);
                _WorkingGraphics = Graphics.FromImage(_WorkingBitmap);

                UpdateImage(_Alpha);
                _MultimediaTimer = new MultimediaTimer();
                _MultimediaTimer.Period = 33;
                _MultimediaTimer.Resolution = 0;
                _MultimediaTimer.Tick += TimerHandler;
                _MultimediaTimer.SynchronizingForm = SplashForm;
                _MultimediaTimer.Start();
                SplashForm.TopMost = false;
            }
        }

        private static void SplashFormClosed()
        {
            _MultimediaTimer.Tick -= TimerHandler;
            _MultimediaTimer.Stop();
            _MultimediaTimer.Dispose();
            _MultimediaTimer = null;
            _SplashBitmap = null;

            for (int vIndex = 0; vIndex < _Images.Length; vIndex++)
            {
                Bitmap vBitmap = _Images[vIndex];
                if (vBitmap != null)
                {
                    _Images[vIndex] = null;
                    vBitmap.Dispose();
                    vBitmap = null;
                }
            }
            _Images = null;

            _MsgFont = null;
            _TextFont = null;
            _WorkingBitmap = null;
            _WorkingGraphics = null;

            _State = SplashState.Complete;

            ms_oThread = null;

            SplashForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            SplashForm.Close();
            SplashForm = null;

            if (_Do_SplashComplete_ != null)
            {
                _Do_SplashComplete_(ms_oThread, new EventArgs());
            }
        }

        private static void TimerHandler(object sender, EventArgs e)
        {
            if (_State == SplashState.Complete)
            {
                return;
            }

            if (_OnTop)
            {
                if (!SplashForm.TopMost)
                {
                    SplashForm.TopMost = true;
                }
                _OnTop = false;
            }

            switch (_State)
            {
                case SplashState.Running:
                    UpdateImage(_Alpha);
                    return;
                case SplashState.ShutDownDelay:
                    UpdateImage(_Alpha);
                    TimeSpan vTimePassed = DateTime.Now.Subtract(_ShutDownDelay);
                    if (vTimePassed.TotalMilliseconds > _MilliSecondsDelay)
                    {
                        _State = SplashState.AlphaOut;
                    }
                    return;
                case SplashState.AlphaOut:
                    _Alpha -= 5;
                    if (_Alpha <= 0)
                    {
                        UpdateImage(0);
                        SplashForm.TopMost = false;
                        _State = SplashState.ShutDown;
                        SplashFormClosed();
                        TransparentWindow.HideTransparentWindow();
                    }
                    else
                    {
                        UpdateImage(_Alpha);
                    }
                    break;
            }
        }

        private static void UpdateImage(byte alpha)
        {
            if (SplashForm == null || _State == SplashState.ShutDown)
            {
                return;
            }

            _Index++;
            if (_Index >= _Images.Length)
            {
                _Index = 0;
            }
            if (_SpinBall)
            {
                GetBitmap(_Index, _MsgText);
                SelectBitmap(_WorkingBitmap, alpha);
            }

            if (!_SpinBall)
            {
                if (_MessageUpdated)
                {
                    GetBitmap(0, _MsgText);
                } 
                if (_MessageUpdated || _State == SplashState.AlphaOut)
                {
                    SelectBitmap(_WorkingBitmap, alpha);
                }
                _MessageUpdated = false;
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            BackColor = SystemColors.Window;
            ClientSize = new Size(292, 266);
            DoubleBuffered = true;
            Font = new Font("Tahoma", 11F);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MoxieSplashScreen";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Daltemex Moxie";
            FormClosing += MoxieSplashScreen_FormClosing;
            ResumeLayout(false);
        }

        private void MoxieSplashScreen_FormClosing(object sender, FormClosingEventArgs e)
        {
            UserClosing = true;
        }

        protected override void WndProc(ref Message message) // Lets the window be dragged from anywhere
        {
            if (message.Msg == 0x0084)//WM_NCHITTEST)
            {
                message.Result = (IntPtr)2;//HTCAPTION;
                return;
            }
            base.WndProc(ref message);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SplashResources
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SplashResources()
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Daltemex.Splash.SplashResources", typeof(SplashResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        

        internal static System.Drawing.Icon Player
        {
            get
            {
                object obj = ResourceManager.GetObject("Player", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon Studio
        {
            get
            {
                object obj = ResourceManager.GetObject("Studio", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
