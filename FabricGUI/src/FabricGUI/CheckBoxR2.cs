/*
 * A toggle box with two layouts. With a font, it draws a wide translucent bar with a left-aligned
 * label and a square check area at its right end; without one, the check mark fills most of the
 * box. The check-area and label positions are derived from region, first in the constructor and
 * then on every step of the move animation in moveRegion, so they follow the box as it slides.
 * mouseCheck records hover and toggles state on a left click, update fades the base alpha and
 * drives the animation, and Draw picks the layout by whether a font was given.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FabricGUI
{
    public class CheckBoxR2 : GuiElement
    {
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;

        /// <summary>
        /// Declared here, so this class reads and writes its own textureBase and name instead of
        /// the GuiElement members of the same names.
        /// </summary>
        Texture2D textureBase;
        Texture2D textureFill;
        Color baseColor;
        Color fontColor;
        SpriteFont font;
        /// <summary>
        /// Where the check mark is drawn: an inset of the whole box without a font, or a
        /// height-sized square at the right end with one.
        /// </summary>
        Rectangle checkRegion;
        /// <summary>
        /// Square behind the check mark, drawn only in the labelled layout.
        /// </summary>
        Rectangle checkUnderRegion;

        /// <summary>
        /// Source rectangle inside textureFill from which the check mark is cut; it is drawn scaled
        /// to checkRegion.
        /// </summary>
        Rectangle checkTextureRegion = new Rectangle(0,36,28,28);
        Color checkColor = new Color(167, 216, 220);

        string name;
        Vector2 textPosition;
        Vector2 textSize;

        /// <summary>
        /// Unlabelled variant. checkRegion insets the box 2 px on each side, so a 100x30 box at
        /// (10, 10) gives (12, 12, 96, 26). checkUnderRegion and textPosition stay unset because
        /// Draw skips them without a font.
        /// </summary>
        public CheckBoxR2(string name, Texture2D textureBase, Texture2D textureFill, int posX, int posY,int offsetX, int offsetY, int width, int height, ClickEvent method)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.textureFill = textureFill;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            clickEvent = method;
            baseColor = new Color(196, 250, 255, 40);

            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);
            checkRegion = new Rectangle(region.X + 2, region.Y + 2, region.Width - 4, region.Height - 4);

        }

        /// <summary>
        /// Labelled variant. The check square's side equals the height and it sits flush right, so
        /// at posX 10, width 200, height 30 it starts at x 180. The label starts 8 px from the left
        /// edge and is centred vertically.
        /// </summary>
        public CheckBoxR2(string name, Texture2D textureBase, Texture2D textureFill, int posX, int posY,int offsetX, int offsetY, int width, int height, ClickEvent method, SpriteFont font, Color fontColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.textureFill = textureFill;
            this.font = font;
            this.fontColor = fontColor;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            clickEvent = method;
            baseColor = new Color(196, 250, 255, 40);

            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);

            try
            {
                textSize = font.MeasureString(name);

            }
            catch
            {

                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }

            checkUnderRegion = new Rectangle(posX + width - height, posY, height, height);
            checkRegion = new Rectangle(posX + width - height, posY, height, height);
            textPosition = new Vector2(posX + 8, (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2.0f))));
        }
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
        /// Interpolates the region as in a plain slide, but also rebuilds the derived rectangles
        /// from the interpolated region each step, choosing the layout by whether a font is
        /// present, as the constructors do. On the final step region snaps to the target, while the
        /// derived rectangles keep the values computed from that step's interpolation.
        /// </summary>
        public override void moveRegion(float elapsed)
        {
            if (animateRegion)
            {

                elapsedRegion += elapsed;
                phaseRegion = elapsedRegion / regionMoveDuration;
                region = ToolBox.lerpRectangle(originRegion, targetRegion, phaseRegion);
                checkUnderRegion = new Rectangle(region.X + width - height, region.Y, height, height);
                checkRegion = font != null ? new Rectangle(region.X + width - height, region.Y, height, height) : new Rectangle(region.X + 2, region.Y + 2, region.Width - 4, region.Height - 4);
                textPosition = new Vector2(region.X + 8, (float)Math.Round(region.Y + ((region.Height/ 2) - (textSize.Y / 2.0f))));
                if (elapsedRegion >= regionMoveDuration)
                {
                    animateRegion = false;
                    region = targetRegion;
                    elapsedRegion = 0;
                }
            }

        }
        /// <summary>
        /// Alpha is held in an int so the sum or difference can leave the byte range before being
        /// clamped to the fixed bounds 20 to 75. Fading out at 200 per second is slower than fading
        /// in at 400, about 3 per frame against 6 at 60 fps.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            int alpha = baseColor.A;
            if (mouseOver)
                alpha += (byte)(elapsed * 400);
            else
                alpha -= (byte)(elapsed * 200);
            alpha = (byte)MathHelper.Clamp(alpha, 20, 75);
            baseColor.A = (byte)alpha;

            moveRegion(elapsed);
            mouseOver = false;
        }

        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (region.Intersects(mousePos) && isVisible)
            {
                mouseOver = true;
                switch (mouseClick)
                {
                    case MouseAction.leftClick:

                        // The handler is optional here. It runs before the toggle, so it sees the
                        // state from before the click.
                        if (clickEvent != null)
                            clickEvent(this);


                        state = !state;

                        break;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Color alphaColor = baseColor;
            if (isVisible)
            {

               

                // The background bar covers the whole region first, so everything else is drawn
                // over it.
                spriteBatch.Draw(textureBase, region, baseColor);

                if (font != null)
                {
                    spriteBatch.DrawString(font, name, textPosition, fontColor);
                    // The base texture is drawn again over the check square, layering it more
                    // opaque than the rest of the bar.
                    spriteBatch.Draw(textureBase, checkUnderRegion, baseColor);
                   alphaColor = baseColor;
                    alphaColor.A *= 2;

                    // The check mark appears only while checked, cut from checkTextureRegion and
                    // tinted with checkColor.
                    if (state) spriteBatch.Draw(textureFill, checkRegion, checkTextureRegion, checkColor);
                }
                else
                {
                    alphaColor = baseColor;
                    alphaColor.A *= 2;
                    // Without a label, the check mark is also shown while mouseOver is set, not
                    // only when checked.
                    if (state || mouseOver) spriteBatch.Draw(textureFill, checkRegion, checkTextureRegion, checkColor);
                }
            }
        }
    }
}
