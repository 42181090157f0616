/*
 * Runs a borderless 840x500 MonoGame launcher window: CreateGui builds a tree of canvases, Update
 * routes mouse, keyboard and text input each frame to either the login popup or the main canvas,
 * and Draw layers them. Button handlers call the download and main-window view models
 * asynchronously. Results that change panel visibility or load textures are left as boolean flags
 * (scheduleLaunchVisible, scheduleDownloadVisible, schedulePatchLoad), which Update consumes on
 * its next pass. State shared across frames includes the previous mouse and keyboard states for
 * edge detection, the popup fade phase, the message fade timer, and the download progress state
 * that blocks a second download.
 */
using FabricGUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CYROTO.ViewModel.Interfaces;
using CYROTO.ViewModels;

namespace ReasonLauncher
{
    /// <summary>
    /// Game subclass. The constructor sets window properties, Initialize creates the view models
    /// and starts the asynchronous startup work, and LoadContent (run from base.Initialize) loads
    /// assets and builds the GUI that every later handler uses.
    /// </summary>
    public class Core : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        private Canvas baseCanvas;
        public SelectorCanvas selectorCanvas;
        private SteamView steamviewA;
        private SteamView steamviewB;
        private SteamView steamviewC;
        private List<InputField> inputFieldList;

        private Canvas progressCanvas;
        private Canvas popUpCanvas;
        private ProgressBar progressBar;

        private Canvas messageCanvas;
        private Label messageLabel;
        private float messagePhase;

        private MouseAction mouseClickState;

        private MouseState oldMouse;
        KeyboardState oldkeyboard;

        /// <summary>
        /// Starts true so the login popup is shown at startup, matching popupPhase starting at 1 so
        /// the dim overlay is already at full strength on the first frame.
        /// </summary>
        private bool popupActive = true;
        private float messageTimer = 0f;
        /// <summary>
        /// Fade position of the popup overlay, kept in 0..1 by Update; it moves by elapsed seconds,
        /// so a full fade in or out takes one second.
        /// </summary>
        private float popupPhase = 1f;
        /// <summary>
        /// Seconds used by the message fade in Update; because of the 1.4 factor there, a message
        /// reaches zero alpha after 8 / 1.4, about 5.7 seconds.
        /// </summary>
        private float messageDuration = 8f;

        SteamView[] steamview;

        private IDownloadViewModel downloadViewModel;
        private IMainWindowViewModel mainWindowViewModel;

        private InputField loginField;
        private InputField passwordField;

        private bool refreshMenu;
        private bool downloadedMenu;

        GuiElement downloadCanvas;
        private BasicButton downloadButton;

        GuiElement launchCanvas;

        AuthMode authStatus;

        private BasicButton userButton;
        GameType gameType;
        DownloadProgress downloadProgress;

        private GuiElement remember_check;

        /// <summary>
        /// Set by the installation checks and consumed once by Update, which swaps launchCanvas and
        /// downloadCanvas visibility and then clears the flag.
        /// </summary>
        private bool scheduleLaunchVisible;
        private bool scheduleDownloadVisible;
        GuiElement patchCanvas;

        /// <summary>
        /// Set after the app initialization succeeds; Update then calls LoadSteamView once and
        /// clears it, so the news slots are filled from inside the game loop.
        /// </summary>
        bool schedulePatchLoad = false;

        public Core()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // The window size set here is also the viewport size from which CreateGui derives its
            // layout, so changing it moves every canvas.
            graphics.PreferredBackBufferWidth = 840;
            graphics.PreferredBackBufferHeight = 500;

