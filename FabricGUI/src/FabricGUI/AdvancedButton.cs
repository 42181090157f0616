/*
 * Draws a clickable GUI button in one of two styles and fades its highlight while the pointer is
 * over it. mouseCheck sets mouseOver and fires the click and hover callbacks. update moves a fade
 * phase toward 1 or 0, derives alpha values from it, advances any move animation and then clears
 * mouseOver. mouseCheck must therefore run before update in each frame, or the hover fade never
 * rises. Style 0 tints a base texture and puts an icon in a square at the left edge. Style 1 draws
 * sprite-sheet regions under a fading overlay, and the third constructor makes it an on/off
 * toggle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static FabricGUI.Assets;

namespace FabricGUI
{
    public class AdvancedButton : GuiElement
    {
        public delegate void ClickEvent(GuiElement sender);

        public delegate void MouseOverEvent(AdvancedButton sender);

        public ClickEvent clickEvent;
        public MouseOverEvent mouseOverEvent;

        /// <summary>
        /// Alpha bounds for the background in style 0 or the overlay in style 1; update
        /// interpolates between them by phase.
        /// </summary>
        public byte lowAlpha;
        public byte highAlpha;

        /// <summary>
        /// Alpha bounds for the label text, interpolated by the same phase.
        /// </summary>
        public byte lowAlphaFont;
        public byte highAlphaFont;

        public Color baseColor;
        public Color fontColor;
        public Color previewColor;
        public Color previewBaseColor;
        /// <summary>
        /// Length of a full fade in the units of elapsed: with elapsed 0.016 per frame, phase
        /// changes by 0.04 per frame and goes from 0 to 1 in 25 frames.
        /// </summary>
        float duration = 0.4f;
        /// <summary>
        /// Fade position from 0 (idle) to 1 (fully highlighted), kept in that range by the clamp in
        /// update.
        /// </summary>
        float phase;
        Color overlayColor;
        /// <summary>
        /// Set to true only by the third constructor; then each accepted click flips state after
        /// the callback has run.
        /// </summary>
        bool togglable;

        Texture2D blankTexture;
        Texture2D textureImage;

        SpriteFont font;

        /// <summary>
        /// Selects the drawing and fade style: the first constructor sets 0 and the other two set
        /// 1.
        /// </summary>
        int overlayType;

        public Rectangle imageSource;
        Rectangle imageSourceOn;
        Rectangle overlaySource;

        Vector2 textSize;

        /// <summary>
        /// Style 0 hover-only button: no click callback is stored, so mouseCheck only reports
        /// hovering. The label is measured once here; a null font makes MeasureString throw, and
        /// the catch uses half the region size plus 4, e.g. 200x40 gives 104x24.
        /// </summary>
        public AdvancedButton(string name, Texture2D textureBase, Texture2D textureImage, Rectangle imageSource, int posX, int posY, int offsetX, int offsetY, int width, int height, MouseOverEvent mouseOverEvent, SpriteFont font)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.textureImage = textureImage;
            this.width = width;
            this.height = height;
            this.imageSource = imageSource;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.font = font;
            this.mouseOverEvent = mouseOverEvent;

            // The starting alphas are only placeholders: the first update replaces baseColor.A and
            // fontColor.A with values from phase, e.g. 20 and 80 at phase 0.
            baseColor = new Color(196, 250, 255, 50);
            previewBaseColor = new Color(196, 250, 255, 80);
            togglable = false;
            this.fontColor = new Color(196, 250, 255, 50);
            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);

            highAlpha = 80;
            lowAlpha = 20;
            highAlphaFont = 140;
            lowAlphaFont = 80;
            blankTexture = textureBase;
            overlayType = 0;

            try { textSize = font.MeasureString(this.name); } catch { textSize = new Vector2((region.Width / 2) + 4, (region.Height / 2) + 4); }

        }

        /// <summary>
        /// Style 1 labelled button: baseSource is drawn opaque and overlaySource on top of it, with
        /// an alpha that fades from 0 to 98 while the pointer hovers.
        /// </summary>
        public AdvancedButton(string name, Texture2D textureBase, Rectangle baseSource, Rectangle overlaySource, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent clickEvent, SpriteFont font, Color fontColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.imageSource = baseSource;
            this.overlaySource = overlaySource;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.font = font;
            this.clickEvent = clickEvent;

            baseColor = new Color(255, 255, 255, 255);
            overlayColor = new Color(255, 255, 255, 255);
            togglable = false;
            this.fontColor = fontColor;
            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);

            highAlpha = 98;
            lowAlpha = 0;
            highAlphaFont = 255;
            lowAlphaFont = 200;
            blankTexture = textureBase;
            overlayType = 1;

            try { textSize = font.MeasureString(this.name); } catch { textSize = new Vector2((region.Width / 2) + 4, (region.Height / 2) + 4); }

        }

        /// <summary>
        /// Style 1 toggle button with no font, so Draw shows no label; state picks baseSource when
        /// false and baseSource2 when true.
        /// </summary>
        public AdvancedButton(string name, Texture2D textureBase, Rectangle baseSource, Rectangle baseSource2, Rectangle overlaySource, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent clickEvent, bool state)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.imageSource = baseSource;
            this.imageSourceOn = baseSource2;
            this.overlaySource = overlaySource;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.state = state;
            this.clickEvent = clickEvent;

            baseColor = new Color(255, 255, 255, 255);
            overlayColor = new Color(255, 255, 255, 255);
            togglable = true;
            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);

            highAlpha = 98;
            lowAlpha = 0;
            highAlphaFont = 255;
            lowAlphaFont = 200;
            blankTexture = textureBase;
            overlayType = 1;
        }


        /// <summary>
        /// Starts an animated move: the current region becomes the origin and the new position the
        /// target, and the moveRegion call in update advances it from elapsed 0. width and height
        /// stay unchanged.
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

        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            switch (overlayType)
            {
                case 0:
                    // Phase rises while hovered and falls otherwise; the Lerp result is truncated
                    // by the byte cast, e.g. phase 0.5 between 20 and 80 gives background alpha
                    // 50.
                    if (mouseOver) { phase += elapsed / duration; }
                    else { phase -= elapsed / duration; }

                    phase = MathHelper.Clamp(phase, 0f, 1f);
                    baseColor.A = (byte)MathHelper.Lerp(lowAlpha, highAlpha, phase);
                    fontColor.A = (byte)MathHelper.Lerp(lowAlphaFont, highAlphaFont, phase);

                    break;
                case 1:
                    if (mouseOver) { phase += elapsed / duration; }
                    else { phase -= elapsed / duration; }

                    phase = MathHelper.Clamp(phase, 0f, 1f);
                    // Style 1 fades the overlay instead, and the base stays opaque.
                    overlayColor.A = (byte)MathHelper.Lerp(lowAlpha, highAlpha, phase);

                    fontColor.A = (byte)MathHelper.Lerp(lowAlphaFont, highAlphaFont, phase);

                    break;
                default:
                    break;
            }

            moveRegion(elapsed);

            // Cleared every frame, so hover lasts only while mouseCheck keeps setting it before
            // the next update.
            mouseOver = false;
        }

        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            // Hidden buttons ignore the pointer. Otherwise the region only has to overlap the
            // pointer rectangle.
            if (region.Intersects(mousePos) && isVisible)
            {
                mouseOver = true;
                if (clickEvent != null)
                {
                    switch (mouseClick)
                    {
                        // Plain and shift left clicks act the same. The callback runs before the
                        // toggle, so it reads state as it was before this click.
                        case MouseAction.leftClick:
                            clickEvent(this);
                            if (togglable)
                                state = !state;
                            break;
                        case MouseAction.shiftLeftClick:
                            clickEvent(this);
                            if (togglable)
                                state = !state;
                            break;

                    }
                }
                // Fires on every check while the pointer overlaps, not only when the pointer
                // enters.
                if (mouseOverEvent != null)
                    mouseOverEvent(this);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                switch (overlayType)
                {
                    case 0:
                        // When alphaMultiplier is not 1, only a copy of the colour has its alpha
                        // scaled, so the fields update drives stay untouched.
                        if (alphaMultiplier != 1)
                        {
                            Color tempBaseColor = baseColor;
                            tempBaseColor.A = (byte)(tempBaseColor.A * alphaMultiplier);
                            spriteBatch.Draw(textureBase, region, tempBaseColor);

                            // A square with side region.Height at the left edge holds the icon,
                            // which is cut from textureImage by imageSource and stretched to fill
                            // the square.
                            Rectangle tempSquareRect = new Rectangle(region.X, region.Y, region.Height, region.Height);
                            spriteBatch.Draw(textureBase, tempSquareRect, tempBaseColor);
                            spriteBatch.Draw(textureImage, tempSquareRect, imageSource, Color.White * alphaMultiplier);
                        }
                        else
                        {
                            spriteBatch.Draw(textureBase, region, baseColor);

                            Rectangle tempSquareRect = new Rectangle(region.X, region.Y, region.Height, region.Height);
                            spriteBatch.Draw(textureBase, tempSquareRect, baseColor);
                            spriteBatch.Draw(textureImage, tempSquareRect, imageSource, Color.White);

                        }

                        break;
                    case 1:
                        if (alphaMultiplier != 1)
                        {
                            Color tempBaseColor = baseColor;
                            tempBaseColor.A = (byte)(tempBaseColor.A * alphaMultiplier);
                            // state selects which sprite-sheet region forms the base;
                            // overlaySource is then drawn over the same rectangle with the faded
                            // overlay colour.
                            if (!state)
                                spriteBatch.Draw(textureBase, region, imageSource, tempBaseColor);
                            else
                            {
                                spriteBatch.Draw(textureBase, region, imageSourceOn, tempBaseColor);
                            }

                            tempBaseColor = overlayColor;
                            tempBaseColor.A = (byte)(tempBaseColor.A * alphaMultiplier);
                            spriteBatch.Draw(textureBase, region, overlaySource, tempBaseColor);
                        }
                        else
                        {
                            if (!state)
                                spriteBatch.Draw(textureBase, region, imageSource, baseColor);
                            else
                            {
                                spriteBatch.Draw(textureBase, region, imageSourceOn, baseColor);
                            }
                            spriteBatch.Draw(textureBase, region, overlaySource, overlayColor);
                        }
                        break;
                }

                if (font != null)
                {
                    if (alphaMultiplier != 1)
                    {
                        Color tempFontColor = fontColor;
                        tempFontColor.A = (byte)(fontColor.A * alphaMultiplier);


                        // The label is right-aligned 8 pixels in from the right edge, vertically
                        // centred and rounded to whole pixels: width 200, height 40 and text 60x20
                        // put it at X+132, Y+10.
                        spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + (region.Width - 8 - textSize.X)), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2)))), tempFontColor);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + (region.Width - 8 - textSize.X)), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2)))), fontColor);

                    }
                }
            }
        }


    }
}
