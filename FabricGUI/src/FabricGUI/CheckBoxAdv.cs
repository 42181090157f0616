/*
 * A clickable toggle that draws a translucent base texture, an optional centred label and, when
 * checked, a fill texture on top. Each constructor fixes the look once: it measures the label up
 * front, sets the alpha range for the hover glow, and decides whether a fill is drawn and whether
 * the label swaps between two strings. mouseCheck records hover and toggles state on a left click,
 * update fades the base alpha and advances any move animation, and Draw paints the result. Hover
 * only counts if mouseCheck runs before update in a frame, because update clears the flag that
 * mouseCheck sets. reposition does not move the box itself; it sets up an animated slide that
 * update carries out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace FabricGUI
{
    public class CheckBoxAdv : GuiElement
    {
        /// <summary>
        /// The checkbox passes itself as sender, so one handler can tell apart several boxes.
        /// </summary>
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;
        Texture2D textureFill;
        Color baseColor;
        Color fontColor;
        Color fillColor;
        Color previewBaseColor;

        /// <summary>
        /// Bounds for the base colour's alpha as it fades. update clamps into [lowAlpha,
        /// highAlpha], so hovering brightens toward highAlpha and leaving dims toward lowAlpha.
        /// </summary>
        public int lowAlpha;
        public int highAlpha;

        float phase;
        /// <summary>
        /// When false, Draw never paints textureFill, so a checked box looks the same as an
        /// unchecked one apart from any label swap.
        /// </summary>
        bool fill = true;
        /// <summary>
        /// When true, Draw shows name while checked and name2 while unchecked, each centred with
        /// its own measured size.
        /// </summary>
        bool twoNames = false;

        SpriteFont font;
        Vector2 textSize;
        Vector2 textSize2;
        string name2;
        byte minOpacity;
        byte maxOpacity;
        /// <summary>
        /// Glow variant with a separate fill texture drawn over the base when checked. The base
        /// alpha starts at 40 and fades between 20 and 75.
        /// </summary>
        public CheckBoxAdv(string name, Texture2D textureBase, Texture2D textureFill, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, SpriteFont font, Color fontColor)
        {
            this.name = name;
            this.name2 = name;
            this.textureBase = textureBase;
            this.textureFill = textureFill;
            this.width = width;
            this.height = height;
            this.fill = true;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.twoNames = false;
            clickEvent = method;
            baseColor = new Color(196, 250, 255, 40);
            fillColor = new Color(196, 250, 255, 65);
            this.font = font;
            this.fontColor = fontColor;

            this.posX = posX;
            this.posY = posY;

            lowAlpha = 20;
            highAlpha = 75;
            region = new Rectangle(posX, posY, width, height);

            // If measuring throws, a size derived from the region is used instead. For a 100x40
            // box that is (54, 24) by integer division, which puts the label's top-left at (X+23,
            // Y+8).
            try
            {
                textSize = font.MeasureString(name);

            }
            catch
            {

                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }
        }

        /// <summary>
        /// No-glow variant with no font, so Draw paints no label. The fill texture is the base
        /// texture itself, and the white base with alpha kept between 240 and 255 stays almost
        /// opaque.
        /// </summary>
        public CheckBoxAdv(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, Color color) // basic checkbox with no glow
        {
            this.name = name;
            this.name2 = name;
            this.textureBase = textureBase;
            this.textureFill = textureBase;
            this.width = width;
            this.height = height;
            this.fill = true;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.twoNames = false;
            clickEvent = method;
            baseColor = Color.White;
            fillColor = new Color(196, 250, 255, 65);
            lowAlpha = 240;
            highAlpha = 255;
            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);
        }
        /// <summary>
        /// Plain labelled variant with fill set to false. Draw only touches textureFill and
        /// fillColor when fill is true, so they can stay unset here.
        /// </summary>
        public CheckBoxAdv(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, SpriteFont font, Color fontColor) // basic checkbox
        {
            this.name = name;
            this.name2 = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            clickEvent = method;
            lowAlpha = 20;
            highAlpha = 75;

            baseColor = new Color(196, 250, 255, 40);
            this.fill = false;
            this.twoNames = false;

            this.font = font;
            this.fontColor = fontColor;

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

        }
        /// <summary>
        /// Two-label variant: name is shown while checked and nameB while unchecked. Both are
        /// measured here so either can be centred. The fill is much stronger (alpha 155) over a
        /// fainter base (20) than in the other glow variant.
        /// </summary>
        public CheckBoxAdv(string name, string nameB, Texture2D textureBase, Texture2D textureFill, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, SpriteFont font, Color fontColor) //this checkbox switches the name between checked states
        {
            this.name = name;
            this.name2 = nameB;
            this.textureBase = textureBase;
            this.textureFill = textureFill;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            clickEvent = method;
            baseColor = new Color(196, 250, 255, 20);
            fillColor = new Color(196, 250, 255, 155);

            this.fill = true;
            this.twoNames = true;

            lowAlpha = 20;
            highAlpha = 75;

            this.font = font;
            this.fontColor = fontColor;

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

            // The second label is measured separately because it can differ in width. The same
            // region-based fallback applies if measuring throws.
            try
            {
                textSize2 = font.MeasureString(nameB);

            }
            catch
            {

                textSize2 = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }
        }

        /// <summary>
        /// Starts an animated slide instead of jumping. The current region becomes the origin and
        /// the new position with unchanged size becomes the target; moveRegion, called from update,
        /// interpolates between them. The autoscale flag is not used here.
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
        /// Fades the base alpha by +400 per second while hovered and -300 per second otherwise,
        /// each step truncated to a whole byte and clamped to [lowAlpha, highAlpha]. At 60 fps,
        /// elapsed is about 0.0167, giving 6 up or 5 down per frame, so fading in from 20 to 75
        /// takes about ten frames.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            if (mouseOver)
            {
                baseColor.A = (byte)MathHelper.Clamp(baseColor.A + (byte)(elapsed * 400), lowAlpha, highAlpha);
            }
            else
            {
                baseColor.A = (byte)MathHelper.Clamp(baseColor.A - (byte)(elapsed * 300), lowAlpha, highAlpha);
            }

            moveRegion(elapsed);
            // Hover is cleared on every update, so mouseCheck must set it again each frame for the
            // glow to keep rising.
            mouseOver = false;
        }

        /// <summary>
        /// Hit-tests the mouse rectangle against the current region and skips hidden boxes. Only a
        /// left click acts, and the handler runs before the toggle, so it reads the state from
        /// before the click.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (region.Intersects(mousePos) && isVisible)
            {
                mouseOver = true;
                switch (mouseClick)
                {
                    case MouseAction.leftClick:
                        clickEvent(this);
                        state = !state;
                        break;
                }
            }
        }
        /// <summary>
        /// Two near-identical paths. When alphaMultiplier is below 1, every colour's alpha is
        /// scaled by it so the whole box fades together; otherwise colours are used as stored. The
        /// order is base, then label, then fill, so a checked fill is painted over the text.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                if (alphaMultiplier < 1f)
                {

                    Color c = baseColor;
                    // For example, alpha 40 with multiplier 0.5 gives 20; the cast truncates, so
                    // 75 times 0.5 gives 37.
                    c.A = (byte)(c.A * alphaMultiplier);
                    spriteBatch.Draw(textureBase, region, c);
                    if (font != null)
                    {
                        c = fontColor;
                        c.A = (byte)(c.A * alphaMultiplier);
                        // Centres the label at x = X + W/2 - textWidth/2, rounded to a whole
                        // pixel. For X 10, W 100 and text 37 wide that is 41.5, which Math.Round
                        // takes to 42.
                        if (!twoNames)
                            spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize.X / 2.0f))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2.0f)))), c);
                        else
                        {
                            if (state)
                            {
                                spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize.X / 2.0f))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2.0f)))), c);

                            }
                            else
                            {
                                // In the unchecked two-label state, name2 is centred with its own
                                // measured size, textSize2.
                                spriteBatch.DrawString(font, name2, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize2.X / 2.0f))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize2.Y / 2.0f)))), c);

                            }
                        }
                    }
                    c = fillColor;
                    c.A = (byte)(c.A * alphaMultiplier);
                    // The fill needs both the checked state and a constructor that enabled fill.
                    if (state && fill)
                        spriteBatch.Draw(textureFill, region, c);
                }
                else
                {
                    spriteBatch.Draw(textureBase, region, baseColor);
                    if (font != null)
                    {
                        if (!twoNames && font != null)
                            spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize.X / 2.0f))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2.0f)))), fontColor);
                        else
                        {
                            if (state)
                            {
                                spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize.X / 2.0f))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2.0f)))), fontColor);

                            }
                            else
                            {
                                spriteBatch.DrawString(font, name2, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize2.X / 2.0f))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize2.Y / 2.0f)))), fontColor);

                            }
                        }

                    }
                    // Drawn last, so a checked fill covers both the base and the label.
                    if (state && fill)
                        spriteBatch.Draw(textureFill, region, fillColor);
                }



            }
        }
    }
}