            IsMouseVisible = true;
            Window.IsBorderless = true;
            graphics.ApplyChanges();
        }

        /// <summary>
        /// SwitchToZF runs here, before LoadContent has built the GUI; this works because the check
        /// only sets flags that Update reads after the canvases exist.
        /// </summary>
        protected override void Initialize()
        {
            Window.TextInput += Window_TextInput;

            downloadViewModel = new DownloadViewModel();
            mainWindowViewModel = new MainWindowViewModel();

            downloadProgress = DownloadProgress.ready;
            InitializeOther();
            SwitchToZF(null);
            
            
            base.Initialize();
        }

        /// <summary>
        /// Async void and not awaited, so Initialize continues at once. Any failure of
        /// InitializeApp is swallowed, and then schedulePatchLoad stays false and the news views
        /// are never filled.
        /// </summary>
        private async void InitializeOther()
        {
            try
            {
                await mainWindowViewModel.InitializeApp();
                schedulePatchLoad = true;
            } catch
            {

            }        
        }

        /// <summary>
        /// Starts the executable for the selected gameType from a path relative to the current
        /// working directory. If the file is missing, it shows a message instead; a gameType
        /// outside the two cases does nothing.
        /// </summary>
        public void Action_Launch(object sender)
        {
            switch (gameType)
            {
                case GameType.Zero_falls:
                    if (File.Exists(Path.Combine("app", "Zero Falls", "CYROTO.exe")))
                    {
                        var startInfo = new ProcessStartInfo();
                        // The working directory is the game folder, so the started process
                        // resolves its own relative paths from there and not from the launcher's
                        // folder.
                        startInfo.WorkingDirectory = Path.Combine("app", "Zero Falls");
                        startInfo.FileName = "CYROTO.EXE";
                        Process.Start(startInfo);
                    }
                    else
                    {
                        PulseMessage("exe not found");
                    }
                    break;
                case GameType.Zero_falls_demo:
                    if (File.Exists(Path.Combine("demo", "Zero Falls Demo", "CYROTO.exe")))
                    {
                        var startInfo = new ProcessStartInfo();
                        startInfo.WorkingDirectory = Path.Combine("demo", "Zero Falls Demo");
                        startInfo.FileName = "CYROTO.EXE";
                        Process.Start(startInfo);
                    }
                    else
                    {
                        PulseMessage("exe not found");
                    }
                    break;
            }          
        }

        /// <summary>
        /// Bound to the Log in button and to Enter in Update. It reads both input fields, and only
        /// a true result saves or clears credentials and closes the popup; on any exception, result
        /// stays false and the popup stays open.
        /// </summary>
        private async void Action_Login(object sender)
        {
            bool result = false;
            try
            {                
                // Login runs on a thread-pool task so the game loop is not blocked while it waits;
                // the third argument is passed as false.
                result = await Task.Run(() =>  mainWindowViewModel.Login( loginField.inputFieldValue,  passwordField.inputFieldValue,false) );
            }
            catch (Exception ex)
            {
                // The two known exception messages are turned into friendlier text; any other
                // message is shown as it is, and every failure is also logged.
                switch (ex.Message)
                {
                    case "invalid_client":
                        PulseMessage("Invalid username");
                        break;
                    case "invalid_grant":
                        PulseMessage("Invalid password");
                        break;
                    default:
                        PulseMessage(ex.Message);
                        break;
                }

                Logger.Log.Error(MethodBase.GetCurrentMethod(), "", "", ex, "");
            }

            if (result)
            {
                // The Remember me check box decides whether the entered login and password are
                // stored or any stored pair is removed.
                if (remember_check.state)
                {
                    await mainWindowViewModel.SaveLoginPasswordCredentials(loginField.inputFieldValue, passwordField.inputFieldValue);
                }
                else
                {
                    await mainWindowViewModel.RemoveLoginPasswordCredentials();
                }

                SwitchToLogged();
                ClosePopUp();
            }
        }

        /// <summary>
        /// Sets the user button's name to "user" and marks the session as logged in, which lets
        /// Action_Download fetch the full game.
        /// </summary>
        private void SwitchToLogged()
        {
            userButton.name = "user";
            authStatus = AuthMode.Logged;
        }

        /// <summary>
        /// Offline mode makes Action_Download reopen the login popup instead of downloading the
        /// full game.
        /// </summary>
        private void SwitchToOffline()
        {
            userButton.name = "offline";
            authStatus = AuthMode.Offline;
        }

        /// <summary>
        /// Shows a message at full opacity and restarts its timer; Update then lowers messagePhase
        /// each frame, so a new message replaces the old one and restarts the fade.
        /// </summary>
        void PulseMessage(string message)
        {
            messageLabel.setText(message);
            messagePhase = 1.0f;
            messageTimer = 0f;
            messageCanvas.isVisible = true;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Assets must be loaded before CreateGui, because every control is built with textures
            // and fonts from Assets.
            Assets.LoadAssets(Content);
            CreateGui();
            // Needs loginField, passwordField and remember_check, so it must run after CreateGui.
            GetRememberMe();
        }

        /// <summary>
        /// Fills the login form only when both stored values are non-null, and ticks Remember me so
        /// that the next successful login stores them again.
        /// </summary>
        public async void GetRememberMe()
        {
            (string rememberLogin, string rememberPassword) = await mainWindowViewModel.GetLoginPasswordCredentials();

            if (rememberLogin != null && rememberPassword != null)
            {
                loginField.inputFieldValue = rememberLogin;
                // suppressHidden is set to false before the stored password is written into the
                // hidden password field.
                passwordField.suppressHidden = false;
                passwordField.inputFieldValue = rememberPassword;
                remember_check.state = true;
            }
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Asks whether the demo is installed and schedules the launch panel if it is, or the
        /// download panel if it is not. If the check throws, neither flag is set, the panels stay
        /// as they were, and false is returned.
        /// </summary>
        public async Task<bool> CheckDemoInstallation()
        {
            bool result = false;

            try
            {
                result = await downloadViewModel.CheckIfDemoIsInstalled();
                refreshMenu = true;

                if (result)
                {
                    scheduleLaunchVisible = true;
                }
                else
                {
                    scheduleDownloadVisible = true;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Same flow as CheckDemoInstallation, but for the full game.
        /// </summary>
        public async Task<bool> CheckZFInstallation()
        {
            bool result = false;

            try
            {
                result = await downloadViewModel.CheckIfGameIsInstalled();
                refreshMenu = true;

                if (result)
                {
                    scheduleLaunchVisible = true;
                }
                else
                {
                    scheduleDownloadVisible = true;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// The check is not awaited; its outcome reaches the UI only through the schedule flags
        /// read in Update.
        /// </summary>
        public void SwitchToDemo(object sender)
        {
            gameType = GameType.Zero_falls_demo;
            CheckDemoInstallation();
        }

        public void SwitchToZF(object sender)
        {
            gameType = GameType.Zero_falls;
            CheckZFInstallation();


        }

        /// <summary>
        /// Opens the selected install folder in explorer.exe; for the demo, the top-level demo
        /// folder is passed with a trailing separator.
        /// </summary>
        public void OpenFolder(object sender)
        {
            switch (gameType)
            {
                case GameType.Zero_falls:
                    Process.Start("explorer.exe", Path.Combine("app", "Zero Falls"));
                    break;
                case GameType.Zero_falls_demo:
                    Process.Start("explorer.exe", "demo" + Path.DirectorySeparatorChar);
                    break;
            }
        }

        /// <summary>
        /// No-op handler given to the Extras button.
        /// </summary>
        public void Placeholder(object sender)
        {
        }

        /// <summary>
        /// Builds all canvases once. The base canvas holds the selector, the middle panels and the
        /// preview area; the progress, message and popup canvases are separate roots that Update
        /// and Draw handle on their own.
        /// </summary>
        private void CreateGui()
        {
            Color btTransparent = new Color(0, 0, 0, 0);
            // The same tint is used at alpha 255, 170 and 120 for normal, highlighted and dim
            // text.
            Color defaultColor = new Color(197, 250, 255, 255);
            Color highlightColor = new Color(197, 250, 255, 170);
            Color lowlightColor = new Color(197, 250, 255, 120);

            int windowWidth = GraphicsDevice.Viewport.Width;
            int windowHeight = GraphicsDevice.Viewport.Height;

            int middleWidth = 202;
            int launchButtonWidth = 156;
            int selectorWidth = 92;

            baseCanvas = new Canvas("Base", Assets.background, 0, 0, 0, 0, windowWidth, windowHeight, SortType.free, Color.White);
            selectorCanvas = (SelectorCanvas)baseCanvas.AddSelectorCanvas("Game selector", Assets.white, 0, 0, selectorWidth, windowHeight, SortType.horizontalcenter);
            // The two selector entries are 92 - 24 = 68 pixels square with a 12-pixel offset;
            // choosing one calls SwitchToZF or SwitchToDemo, which start the matching installation
            // check.
            selectorCanvas.AddCheckBoxAdv("test", Assets.zf_ic, 12, 12, selectorWidth - 24, selectorWidth - 24, SwitchToZF, Color.Black);
            selectorCanvas.AddCheckBoxAdv("test", Assets.demo_ic, 12, 12, selectorWidth - 24, selectorWidth - 24, SwitchToDemo, Color.Black);
            selectorCanvas.selectorID = 0;

            GuiElement middleCanvas = baseCanvas.AddCanvas("Middle wrap", Assets.white, 0, 0, middleWidth, windowHeight, SortType.none, btTransparent);

            // Centered in the 202-wide middle column: 202/2 - 156/2 = 23 pixels from its left
            // edge. launchCanvas below uses the same position, and the schedule flags show only
            // one of them at a time.
            downloadCanvas = middleCanvas.AddCanvas("Ready canvas", Assets.white,
                (middleWidth / 2) - (launchButtonWidth / 2), 18, launchButtonWidth, 107, SortType.horizontalcenter, new Color(0, 0, 0, 20));
            // Kept in a field so that DownloadZF and DownloadDemo can disable it while a download
            // runs.
            BasicButton button = downloadButton = (BasicButton)downloadCanvas.AddButton("Download", Assets.buttonLaunch, 0, 0, launchButtonWidth, 47, Action_Download, null, Assets.FF16, defaultColor);
            downloadCanvas.AddButton("Visit Store", Assets.buttonCheck, 0, -4, launchButtonWidth, 37, Action_VisitStore, null, Assets.FF12, highlightColor, 4);
            downloadCanvas.AddButton("Visit Steam", Assets.buttonGeneral, 0, 0, launchButtonWidth, 31, Action_VisitSteam, Assets.FF12, highlightColor);


            launchCanvas = middleCanvas.AddCanvas("Ready canvas", Assets.white,
            (middleWidth / 2) - (launchButtonWidth / 2), 18, launchButtonWidth, 142, SortType.horizontalcenter, new Color(0, 0, 0, 20));
            button = (BasicButton)launchCanvas.AddButton("Launch", Assets.buttonLaunch, 0, 0, launchButtonWidth, 47, Action_Launch, null, Assets.FF16, defaultColor);
            launchCanvas.AddButton("Check Update", Assets.buttonCheck, 0, -4, launchButtonWidth, 37, Action_CheckUpdate, null, Assets.FF12, highlightColor, 4);
            launchCanvas.AddButton("Open Folder", Assets.buttonGeneral, 0, 0, launchButtonWidth, 31, OpenFolder, Assets.FF12, highlightColor);
            launchCanvas.AddButton("Extras", Assets.buttonGeneral, 0, 0, launchButtonWidth, 31, Placeholder, Assets.FF12, highlightColor);
            // Hidden at start; an installation check must finish before Update shows either the
            // launch panel or the download panel.
            launchCanvas.setVisibilityFadeSelf(false);

            patchCanvas = middleCanvas.AddCanvas("Patch canvas", Assets.white,
            (middleWidth / 2) - (launchButtonWidth / 2), 170, launchButtonWidth, 37, SortType.horizontalcenter, new Color(0, 0, 0, 20));
            // The Patch button uses the same Action_Download handler as Download, so it also goes
            // through the version check and the offline rule.
            button = (BasicButton)patchCanvas.AddButton("Patch", Assets.buttonGeneral, 0, 0, launchButtonWidth, 37, Action_Download, null, Assets.FF14, new Color(1f, 0.796f, 0.18f, 1f), 4);
            patchCanvas.setVisibilityFadeSelf(false);

            // Fills what remains of the width: with the 840-wide viewport, 840 - 202 - 92 = 546
            // pixels.
            GuiElement previewCanvas = baseCanvas.AddCanvas("Preview Canvas", Assets.white, 0, 0, windowWidth - middleWidth - selectorWidth, windowHeight, SortType.none, btTransparent);
            GuiElement controlPanel = previewCanvas.AddCanvas("Control panel", Assets.white, 418, 4, 124, 28, SortType.free, btTransparent);
            userButton = (BasicButton)controlPanel.AddButton("User", Assets.white, 0, 0, 60, 28, Action_Open, null, Assets.FF12, highlightColor);
            userButton.baseColor = new Color(197, 250, 255, 20);
            userButton.lowAlpha = 20;
            userButton.highAlpha = 40;
            button = (BasicButton)controlPanel.AddButton("Minimalize", Assets.buttonMinimalize, 4, 0, 28, 28, Action_Minimalize);
            button.baseColor = Color.White;
            button.lowAlpha = 200;
            button.highAlpha = 255;
            button = (BasicButton)controlPanel.AddButton("Close", Assets.buttonClose, 4, 0, 28, 28, Action_Close);
            button.baseColor = Color.White;
            button.lowAlpha = 200;
            button.highAlpha = 255;


          
            GuiElement steamCanvas = previewCanvas.AddCanvas("Preview Canvas", Assets.white, 0, 0, windowWidth - middleWidth - selectorWidth, windowHeight, SortType.horizontalcenter, btTransparent);

            // Three fixed slots; LoadSteamView fills them in order and ignores any further news
            // files.
            steamview = new SteamView[3];

            steamview[0] = (SteamView)steamCanvas.AddSteamView("Patch test 01", Assets.white, Assets.white, 33, 44, 480, 120, Assets.FF16, highlightColor);
            steamview[1] = (SteamView)steamCanvas.AddSteamView("Patch test 02", Assets.white, Assets.white, 33, 26, 480, 120, Assets.FF16, highlightColor);
            steamview[2] = (SteamView)steamCanvas.AddSteamView("Patch test 03", Assets.white,Assets.white, 33, 26, 480, 120, Assets.FF16, highlightColor);

            inputFieldList = new List<InputField>();

            int progressHeight = 32;
            // A 32-pixel strip at the bottom (y = 500 - 32 = 468); it is hidden until a download
            // starts.
            progressCanvas = new Canvas("Progress Base", Assets.white, 0, windowHeight - progressHeight, 0, 0, windowWidth, progressHeight, SortType.free,btTransparent);
            progressBar = (ProgressBar)progressCanvas.AddProgressBar("Downloading...",Assets.white,Assets.white, 0, 0,windowWidth,progressHeight,Assets.FF14,100,defaultColor);
            progressBar.currentValue = 0;

            // Centered 600-wide bar: 840/2 - 300 = 120 pixels from the left, 80 from the top.
            messageCanvas = new Canvas("Message Base", Assets.white, windowWidth / 2 - 300, 80, 0, 0, 600, 28, SortType.free,new Color(24,31,31,245));
            messageLabel = (Label)messageCanvas.AddLabel("Test message error", Assets.FF14, 0, 0, 600, 28, new Color(1f, 0.796f, 0.18f, 1f), VerticalAlignment.Center, 0, HorizontalAlignment.Center, 0);
            // Starts transparent and hidden; PulseMessage makes it visible, and Update drives its
            // alpha from then on.
            messageCanvas.alphaMultiplier = 0f;
            messageCanvas.isVisible = false;


            progressBar.isVisible = false;

            // Centered 302x234 popup: x = 420 - 151 = 269, y = 250 - 127 = 123.
            popUpCanvas = new Canvas("Base popup", Assets.backgroundPopUp, windowWidth / 2 - 151, windowHeight / 2 - 127, 0, 0, 302, 234, SortType.horizontalcenter, Color.White);
            popUpCanvas.AddLabel("Login:", Assets.FF12, 12, 4, 302, 20, highlightColor, VerticalAlignment.Center, 0, HorizontalAlignment.Left, 0);
            loginField = (InputField)popUpCanvas.AddInputField("Enter login", Assets.white, 12, 0, 278, 32, null, Assets.jaapokki14, defaultColor, TextInputType.AlphaNumeric);
            // The list order matters: index 0 is the login field and index 1 the password field,
            // and Action_Open and Tab handling in Update rely on these indices.
            inputFieldList.Add(loginField);

            popUpCanvas.AddLabel("Password:", Assets.FF12, 12, 0, 302, 20, highlightColor, VerticalAlignment.Center, 0, HorizontalAlignment.Left, 0);
            passwordField = (InputField)popUpCanvas.AddInputField("Enter password", Assets.white, 12, 0, 278, 32, null, Assets.jaapokki14, defaultColor, TextInputType.AlphaNumeric);
            inputFieldList.Add(passwordField);
            passwordField.isHidden = true;

            GuiElement remember_wrap = popUpCanvas.AddCanvas("Remember wrap", Assets.white, 12, 4, 278, 22, SortType.free); ;
            remember_wrap.AddLabel("Remember me", Assets.FF12, 0, 2, 240, 20, lowlightColor, VerticalAlignment.Center, 0, HorizontalAlignment.Left, 0);
            remember_check = remember_wrap.AddCheckBox("", Assets.white, Assets.white, 16, 0, 22, 22, null);

            GuiElement loginWrap = popUpCanvas.AddCanvas("Login wrap", Assets.white, 12, 4, 278, 30, SortType.free,btTransparent);
            button = (BasicButton)loginWrap.AddButton("Log in", Assets.buttonBasic, 0, 0, 116, 30, Action_Login, null, Assets.FF14, new Color(1f, 0.796f, 0.18f, 1f));
            button.lowAlpha = 200;
            button.highAlpha = 255;
            button = (BasicButton)loginWrap.AddButton("Create account", Assets.buttonBasic, 3, 0, 160, 30, Action_CreateAccount, null, Assets.FF14, highlightColor);
            button.lowAlpha = 200;
            button.highAlpha = 255;

            button = (BasicButton)popUpCanvas.AddButton("Forgotten Password", Assets.white, 12, 3, 278, 20, Action_ForgottenPassword, null, Assets.FF12, lowlightColor);
            button.baseColor = new Color(197, 250, 255, 20);
            button.lowAlpha = 20;
            button.highAlpha = 40;
            button = (BasicButton)popUpCanvas.AddButton("Continue offline", Assets.white, 12, 3, 278, 30, Action_Offline, null, Assets.FF14, lowlightColor);
            button.baseColor = new Color(197, 250, 255, 20);
            button.lowAlpha = 20;
            button.highAlpha = 40;
        }

        public void Action_ForgottenPassword(object sender)
        {
            // UseShellExecute is set so the URL is opened by the system's default handler and not
            // run as a file name.
            Process.Start(new ProcessStartInfo("http://store.gamestudio.example/passwordrecovery") { UseShellExecute = true });
        }

        public void Action_CreateAccount(object sender)
        {
            Process.Start(new ProcessStartInfo("http://store.gamestudio.example/register") { UseShellExecute = true });
        }


        public void Action_VisitStore(object sender)
        {
            Process.Start(new ProcessStartInfo("http://store.gamestudio.example") { UseShellExecute = true });
        }

        public void Action_VisitSteam(object sender)
        {
            // Opens the game's store page through the default handler.
            Process.Start(new ProcessStartInfo("https://store.steampowered.com/app/392080") { UseShellExecute = true });
        }

        /// <summary>
        /// Closes the popup and switches to offline mode without contacting the view model.
        /// </summary>
        public void Action_Offline(object sender)
        {
            ClosePopUp();
            SwitchToOffline();
        }

        private void Window_TextInput(object sender, TextInputEventArgs e)
        {
            InputChar(e.Character);
        }

        /// <summary>
        /// Sends a typed character to every focused input field while the window is active. The
        /// carriage return is skipped so Enter triggers login in Update instead of being typed, and
        /// any exception from a field is ignored.
        /// </summary>
        public void InputChar(char character)
        {

            foreach (InputField x in inputFieldList)
            {
                if (IsActive && x.hasFocus && character != '\u000D')
                {
                    try
                    {
                        x.InputCharacter(character);
                    } catch
                    {

                    }
                   
                }
                  
            }
        }



        /// <summary>
        /// P/Invoke into the SDL2 shared library; minimizing works only where that library can be
        /// loaded.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_MinimizeWindow(IntPtr window);

        private void Action_Minimalize(object sender)
        {
            SDL_MinimizeWindow(Window.Handle);
        }

        /// <summary>
        /// Asks whether a newer version exists. On success, it reveals the Patch button and reports
        /// the result; on failure, it shows the exception message and leaves the patch panel as it
        /// was.
        /// </summary>
        async private void Action_CheckUpdate(object sender)
        {
            bool result = false;
            try
            {
                result = await downloadViewModel.CheckIfNewVersionExist();
            }
            catch(Exception ex)
            {
                PulseMessage(ex.Message);
                return;
            }


            if (result)
            {
                patchCanvas.setVisibilityFadeSelf(true);
                PulseMessage("Update available");
            }
            else
            {
                PulseMessage("Game is up to date");
            }


        }

        /// <summary>
        /// Marks a download in progress, shows the bar and disables the Download button, then
        /// restores all three once DownloadApp finishes or throws. Failures are shown as a message
        /// and return false.
        /// </summary>
        private async Task<bool> DownloadZF()
        {
            bool result = false;            
            progressBar.isVisible = true;
            downloadProgress = DownloadProgress.inprogress;
            downloadButton.Disable();

            try
            {
                // Each reported value is written straight into the progress bar's currentValue.
                var progress = new Progress<float>(percent =>
                {
                    progressBar.currentValue = percent;
                });

                result = await downloadViewModel.DownloadApp(progress);

            }
            catch (Exception ex)
            {
                PulseMessage(ex.Message);
            }

            // Runs after both success and a caught failure, so the ready state and the button are
            // always restored.
            downloadProgress = DownloadProgress.ready;
            downloadButton.Enable();
            progressBar.isVisible = false;

            return result;
        }

        /// <summary>
        /// Same flow as DownloadZF, using the demo download.
        /// </summary>
        private async Task<bool> DownloadDemo()
        {
            bool result = false;


            progressBar.isVisible = true;
            downloadProgress = DownloadProgress.inprogress;
            downloadButton.Disable();

            try
            {
                var progress = new Progress<float>(percent =>
                {
                    progressBar.currentValue = percent;
                });

                result = await downloadViewModel.DownloadDemo(progress);

            }
            catch (Exception ex)
            {
                PulseMessage(ex.Message);
            }

            downloadProgress = DownloadProgress.ready;
            downloadButton.Enable();
            progressBar.isVisible = false;

            return result;
        }


        /// <summary>
        /// Ignored while a download is in progress. For the full game, it needs a non-offline
        /// session and a positive version check before downloading, and it hides the Patch panel
        /// after a successful download; the demo downloads with neither check.
        /// </summary>
        private async void Action_Download(object sender)
        {
            bool result = false;
            if (downloadProgress == DownloadProgress.ready)
            {

                switch (gameType)
                {
                    case GameType.Zero_falls:
                        // An offline user gets the login popup instead, through Action_Open.
                        if (authStatus != AuthMode.Offline)
                        {
                            try
                            {
                                result = await downloadViewModel.CheckIfNewVersionExist();

                                // When no newer version exists, nothing is downloaded and no
                                // message is shown.
                                if (result)
                                {
                                    result = await DownloadZF();

                                    if (result)
                                    {
                                        patchCanvas.setVisibilityFadeSelf(false);
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                PulseMessage(ex.Message);
                            }

                        }
                        else
                        {
                            Action_Open(null);
                        }
                        
                        break;
                    case GameType.Zero_falls_demo:

                       result = await DownloadDemo();
                        break;
                }

            }

        }

        /// <summary>
        /// Awaits the view model's logout and ignores both its result and any exception.
        /// </summary>
        private async void Logout()
        {
            try
            {
                bool result = await mainWindowViewModel.Logout();
            } catch
            {

            }
        }

        /// <summary>
        /// Fills the news views from the "patch" folder under the current directory. Each .txt file
        /// is read, and its first line is used as an http or https link and its second as the
        /// description. Only files with a same-named .png that loads become a slot, in order of
        /// last write time from oldest, up to steamview.Length.
        /// </summary>
        public void LoadSteamView()
        {
            var path = Path.Combine(Directory.GetCurrentDirectory(), "patch");

            if (Directory.Exists(path))
            {
                
                // The extension comparison is exact, so a file ending in ".TXT" is not picked up.
                var files = new DirectoryInfo(path)
                    .GetFiles()                    
                    .Where(f => f.Extension == ".txt")
                    .OrderBy(f => f.LastWriteTime).ToList();

                int fileCounter = 0;
                foreach (var file in files)
                {
                    string text = "";
                    StreamReader reader = new StreamReader(file.FullName);
                    text = reader.ReadToEnd();
                    reader.Close();
                    // Splits on any line-ending style. "link\ndescription" gives two parts, while
                    // a single line without a line break gives one part and is skipped below.
                    string[] split = text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

                    if (split.Count() >= 2)
                    {
                        Uri uri;

                        // Only an absolute URI with the http or https scheme counts; otherwise
                        // both url and description stay empty, but the image can still fill a
                        // slot.
                        bool isUriCorrect = Uri.TryCreate(split[0], UriKind.Absolute, out uri)
                          && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

                        string url = "";
                        string description = "";

                        if (isUriCorrect)
                        {
                            url = split[0];
                            description = split[1];
                        }

                        // The image is looked up by replacing the .txt extension, so "news.txt"
                        // pairs with "news.png" in the same folder.
                        string newsImgFile = Path.ChangeExtension(file.FullName, ".png");
                        Texture2D texture = null;

                        if (File.Exists(newsImgFile))
                        {
                            texture = PNGLoader.readTexFromPng(newsImgFile, ImageType.concrete, GraphicsDevice);
                        }

                        // fileCounter advances only when a texture is placed, so files without an
                        // image do not leave gaps among the slots.
                        if (texture != null && fileCounter < steamview.Length)
                        {
                            steamview[fileCounter].SetElement(texture, description, url);
                            fileCounter++;
                        }

                    }

                }

            }
        }

        private void Action_Close(object sender)
        {
            this.Exit();
        }

        /// <summary>
        /// Opens the login popup with focus on the login field (index 0). While a download runs,
        /// only the focus changes and the popup stays closed.
        /// </summary>
        private void Action_Open(object sender)
        {
            inputFieldList[0].hasFocus = true;
            inputFieldList[1].hasFocus = false;

            if (downloadProgress == DownloadProgress.ready)
                popupActive = true;
        }




        /// <summary>
        /// Classifies this frame's mouse buttons against the previous frame. Each later matching
        /// test overwrites the earlier one, so right-button states win over left ones; for example,
        /// both buttons held gives rightbuttonholddown.
        /// </summary>
        private void updateMouseAction(MouseState currentMouse, MouseState lastMouse)
        {

            mouseClickState = MouseAction.hover;

            if (currentMouse.LeftButton == ButtonState.Released)
                mouseClickState = MouseAction.leftbuttonpress;

            // A release after a press is reported as leftbuttondown, so handlers act when the
            // button is let go.
            if (currentMouse.LeftButton == ButtonState.Released && lastMouse.LeftButton == ButtonState.Pressed)
                mouseClickState = MouseAction.leftbuttondown;

            if (currentMouse.LeftButton == ButtonState.Pressed && lastMouse.LeftButton == ButtonState.Pressed)
                mouseClickState = MouseAction.leftbuttonholddown;

            if (currentMouse.RightButton == ButtonState.Pressed && lastMouse.RightButton == ButtonState.Pressed)
                mouseClickState = MouseAction.rightbuttonholddown;

            if (currentMouse.RightButton == ButtonState.Released && lastMouse.RightButton == ButtonState.Pressed)
                mouseClickState = MouseAction.rightbuttondown;            

            // Checked last, so a left release while LeftShift is down becomes shiftbuttondown
            // instead of leftbuttondown.
            if (currentMouse.LeftButton == ButtonState.Released && lastMouse.LeftButton == ButtonState.Pressed && Keyboard.GetState().IsKeyDown(Keys.LeftShift))
                mouseClickState = MouseAction.shiftbuttondown;
        }

        private void ClosePopUp()
        {
            popupActive = false;
        }

        /// <summary>
        /// Applies the scheduled flags first, then handles key releases, fades, mouse routing and
        /// canvas updates. It stores the current mouse and keyboard states last, because every edge
        /// test in the next frame compares against them.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (schedulePatchLoad)
            {
                schedulePatchLoad = false;
                LoadSteamView();
            }

            if (scheduleLaunchVisible)
            {
                scheduleLaunchVisible = false;
                // Only one of the launch and download panels is shown at a time; if both flags
                // were set, the download panel wins, because its block runs second.
                launchCanvas.setVisibilityFadeSelf(true);
                downloadCanvas.setVisibilityFadeSelf(false);
            }

            if (scheduleDownloadVisible)
            {
                scheduleDownloadVisible = false;
                launchCanvas.setVisibilityFadeSelf(false);
                downloadCanvas.setVisibilityFadeSelf(true);
            }

            // Acts on release (down last frame, up now). Escape closes the popup if it is open and
            // otherwise exits the launcher.
            if (oldkeyboard.IsKeyDown(Keys.Escape) && Keyboard.GetState().IsKeyUp(Keys.Escape))
            {
                if (popupActive)
                {
                    popupActive = false;
                }
                else
                {
                    this.Exit();
                }          
            }

            // Enter submits the login only while the popup is open.
            if (oldkeyboard.IsKeyDown(Keys.Enter) && Keyboard.GetState().IsKeyUp(Keys.Enter))
            {
                if (popupActive)
                {
                    Action_Login(null);
                }
            }           

            // Ctrl+V replaces the whole value of each focused field with the clipboard text
            // instead of inserting at a cursor.
            if (oldkeyboard.IsKeyDown(Keys.V) && Keyboard.GetState().IsKeyUp(Keys.V) && Keyboard.GetState().IsKeyDown(Keys.LeftControl))
            {
                foreach (InputField inpField in inputFieldList)
                {
                    if (inpField.hasFocus)
                    {
                        inpField.inputFieldValue = TextCopy.ClipboardService.GetText();
                    }
                }
            }

            // Tab focuses the login field if no field has focus. Otherwise, it flips every field's
            // focus; with the two popup fields and one focused, this moves focus to the other.
            if (oldkeyboard.IsKeyDown(Keys.Tab) && Keyboard.GetState().IsKeyUp(Keys.Tab))
            {
                bool atLeastOneIsActive = false;
                foreach (InputField inpField in inputFieldList)
                {
                    if (inpField.hasFocus)
                        atLeastOneIsActive = true;
                }

                if (!atLeastOneIsActive)
                {
                    inputFieldList[0].hasFocus = true;
                    inputFieldList[0].ClickResponse();
                }
                else
                {
                    foreach (InputField inpField in inputFieldList)
                    {
                        inpField.hasFocus = !inpField.hasFocus;

                        if (inpField.hasFocus)
                            inpField.ClickResponse();
                    }
                }
            }

            // Elapsed seconds for this frame; the popup and message fades both scale with it, so
            // their speed does not depend on frame rate.
            float timedelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            MouseState mouseState = Mouse.GetState();
            KeyboardState keyState = Keyboard.GetState();
            Rectangle mouse = new Rectangle(mouseState.X, mouseState.Y, 1, 1);


            if (popupActive)
            {
                popupPhase += timedelta;
            }
            else
            {
                popupPhase -= timedelta;
            }
            popupPhase = MathHelper.Clamp(popupPhase, 0f, 1f);

            updateMouseAction(mouseState, oldMouse);

            // Clicks and hovers reach only one tree: the popup while it is open, otherwise the
            // main canvas. They are skipped entirely while the window is inactive.
            if (IsActive)
            {
                if (popupActive)
                    popUpCanvas.mouseCheck(mouse, mouseClickState);
                else
                    baseCanvas.mouseCheck(mouse, mouseClickState);
            }


            if (popupActive)
                popUpCanvas.update(timedelta, mouse, mouseClickState);
            else
                baseCanvas.update(timedelta, mouse,mouseClickState);

            // The progress and message canvases update every frame, whichever tree has input.
            progressCanvas.update(timedelta, mouse, mouseClickState);
            messageCanvas.update(timedelta, mouse, mouseClickState);

            messageTimer += timedelta;
            // Example with the 8-second duration: at 4 s, 4/8*1.4 = 0.7, so the alpha is 0.3; from
            // about 5.7 s on, it stays 0.
            messagePhase = 1 - MathHelper.Clamp(messageTimer / messageDuration * 1.4f,0f,1f);
            messageCanvas.alphaMultiplier = messagePhase;

            oldMouse = mouseState;
            oldkeyboard = keyState;
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw order sets the layering: main canvas, progress strip, dim overlay, popup, then the
        /// message bar on top.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black); //the color of the window background


            // Deferred sorting draws sprites in call order, and non-premultiplied blending matches
            // the plain alpha values used in the GUI colors.
            spriteBatch.Begin(SpriteSortMode.Deferred,
             BlendState.NonPremultiplied,
             SamplerState.LinearClamp,
             DepthStencilState.None,
             RasterizerState.CullCounterClockwise);


            baseCanvas.Draw(spriteBatch);
            progressCanvas.Draw(spriteBatch);

            // Dark overlay whose strength follows popupPhase; at phase 0.5, its alpha is 200 * 0.5
            // = 100, and it also fades out after the popup closes.
            if (popupPhase > 0)
                spriteBatch.Draw(Assets.white, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), new Color(0, 0, 0, 200) * popupPhase);

            // The popup itself is drawn only while active, so it disappears at once on close while
            // the overlay fades.
            if (popupActive)
            {
                popUpCanvas.Draw(spriteBatch);
            }

            messageCanvas.Draw(spriteBatch);

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
