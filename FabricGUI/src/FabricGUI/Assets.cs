/*
 * Holds the textures and fonts the GUI shares as static fields, which one LoadAssets call fills
 * through a ContentManager. LoadAssets must run before any BasicButton is built, because those
 * constructors read Assets.white. Fields are null until they are loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FabricGUI
{
    public static class Assets
    {
        public static Texture2D white;
        public static Texture2D black;
        public static Texture2D background;
        public static Texture2D backgroundPopUp;

        public static Texture2D buttonLaunch;
        public static Texture2D buttonCheck;
        public static Texture2D buttonGeneral;
        public static Texture2D buttonBasic;
        public static Texture2D progressSheet;
        public static Texture2D demo_ic;
        public static Texture2D zf_ic;
        public static Texture2D buttonMinimalize;
        public static Texture2D buttonClose;

        public static SpriteFont FF12;
        public static SpriteFont FF14;
        public static SpriteFont FF16;
        public static SpriteFont FF14reg;
        public static SpriteFont jaapokki14;

        /// <summary>
        /// Each string is a content asset name. ContentManager.Load throws if an asset cannot be
        /// found, and then the loads after it do not run.
        /// </summary>
        public static void LoadAssets(ContentManager content)
        {
            white = content.Load<Texture2D>("white");
            background = content.Load<Texture2D>("background");
            buttonLaunch = content.Load<Texture2D>("button_launch");
            buttonCheck = content.Load<Texture2D>("button_check");
            buttonGeneral = content.Load<Texture2D>("button_general");
            buttonBasic = content.Load<Texture2D>("button_basic");

            FF12 = content.Load<SpriteFont>("Forgotten12");
            FF14 = content.Load<SpriteFont>("Forgotten14");
            FF16 = content.Load<SpriteFont>("Forgotten16");
            jaapokki14 = content.Load<SpriteFont>("Jaapokki14");
            buttonMinimalize = content.Load<Texture2D>("button_minimalize");
            buttonClose = content.Load<Texture2D>("button_close");

            backgroundPopUp = content.Load<Texture2D>("popup_background");
            progressSheet = content.Load<Texture2D>("progressBar");
            demo_ic = content.Load<Texture2D>("Demo_ic");
            zf_ic = content.Load<Texture2D>("ZF_ic");
        }

        /// <summary>
        /// Both are created on the class's first use with RasterizerState defaults; nothing in this
        /// class changes them.
        /// </summary>
        public static RasterizerState scissorTestTrue = new RasterizerState();
        public static RasterizerState scissorTestFalse = new RasterizerState();
    }
}
