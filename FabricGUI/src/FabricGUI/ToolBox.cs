/*
 * Geometry, animation and text-wrapping helpers for the GUI: a float rectangle that rounds to an
 * integer Rectangle, clamped interpolation of rectangles and values, an alpha fade kept within
 * bounds, and greedy word wrapping. WrapText and WrapDynamicText both use WrapLines, which splits
 * on single spaces and measures the text with the given SpriteFont. The dynamic version also gives
 * each line an offset and a staggered start timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FabricGUI
{
    public struct fRectangle
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public fRectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public static implicit operator Rectangle(fRectangle r)
        {
            // Each field is rounded on its own with banker's rounding, so X 0.5 becomes 0 and
            // Width 1.5 becomes 2.
            return new Rectangle((int)Math.Round(r.X), (int)Math.Round(r.Y), (int)Math.Round(r.Width), (int)Math.Round(r.Height));
        }
    }

    public class DynamicText
    {
        public List<string> textLines = new List<string>();
        public List<float> timers = new List<float>();
        public List<Vector2> offsets = new List<Vector2>();
    }

    public static class ToolBox
    {
        public static Rectangle lerpRectangle(Rectangle origin, Rectangle target, float phase)
        {
            phase = MathHelper.Clamp(phase, 0, 1);
            // The casts truncate instead of rounding: X lerped from 0 to 3 at phase 0.5 gives 1.5,
            // which is stored as 1.
            return new Rectangle((int)MathHelper.Lerp(origin.X, target.X, phase), (int)MathHelper.Lerp(origin.Y, target.Y, phase),
                (int)MathHelper.Lerp(origin.Width, target.Width, phase), (int)MathHelper.Lerp(origin.Height, target.Height, phase));
        }

        public static float easeInEaseOut(float origin, float target, float phase)
        {
            phase = MathHelper.Clamp(phase, 0, 1);
            // This is the smoothstep curve 3p² − 2p³, which has zero slope at both ends and gives
            // 0.5 at phase 0.5, so lerping 0 to 10 gives 5.
            return MathHelper.Lerp(origin, target, phase * phase * (3 - 2 * phase));
        }

        public static float sinHill(float low, float high, float phase)
        {
            // The result rises from low at phase 0 to high at 0.5 and falls back to low at 1.
            return low + (high - low) * (float)Math.Sin(MathHelper.Clamp(phase, 0, 1) * Math.PI);
        }

        public static void AnimateAlpha(ref Color color, int low, int high, bool mouseOver, float elapsed, float speed)
        {
            // Alpha rises by speed per second while hovered and falls otherwise, and is then
            // clamped to [low, high].
            float alpha = color.A + (mouseOver ? speed : -speed) * elapsed;
            color.A = (byte)MathHelper.Clamp(alpha, low, high);
        }

        public static string WrapText(SpriteFont font, string text, float width)
        {
            return string.Join("\n", WrapLines(font, text, width));
        }

        public static DynamicText WrapDynamicText(SpriteFont font, string text, int width, float innerBorder, float lineDuration)
        {
            DynamicText dynamicText = new DynamicText();
            // The wrap width leaves out innerBorder on both sides: width 85 with border 10 leaves
            // 65.
            foreach (string line in WrapLines(font, text, width - 2 * innerBorder))
            {
                // Line n is placed n line spacings down and inset by innerBorder, and its timer
                // starts at −n × lineDuration, so each later line begins further below zero.
                dynamicText.offsets.Add(new Vector2(innerBorder, dynamicText.textLines.Count * font.LineSpacing));
                dynamicText.timers.Add(-dynamicText.textLines.Count * lineDuration);
                dynamicText.textLines.Add(line);
            }
            return dynamicText;
        }

        static List<string> WrapLines(SpriteFont font, string text, float width)
        {
            List<string> lines = new List<string>();
            StringBuilder line = new StringBuilder();
            foreach (string word in text.Split(' '))
            {
                // A line is flushed only when it already holds text, so a word wider than width is
                // never split and gets a line of its own.
                if (line.Length > 0 && font.MeasureString(line + " " + word).X > width)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                }
                if (line.Length > 0)
                    line.Append(' ');
                line.Append(word);
            }
            // The last line is always added, so empty text gives one empty line.
            lines.Add(line.ToString());
            return lines;
        }
    }
}
