/*
 * A text element that draws its name string inside its region, placed by vertical and horizontal
 * alignment plus offsets. The constructors measure the text with the font and store textPosition
 * relative to the region's top-left corner. Draw adds region.Location every frame, so the animated
 * moves started by reposition and applied by moveRegion carry the text along without new layout.
 * setText replaces the string and redoes the layout through repositionText. The text is tinted
 * with baseColor, and its alpha is scaled by alphaMultiplier when that is below 1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FabricGUI
{
    public class Label : GuiElement
    {
        public delegate void ClickEvent();
        public ClickEvent clickEvent;

        SpriteFont font;
        Vector2 textSize;
        Vector2 textPosition;
        Vector2 textOrigin;
        Vector2 textTarget;
        VerticalAlignment verticalAligment;
        /// <summary>
        /// Vertical shift: added for top and center alignment, subtracted from the bottom edge for
        /// bottom alignment.
        /// </summary>
        int textOffset;
        /// <summary>
        /// Horizontal shift: added for left and center alignment, subtracted from the right edge
        /// for right alignment.
        /// </summary>
        int horizontalOffset;
        HorizontalAlignment horizontalAlignment;

        /// <summary>
        /// Defaults to centred vertically with a 5 px downward shift and left alignment with no
        /// horizontal offset. Example: height 30 and text height 18 give Y = round(15 − 9) + 5 =
        /// 11; region.Height / 2 is integer division, so height 31 also gives 15.
        /// </summary>
        public Label(string name, SpriteFont font, int posX, int posY, int offsetX, int offsetY, int width, int height, Color color)
        {
            this.name = name;
            this.width = width;
            this.height = height;
            this.baseColor = color;
            this.font = font;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.baseColor = color;

            this.posX = posX;
            this.posY = posY;

            region = new Rectangle(posX, posY, width, height);
            verticalAligment = VerticalAlignment.center;
            try
            {
                textSize = font.MeasureString(this.name);
            }
            catch
            {
                // If measuring fails, half the region plus 4 px is used as the text size so a
                // position can still be computed.
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }
            this.textOffset = 5;
            textPosition = new Vector2(0, (float)Math.Round(region.Height / 2 - textSize.Y / 2) + textOffset);
            horizontalOffset = 0;
            horizontalAlignment = HorizontalAlignment.left;

        }

        /// <summary>
        /// Same as the first constructor, but the vertical alignment and offset are chosen by the
        /// caller; an unrecognised alignment leaves textPosition at (0, 0).
        /// </summary>
        public Label(string name, SpriteFont font, int posX, int posY, int offsetX, int offsetY, int width, int height,
            Color color, VerticalAlignment verticalAligment, int textOffset)
        {
            this.name = name;
            this.width = width;
            this.height = height;
            this.baseColor = color;
            this.font = font;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.baseColor = color;

            this.posX = posX;
            this.posY = posY;

            region = new Rectangle(posX, posY, width, height);
            try
            {
                textSize = font.MeasureString(this.name);
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }
            this.textOffset = textOffset;
            this.verticalAligment = verticalAligment;
            switch (verticalAligment)
            {
                case VerticalAlignment.top:
                    textPosition = new Vector2(0, textOffset);
                    break;
                case VerticalAlignment.center:
                    textPosition = new Vector2(0, (float)Math.Round(region.Height / 2 - textSize.Y / 2) + textOffset);
                    break;
                case VerticalAlignment.bottom:
                    // Bottom example: height 30, text height 18 and offset 2 give Y = 30 − 18 − 2
                    // = 10.
                    textPosition = new Vector2(0, (float)Math.Round(region.Height - textSize.Y) - textOffset);
                    break;
                default:
                    break;
            }
            horizontalOffset = 0;
            horizontalAlignment = HorizontalAlignment.left;

        }

        /// <summary>
        /// Adds horizontal alignment. Left uses the offset alone, center centres the measured
        /// width, and right aligns to the right edge.
        /// </summary>
        public Label(string name, SpriteFont font, int posX, int posY, int offsetX, int offsetY, int width, int height,
                        Color color, VerticalAlignment verticalAligment, int textOffset, HorizontalAlignment horizontalAlignment, int horizontalOffset)
        {
            this.name = name;
            this.width = width;
            this.height = height;
            this.baseColor = color;
            this.font = font;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.baseColor = color;

            this.posX = posX;
            this.posY = posY;

            region = new Rectangle(posX, posY, width, height);
            try
            {
                textSize = font.MeasureString(this.name);
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }
            this.textOffset = textOffset;
            this.verticalAligment = verticalAligment;
            switch (verticalAligment)
            {
                case VerticalAlignment.top:
                    textPosition = new Vector2(0, textOffset);
                    break;
                case VerticalAlignment.center:
                    textPosition = new Vector2(0, (float)Math.Round(region.Height / 2 - textSize.Y / 2) + textOffset);
                    break;
                case VerticalAlignment.bottom:
                    textPosition = new Vector2(0, (float)Math.Round(region.Height - textSize.Y) - textOffset);
                    break;
                default:
                    break;
            }
            this.horizontalOffset = horizontalOffset;
            this.horizontalAlignment = horizontalAlignment;
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.left:
                    textPosition.X = (int)textPosition.X + horizontalOffset;
                    break;
                case HorizontalAlignment.center:
                    // Example: width 100 and text width 40 give X = round(50 − 20) + offset = 30 +
                    // offset.
                    textPosition.X = (float)Math.Round(region.Width / 2 - textSize.X / 2) + horizontalOffset;
                    break;
                case HorizontalAlignment.right:
                    textPosition.X = (float)Math.Round(region.Width - textSize.X) - horizontalOffset;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Repeats the constructors' alignment rules with the current textSize; setText calls it
        /// after measuring new text.
        /// </summary>
        void repositionText()
        {
            switch (verticalAligment)
            {
                case VerticalAlignment.top:
                    textPosition = new Vector2(0, textOffset);
                    break;
                case VerticalAlignment.center:
                    textPosition = new Vector2(0, (float)Math.Round(region.Height / 2 - textSize.Y / 2) + textOffset);
                    break;
                case VerticalAlignment.bottom:
                    textPosition = new Vector2(0, (float)Math.Round(region.Height - textSize.Y) - textOffset);
                    break;
                default:
                    break;
            }

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.left:
                    // Assigns the offset directly, since X is reset to 0 by the vertical step
                    // above.
                    textPosition.X = horizontalOffset;
                    break;
                case HorizontalAlignment.center:
                    textPosition.X = (float)Math.Round(region.Width / 2 - textSize.X / 2) + horizontalOffset;
                    break;
                case HorizontalAlignment.right:
                    textPosition.X = (float)Math.Round(region.Width - textSize.X) - horizontalOffset;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts an animated move of the region toward the new position; autoscale has no effect
        /// here.
        /// </summary>
        public override void reposition(int posX, int posY, bool autoscale)
        {
            this.posX = posX;
            this.posY = posY;
            originRegion = region;
            targetRegion = new Rectangle(posX, posY, width, height);
            elapsedRegion = 0;
            animateRegion = true;
        }

        /// <summary>
        /// Advances any region move and clears the hover flag until the next mouseCheck.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            moveRegion(elapsed);

            mouseOver = false;
        }

        /// <summary>
        /// name is the displayed text, so changing it changes what Draw shows, and the new string
        /// is re-measured before re-alignment.
        /// </summary>
        public void setText(string text)
        {
            name = text;
            try
            {
                textSize = font.MeasureString(name);
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }
            repositionText();
        }

        /// <summary>
        /// Only tracks hover; no callback is fired from a Label.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (region.Intersects(mousePos))
                mouseOver = true;
            else
                mouseOver = false;
        }

        /// <summary>
        /// Positions are relative, so the region's current location is added at draw time; the
        /// layer depth of 0.5 matters only under a depth-sorting sprite mode.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            try
            {
                if (isVisible)
                {
                    // Below full opacity, a copy of baseColor with its alpha scaled is used; e.g.
                    // alpha 200 at a multiplier of 0.5 becomes 100.
                    if (alphaMultiplier < 1)
                    {
                        Color c = baseColor;
                        c.A = (byte)(c.A * alphaMultiplier);
                        spriteBatch.DrawString(this.font, name, region.Location.ToVector2() + textPosition, c, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    }
                    else
                        spriteBatch.DrawString(this.font, name, region.Location.ToVector2() + textPosition, baseColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                }
            }
            catch
            {
                // If drawing fails, a white fallback message is tried at the same spot; a second
                // failure is swallowed.
                try
                {
                    spriteBatch.DrawString(this.font, "Something went wrong", region.Location.ToVector2() + textPosition, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                }
                catch
                {
                }
            }
        }
    }
}
