/*
 * Draws a rectangular clickable button whose background alpha rises while the pointer is over it
 * and falls back afterwards, optionally with a centred label or a fitted preview image. mouseCheck
 * sets mouseOver and fires the click and hover callbacks. update must follow it in the same frame:
 * it adjusts alpha and the preview tint from mouseOver and then clears it. Draw renders the
 * result. Disabled buttons ignore the pointer and draw a grey background with red text. The
 * constructors differ in their alpha ranges, colours, font and preview image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FabricGUI
{
    public class BasicButton : GuiElement
    {
        public delegate void ClickEvent(GuiElement sender);

        public delegate void MouseOverEvent(GuiElement sender);

        public ClickEvent clickEvent;

        public MouseOverEvent mouseOverEvent;

        public byte lowAlpha;
        public byte highAlpha;

        public Color fontColor;
        public Color previewColor;
        public Color previewBaseColor;

        Texture2D blankTexture;
        Texture2D textureBase2;

        /// <summary>
        /// Preview tint position: 0 shows previewBaseColor and 1 shows white.
        /// </summary>
        float phase;
        Vector2 textSize;

        SpriteFont font;

        /// <summary>
        /// Plain background button with no font, so no label is drawn; alpha moves between 20 and
        /// 80.
        /// </summary>
        public BasicButton(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;

            this.clickEvent = method;

            baseColor = new Color(196, 250, 255, 50);
            previewBaseColor = new Color(196, 250, 255, 80);
            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);
            highAlpha = 80;
            lowAlpha = 20;
            blankTexture = Assets.white;
        }

        /// <summary>
        /// The caller supplies the tint; alpha ranges from 120 to 240, and the first update clamps
        /// the supplied alpha into that range.
        /// </summary>
        public BasicButton(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, Color baseColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;

            this.clickEvent = method;

            this.baseColor = baseColor;
            this.previewBaseColor = new Color(196, 250, 255, 80);

            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);
            highAlpha = 240;
            lowAlpha = 120;
            blankTexture = Assets.white;
        }

        /// <summary>
        /// Preview button: isPreviewing makes Draw show textureBase2 fitted inside the region, and
        /// hovering brightens it from pale cyan toward white.
        /// </summary>
        public BasicButton(string name, Texture2D textureBase, Texture2D textureBase2, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, Color baseColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.textureBase2 = textureBase2;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;

            this.clickEvent = method;

            this.baseColor = baseColor;
            this.previewBaseColor = new Color(196, 250, 255, 210);
            this.posX = posX;
            this.posY = posY;
            isPreviewing = true;
            region = new Rectangle(posX, posY, width, height);
            highAlpha = 240;
            lowAlpha = 120;
            blankTexture = Assets.white;
        }

        /// <summary>
        /// Labelled button; a null font makes MeasureString throw, and the catch keeps a
        /// half-size-plus-4 estimate, e.g. 120x30 gives 64x19.
        /// </summary>
        public BasicButton(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, SpriteFont font, Color fontColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.clickEvent = method;
            baseColor = new Color(255, 255, 255, 220);

            this.posX = posX;
            this.posY = posY;

            this.font = font;
            this.fontColor = fontColor;

            try { textSize = font.MeasureString(name); } catch { textSize = new Vector2((width / 2) + 4, (height / 2) + 4); }


            region = new Rectangle(posX, posY, width, height);
            highAlpha = 255;
            lowAlpha = 220;
            blankTexture = Assets.white;
        }

        /// <summary>
        /// The same as the labelled constructor, with a hover callback added.
        /// </summary>
        public BasicButton(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, MouseOverEvent overMethod, SpriteFont font, Color fontColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.clickEvent = method;
            this.mouseOverEvent = overMethod;
            baseColor = new Color(255, 255, 255, 220);

            this.posX = posX;
            this.posY = posY;

            this.font = font;
            this.fontColor = fontColor;

            try { textSize = font.MeasureString(name); } catch { textSize = new Vector2((width / 2) + 4, (height / 2) + 4); }


            region = new Rectangle(posX, posY, width, height);
            highAlpha = 255;
            lowAlpha = 220;
            blankTexture = Assets.white;
        }

        public BasicButton(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, MouseOverEvent overMethod, SpriteFont font, Color fontColor, int fontVerticalOffset)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.clickEvent = method;
            this.mouseOverEvent = overMethod;
            baseColor = new Color(255, 255, 255, 220);

            this.posX = posX;
            this.posY = posY;

            this.font = font;
            this.fontColor = fontColor;
            // Shrinking the measured height by twice the offset moves the centred label down by
            // the offset: a text height of 20 with offset 3 becomes 14, so the label's top sits 7
            // pixels above the centre instead of 10.
            try
            {
                textSize = font.MeasureString(name);
                textSize.Y -= fontVerticalOffset * 2;
            }
            catch { textSize = new Vector2((width / 2) + 4, (height / 2) + 4 + (fontVerticalOffset * 2)); }


            region = new Rectangle(posX, posY, width, height);
            highAlpha = 255;
            lowAlpha = 220;
            blankTexture = Assets.white;
        }

        public override void Enable()
        {
            enabled = true;
            base.Enable();
        }
        /// <summary>
        /// A disabled button stops responding in mouseCheck, and Draw switches it to the grey and
        /// red colours.
        /// </summary>
        public override void Disable()
        {
            enabled = false;
            base.Disable();
        }

        /// <summary>
        /// Starts an animated move from the current region to the new position; the moveRegion call
        /// in update advances it. Size is kept.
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
            // The int copy lets the value pass 255 or drop below 0 before the clamp. Each step is
            // cast to byte, so with elapsed 0.016 alpha rises by 6 (6.4 truncated) and falls by 4
            // per frame.
            int tempAlpha = baseColor.A;
            if (mouseOver)
                tempAlpha += (byte)(elapsed * 400);
            else
                tempAlpha -= (byte)(elapsed * 250);
            // Clamping to the constructor's range also pulls a caller-supplied starting alpha into
            // that range on the first call.
            tempAlpha = (byte)MathHelper.Clamp(tempAlpha, lowAlpha, highAlpha);
            baseColor.A = (byte)tempAlpha;

            // While hovered in preview mode, the tint reaches white in 0.5 units of elapsed. It
            // falls back in about 0.83 units.
            if (mouseOver && isPreviewing)
                phase += elapsed * 2;
            else
                phase -= elapsed * 1.2f;
            phase = MathHelper.Clamp(phase, 0, 1f);
            previewColor = Color.Lerp(previewBaseColor, Color.White, phase);
            moveRegion(elapsed);

            // Cleared so hover lasts only while mouseCheck keeps setting it each frame.
            mouseOver = false;
        }

        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            // enabled is also required, so a disabled button neither hovers nor clicks, and its
            // alpha fades down to lowAlpha.
            if (region.Intersects(mousePos) && isVisible && enabled)
            {
                mouseOver = true;

                switch (mouseClick)
                {
                    // Plain and shift left clicks both run the click callback.
                    case MouseAction.leftClick:
                        clickEvent(this);
                        break;
                    case MouseAction.shiftLeftClick:
                        clickEvent(this);
                        break;

                }
                if (mouseOverEvent != null)
                    mouseOverEvent(this);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                Color tempBaseColor;
                if (enabled)
                    tempBaseColor = baseColor;
                else
                    tempBaseColor = new Color(167, 167, 167, 200);

                // The grey disabled colour is scaled by alphaMultiplier too.
                tempBaseColor.A = (byte)(tempBaseColor.A * alphaMultiplier);
                // Preview mode draws the background with baseColor as it is, then scales the image
                // by its longer side and centres it: a 100x200 image in an 80x60 region becomes
                // 30x60 at X+25.
                if (isPreviewing && textureBase2 != null)
                {
                    spriteBatch.Draw(textureBase, region, baseColor);

                    int tempWidth, tempHeight;
                    // Taller-than-wide images are scaled to the region height and all others to
                    // its width, keeping the aspect ratio.
                    if (textureBase2.Height > textureBase2.Width)
                    {
                        tempWidth = (int)(textureBase2.Width * ((float)region.Height / (float)textureBase2.Height));
                        tempHeight = region.Height;
                    }
                    else
                    {
                        tempWidth = region.Width;
                        tempHeight = (int)(textureBase2.Height * ((float)region.Width / (float)textureBase2.Width));
                    }
                    spriteBatch.Draw(textureBase2, new Rectangle(region.X + region.Width / 2 - (tempWidth/2),
                                                                 region.Y + region.Height / 2 - (tempHeight/2), tempWidth, tempHeight), previewColor);

                }
                else
                {
                    if (alphaMultiplier != 1)
                    {
                        spriteBatch.Draw(textureBase, region, tempBaseColor);
                    }
                    else
                    {
                        spriteBatch.Draw(textureBase, region, tempBaseColor);
                    }
                }
                if (enabled)
                    tempBaseColor = fontColor;
                else
                    tempBaseColor = new Color(217, 0, 0, 255);

                // The alpha always comes from fontColor scaled by alphaMultiplier, even when the
                // red disabled colour is used.
                tempBaseColor.A = (byte)(fontColor.A * alphaMultiplier);

                if (font != null)
                {
                    if (alphaMultiplier != 1)
                    {

                        // The label is centred both ways and rounded to whole pixels: region
                        // (10,10,100,30) with text 40x16 places it at (40,17).
                        spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize.X / 2))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2)))), tempBaseColor);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, name, new Vector2((float)Math.Round(region.X + ((region.Width / 2) - (textSize.X / 2))), (float)Math.Round(region.Y + ((region.Height / 2) - (textSize.Y / 2)))), tempBaseColor);

                    }
                }
            }
        }


    }
}
