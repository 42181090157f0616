/*
 * Shared static settings: a GUI move duration and a pale cyan text colour.
 */
using Microsoft.Xna.Framework;
using static FabricGUI.Assets;

namespace FabricGUI
{
    public static class CONFIG
    {
        public static float guiMoveDuration = 0.2f;
        public static Color textColorMedium = new Color(197, 250, 255, 240);
    }
}
