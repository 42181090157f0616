/*
 * Five GUI element types that each follow the same per-frame cycle: mouseCheck records whether the
 * pointer is over the element, update advances time-based animations from the elapsed time, and
 * Draw renders with a SpriteBatch. DownloadBar and ProgressBar turn changes of the inherited
 * currentValue into an eased fill animation. SteamView zooms and pans a preview image while
 * hovered and can open a URL on click. IconTip fades in a label under an icon, and ImageCanvas
 * fades its own alpha and a preview colour. SteamView, IconTip and ImageCanvas clear mouseOver at
 * the end of update, so mouseCheck must run before update in a frame for hover to count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FabricGUI
{
    /// <summary>
    /// Horizontal bar whose fill width follows currentValue relative to maxValue, sliding to each
    /// new value over lengthAnimDuration instead of jumping.
    /// </summary>
    public class DownloadBar : Canvas
    {
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;
        private bool isDragged = false;
        Texture2D textureBase;
        Texture2D blankTexture;
        Color baseColor;
        Color handleColor;
        Color tooltipColor;

        float minValue;
        float maxValue;
        bool mouseOverPrev;

        Vector2 tooltipPosition;
        bool isDrawingTooltip = false;
        Vector2 textSize;

        Color defaultHandleColor = new Color(196, 250, 255, 100);
        Color redHandleColor = new Color(210, 15, 15);

        Rectangle handleRegion;

        public int textOffset = 0;
        Color underlayColor;
        Color fillUnderColor;

        Color fillColor;

        /// <summary>
        /// The colours are fixed here and only fillColor changes afterwards, being rescaled from
        /// baseColor in every update; maxValue starts from max and can be changed with SetMax.
        /// </summary>
        public DownloadBar(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, SpriteFont font, int max, Color color)
        {
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.name = name;
            this.offsetX = offsetX;
            this.offsetY = offsetY;

            this.baseColor = color;
            this.fillUnderColor = new Color(0, 0, 0, 40);
            this.underlayColor = new Color(196, 250, 255, 40);
            this.fillColor = baseColor;
            this.handleColor = new Color(196, 250, 255, 100);
            this.tooltipColor = new Color(196, 250, 255, 20);

            this.font = font;

            this.posX = posX;
            this.posY = posY;
            this.region = new Rectangle(posX, posY, width, height);
            this.sliderWidth = this.region.Width - 40;
            this.sliderHeight = this.region.Height / 2;
            this.handleHeight = sliderHeight;

            blankTexture = Assets.white;
            this.maxValue = max;

            fontVerticalOffest = region.Height / 2 - (int)font.MeasureString("T").Y / 2;
            fontCharWidth = (int)font.MeasureString("T").X;
            this.sortType = SortType.none;

            elementList = new List<GuiElement>();
        }

        /// <summary>
        /// currentVisualLength is recomputed only while a length animation runs, so a new maximum
        /// shows once currentValue next changes.
        /// </summary>
        public void SetMax(float maxValue)
        {
            this.maxValue = maxValue;
        }

        /// <summary>
        /// Only records the start and target rectangles and arms animateRegion; region itself is
        /// left as it is here, and update calls moveRegion every frame after this.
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
        /// Steps run in a fixed order: advance an animation already running, retint the fill,
        /// detect a new value, then store prevValue, so a change seen this frame starts moving on
        /// the next frame.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            // Same width as the inset fill area in Draw (region.Width - 4), so a value equal to
            // maxValue fills the bar exactly; for a 204-pixel bar this is 200.
            int seekableX = region.Width - 4;

            if (lengthAnimated)
            {
                // Phase advances by elapsed / 0.5 per frame, so with elapsed 0.016 it gains 0.032
                // and reaches 1 after about 32 frames.
                lengthPhase += (elapsed) * (1 / lengthAnimDuration);

                if (lengthPhase >= 1)
                {
                    lengthPhase = 1;
                    lengthAnimated = false;
                }

                // With an eased value of 60, maxValue 100 and seekableX 200, the fill becomes (60
                // / 100) * 200 = 120 pixels; the cast to int truncates.
                float setCurrentVisualLength = ToolBox.easeInEaseOut(originValue, currentValue, lengthPhase);
                currentVisualLength = (int)((setCurrentVisualLength / maxValue) * seekableX);
            }

            // The fill tint is baseColor scaled by a factor ToolBox.sinHill derives from
            // lengthPhase within 0.5 and 0.95; when idle the phase stays at 1, so the tint stays
            // fixed.
            this.fillColor = baseColor * ToolBox.sinHill(0.5f, 0.95f, this.lengthPhase);

            // A change restarts the phase from 0 with originValue set to the previous value, so a
            // change during an animation starts the new ease from that value rather than from the
            // drawn length.
            if(prevValue != currentValue)
            {
                originValue = prevValue;
                targetValue = currentValue;
                lengthPhase = 0;
                lengthAnimated = true;
            }

            moveRegion(elapsed);
            // Must come after the comparison above, otherwise a change would never be seen.
            prevValue = currentValue;
        }

        /// <summary>
        /// Hover is tested against handleRegion rather than region, and mouseOver is only set here,
        /// never cleared.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (handleRegion.Intersects(mousePos))
            {
                this.mouseOver = true;
                tooltipPosition = mousePos.Location.ToVector2();

                if (mouseClick == MouseAction.leftDrag)
                    isDragged = true;
            }
        }

        private void startdragEvent(Rectangle mousePos)
        {

        }

        float prevValue;

        Rectangle sliderRegion;

        int sliderWidth;
        int sliderHeight;
        int handleHeight;

        SpriteFont font;

        public delegate void ClickThresh(GuiElement researchProg);
        public ClickThresh clickThreshAction;

        string remainingCost;
        string remainingTime;

        float percentage;

        int fontVerticalOffest;
        int fontCharWidth;

        /// <summary>
        /// Layers are drawn back to front: dark background, a 2-pixel inset underlay, the flat
        /// fill, the end-cap sprite, then the two labels.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                spriteBatch.Draw(Assets.white, region, new Color(19, 25, 25, 200));

                Rectangle fillUnderlayRegion = new Rectangle(region.X + 2, region.Y + 2, region.Width - 4, region.Height - 4);
                spriteBatch.Draw(Assets.white, fillUnderlayRegion, fillUnderColor);

                float seekableXLength = fillUnderlayRegion.Width;
                Rectangle fillRegion = new Rectangle(fillUnderlayRegion.X, fillUnderlayRegion.Y, currentVisualLength, fillUnderlayRegion.Height);
                spriteBatch.Draw(Assets.white, fillRegion, fillColor);

                int offset = 5;
                // The cap width is the fill length plus 5, limited to 0..36; a 10-pixel fill gives
                // 15 and a fill of 31 or more gives 36.
                int texWiscStart = MathHelper.Clamp(currentVisualLength + offset, 0, 36); //36

                // The source rectangle takes the texWiscStart columns that end at x = 54 of
                // progressSheet; the destination places the cap's right edge 5 pixels past the
                // fill end, so for a 10-pixel fill it spans 15 pixels from the underlay's left
                // edge.
                Rectangle srcFillRegion = new Rectangle(54 - texWiscStart, 0, texWiscStart, 36);
                Rectangle dstFillRegion = new Rectangle((fillUnderlayRegion.X + currentVisualLength - texWiscStart) + offset, region.Y, texWiscStart, region.Height);
                spriteBatch.Draw(Assets.progressSheet, dstFillRegion, srcFillRegion, baseColor);

                // currentValue is printed unrounded here; both strings are centred vertically
                // using the height of the percent string and moved by textOffset, the name 10
                // pixels from the left edge and the percentage right-aligned 10 pixels from the
                // right edge.
                string percentText = currentValue.ToString() + "%";
                Vector2 percentStrSize = font.MeasureString(percentText);
                spriteBatch.DrawString(font, name, new Vector2(region.X + 10, (int)((region.Y + (region.Height / 2) - (percentStrSize.Y / 2f)) + textOffset)), baseColor);
                spriteBatch.DrawString(font, percentText, new Vector2((int)(region.X + region.Width - percentStrSize.X - 10), (int)((region.Y + (region.Height / 2) - (percentStrSize.Y / 2f)) + textOffset)), baseColor);
            }
        }

        float targetValue;

        /// <summary>
        /// Runs from 0 to 1 during a length animation and stays at 1 afterwards.
        /// </summary>
        float lengthPhase;
        float originValue;
        /// <summary>
        /// Fill width in pixels that Draw uses; only update writes it.
        /// </summary>
        int currentVisualLength;

        bool lengthAnimated = false;
        /// <summary>
        /// Duration of one fill animation in the same units as elapsed.
        /// </summary>
        float lengthAnimDuration = .5f;
    }

    /// <summary>
    /// Behaves like DownloadBar except that the fill tint uses an upper bound of 0.65 and the
    /// percentage is rounded to one decimal place.
    /// </summary>
    public class ProgressBar : Canvas
    {
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;
        private bool isDragged = false;
        Texture2D textureBase;
        Texture2D blankTexture;
        Color baseColor;
        Color handleColor;
        Color tooltipColor;

        float minValue;
        float maxValue;
        bool mouseOverPrev;

        Vector2 tooltipPosition;
        bool isDrawingTooltip = false;
        Vector2 textSize;

        Color defaultHandleColor = new Color(196, 250, 255, 100);
        Color redHandleColor = new Color(210, 15, 15);

        Rectangle handleRegion;

        public int textOffset = 0;
        Color underlayColor;
        Color fillUnderColor;

        Color fillColor;

        public ProgressBar(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, SpriteFont font, int max, Color color)
        {
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.name = name;
            this.offsetX = offsetX;
            this.offsetY = offsetY;

            this.baseColor = color;
            this.fillUnderColor = new Color(0,0,0, 40);
            this.underlayColor = new Color(196, 250, 255, 40);
            this.fillColor = baseColor;
            this.handleColor = new Color(196, 250, 255, 100);
            this.tooltipColor = new Color(196, 250, 255, 20);

            this.font = font;

            this.posX = posX;
            this.posY = posY;
            this.region = new Rectangle(posX, posY, width, height);
            this.sliderWidth = this.region.Width - 40;
            this.sliderHeight = this.region.Height / 2;
            this.handleHeight = sliderHeight;

            blankTexture = Assets.white;
            this.maxValue = max;

            fontVerticalOffest = region.Height / 2 - (int)font.MeasureString("T").Y / 2;
            fontCharWidth = (int)font.MeasureString("T").X;
            this.sortType = SortType.none;

            elementList = new List<GuiElement>();
        }

        public void SetMax(float maxValue)
        {
            this.maxValue = maxValue;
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

        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            int seekableX = region.Width - 4;

            if (lengthAnimated)
            {
                // Same timing as DownloadBar: the phase reaches 1 after a total elapsed of
                // lengthAnimDuration.
                lengthPhase += (elapsed) * (1 / lengthAnimDuration);

                if (lengthPhase >= 1)
                {
                    lengthPhase = 1;
                    lengthAnimated = false;
                }

                float setCurrentVisualLength = ToolBox.easeInEaseOut(originValue, currentValue, lengthPhase);
                currentVisualLength = (int)((setCurrentVisualLength / maxValue) * seekableX);
            }

            // The 0.65 bound keeps this fill tint in a narrower range than DownloadBar's 0.95.
            this.fillColor = baseColor * ToolBox.sinHill(0.5f, 0.65f, this.lengthPhase);

            if (prevValue != currentValue)
            {
                originValue = prevValue;
                targetValue = currentValue;
                lengthPhase = 0;
                lengthAnimated = true;
            }

            moveRegion(elapsed);
            prevValue = currentValue;
        }

        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (handleRegion.Intersects(mousePos))
            {
                this.mouseOver = true;
                tooltipPosition = mousePos.Location.ToVector2();

                if (mouseClick == MouseAction.leftDrag)
                    isDragged = true;
            }
        }

        private void startdragEvent(Rectangle mousePos)
        {

        }

        float prevValue;

        Rectangle sliderRegion;

        int sliderWidth;
        int sliderHeight;
        int handleHeight;

        SpriteFont font;

        public delegate void ClickThresh(GuiElement researchProg);
        public ClickThresh clickThreshAction;

        string remainingCost;
        string remainingTime;

        float percentage;

        int fontVerticalOffest;
        int fontCharWidth;

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                spriteBatch.Draw(Assets.white, region, new Color(19, 25, 25, 200));

                Rectangle fillUnderlayRegion = new Rectangle(region.X + 2, region.Y + 2, region.Width - 4, region.Height - 4);
                spriteBatch.Draw(Assets.white, fillUnderlayRegion, fillUnderColor);

                float seekableXLength = fillUnderlayRegion.Width;
                Rectangle fillRegion = new Rectangle(fillUnderlayRegion.X, fillUnderlayRegion.Y, currentVisualLength, fillUnderlayRegion.Height);
                spriteBatch.Draw(Assets.white, fillRegion, fillColor);

                int offset = 5;
                int texWiscStart = MathHelper.Clamp(currentVisualLength + offset, 0, 36); //36

                Rectangle srcFillRegion = new Rectangle(54 - texWiscStart, 0, texWiscStart, 36);
                Rectangle dstFillRegion = new Rectangle((fillUnderlayRegion.X + currentVisualLength - texWiscStart) + offset, region.Y, texWiscStart, region.Height);
                spriteBatch.Draw(Assets.progressSheet, dstFillRegion, srcFillRegion, baseColor);

                // Rounded to one decimal, so 42.37 shows as 42.4%.
                string percentText = Math.Round(currentValue, 1).ToString() + "%";
                Vector2 percentStrSize = font.MeasureString(percentText);
                spriteBatch.DrawString(font, name, new Vector2(region.X + 10, (int)((region.Y + (region.Height / 2) - (percentStrSize.Y / 2f)) + textOffset)), baseColor);
                spriteBatch.DrawString(font, percentText, new Vector2((int)(region.X + region.Width - percentStrSize.X - 10), (int)((region.Y + (region.Height / 2) - (percentStrSize.Y / 2f)) + textOffset)), baseColor);
            }
        }

        float targetValue;

        float lengthPhase;
        float originValue;
        int currentVisualLength;

        bool lengthAnimated = false;
        float lengthAnimDuration = .5f;
    }

    /// <summary>
    /// Preview tile that enlarges and pans its image while hovered, shows its name near the bottom,
    /// and opens its url when left-clicked.
    /// </summary>
    public class SteamView : GuiElement
    {
        public delegate void ClickEvent();
        public ClickEvent clickEvent;

        SpriteFont font;
        Vector2 textSize;
        Vector2 textPosition;

        fRectangle renderRegion;
        fRectangle sourceRegion;
        Vector2 centerAnchor;

        string url;

        Color fontColor;

        Texture2D image;
        float phaseSize;

        float panTimer;
        float panSpeed;
        float panDistance;
        float panDuration = 10f;

        /// <summary>
        /// The tile starts hidden; SetElement supplies the picture, caption and link and makes it
        /// visible.
        /// </summary>
        public SteamView(string name, Texture2D texture, Texture2D image, SpriteFont font, int posX, int posY, int offsetX, int offsetY, int width, int height, Color color)
        {
            this.name = name;
            this.width = width;
            this.height = height;
            this.textureBase = texture;
            this.baseColor = color;
            this.font = font;
            this.fontColor = CONFIG.textColorMedium;

            this.offsetX = offsetX;
            this.offsetY = offsetY;

            this.baseColor = new Color(255, 255, 255, 255);
            this.baseColor = color;
            color.A = 140;

            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);

            // If MeasureString throws, a size of half the region plus 4 is used instead, so a
            // 64x64 region gives 36x36.
            try
            {
                textSize = font.MeasureString(name);
            }
            catch
            {
                textSize = new Vector2((region.Width / 2) + 4, (region.Height / 2) + 4);
            }

            // Relative to the region: horizontally centred and 8 pixels below its bottom edge.
            textPosition = new Vector2((int)Math.Round(region.Width / 2 - textSize.X / 2f), region.Height + 8);

            isVisible = false;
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

        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            // Hovering fades the text alpha toward 215 and the image alpha toward 255, and leaving
            // fades them back to 120 and 180.
            ToolBox.AnimateAlpha(ref fontColor, 120, 215, mouseOver, elapsed, 400);
            ToolBox.AnimateAlpha(ref baseColor, 180, 255, mouseOver, elapsed, 200);

            // Zoom phase and pan timer both run forward while hovered and backward otherwise, so
            // leaving the tile zooms out and pans back toward the start.
            if (mouseOver)
            {
                phaseSize += elapsed;
                panTimer += elapsed;
            }
            else
            {
                phaseSize -= elapsed;
                panTimer -= elapsed;
            }

            // Zoom is complete after a total hover time of 1 and the pan after panDuration (10).
            panTimer = MathHelper.Clamp(panTimer, 0, panDuration);
            phaseSize = MathHelper.Clamp(phaseSize, 0, 1);

            float easedVal = ToolBox.easeInEaseOut(0, 1, phaseSize);
            // Scale goes from 1 to 1.12 along the eased zoom phase.
            float scalar = 1 + (easedVal * .12f);

            // Growth is split evenly on both sides to keep the centre fixed; at full zoom a
            // 200x100 tile draws as 224x112 shifted 12 pixels left and 6 up.
            renderRegion = new fRectangle(region.X - (region.Width * scalar - region.Width) / 2f, region.Y - (region.Height * scalar - region.Height) / 2f, region.Width * scalar, region.Height * scalar);
            // Only a window 1.6 times the tile size is sampled from the image, so a 200x100 tile
            // reads a 320x160 area.
            sourceRegion = new fRectangle(0, 0, region.Width * 1.6f, region.Height * 1.6f);
            if(image != null)
            {
                // Pan range is the image width left over beyond that window; a 600-pixel-wide
                // image leaves 600 - 320 = 280.
                panDistance = image.Width - (region.Width * 1.6f);
                if(panDistance > 100)
                {
                    panSpeed = panDistance / panDuration;
                }
            }

            // The window's left edge moves along the eased pan fraction, so after the full 10
            // units of hover it sits panDistance pixels to the right.
            sourceRegion.X = ToolBox.easeInEaseOut(0, 1, panTimer / panDuration)* panDistance;
            moveRegion(elapsed);
            // Cleared every frame; mouseCheck sets it again while the pointer stays over the tile.
            mouseOver = false;
        }

        /// <summary>
        /// The caption is stored in name, which Draw prints.
        /// </summary>
        public void SetElement(Texture2D image, string text, string url)
        {
            this.name = text;
            this.image = image;
            this.url = url;
            this.isVisible = true;
        }

        /// <summary>
        /// The hover test uses the unscaled region, not the zoomed renderRegion.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (region.Intersects(mousePos))
            {
                mouseOver = true;
                switch (mouseClick)
                {
                    case MouseAction.leftClick:
                        // With UseShellExecute the url goes to the operating system's shell, which
                        // opens it with the default handler; null and empty urls are skipped.
                        if (url != "" && url != null)
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                        break;
                }
            }
            else
                mouseOver = false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Both image and caption are placed in the zoomed renderRegion, so the caption, 5
            // pixels in and 30 above the bottom, moves with the zoom; drawing it is skipped once
            // its alpha reaches 0.
            if (image != null)
                spriteBatch.Draw(image, renderRegion, sourceRegion, baseColor);

            if (fontColor.A != 0)
                spriteBatch.DrawString(font, name, new Vector2(renderRegion.X + 5, renderRegion.Y + renderRegion.Height - 30), fontColor);
        }
    }

    /// <summary>
    /// Icon whose name fades in below it while the pointer is over it.
    /// </summary>
    public class IconTip : GuiElement
    {
        public delegate void ClickEvent();
        public ClickEvent clickEvent;

        SpriteFont font;
        Vector2 textSize;
        Vector2 textPosition;

        Color fontColor;

        HorizontalAlignment horizontalAlignment;

        public IconTip(string name, Texture2D texture, SpriteFont font, int posX, int posY, int offsetX, int offsetY, int width, int height, Color color)
        {
            this.name = name;
            this.width = width;
            this.height = height;
            this.textureBase = texture;
            this.baseColor = color;
            this.font = font;
            this.fontColor = CONFIG.textColorMedium;

            this.offsetX = offsetX;
            this.offsetY = offsetY;

            // The icon keeps the colour's RGB but always draws at alpha 140.
            this.baseColor = new Color(255, 255, 255, 140);
            this.baseColor = color;
            this.baseColor.A = 140;

            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);

            try
            {
                textSize = font.MeasureString(name);
            }
            catch
            {
                textSize = new Vector2((region.Width / 2) + 4, (region.Height / 2) + 4);
            }

            textPosition = new Vector2((int)Math.Round(region.Width / 2 - textSize.X / 2f), region.Height + 8);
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

        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            // Text alpha goes between 0 and 255, so the label is invisible when the icon is not
            // hovered.
            ToolBox.AnimateAlpha(ref fontColor, 0, 255, mouseOver, elapsed, 400);
            moveRegion(elapsed);
            mouseOver = false;
        }

        /// <summary>
        /// Sets mouseOver both ways, and update clears it again after reading it.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (region.Intersects(mousePos))
                mouseOver = true;
            else
                mouseOver = false;
        }

        /// <summary>
        /// The label is drawn at the region position plus textPosition, which puts it centred under
        /// the icon.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if(fontColor.A != 0)
                spriteBatch.DrawString(font, name, new Vector2(region.X, region.Y) + textPosition, fontColor);

            spriteBatch.Draw(textureBase, region, baseColor);
        }
    }

    /// <summary>
    /// Image panel whose alpha rises while hovered and whose previewColor brightens toward white
    /// while it is hovered and isPreviewing is set; hovering also fires mouseOverEvent.
    /// </summary>
    public class ImageCanvas : GuiElement
    {
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;

        public delegate void MouseOverEvent(GuiElement sender);
        public MouseOverEvent mouseOverEvent;

        /// <summary>
        /// Bounds for baseColor's alpha in update: 190 when idle, 255 when hovered.
        /// </summary>
        byte lowAlpha;
        byte highAlpha;

        public Color baseColor;
        public Color fontColor;
        public Color previewColor;
        public Color previewBaseColor;

        Texture2D blankTexture;

        Vector2 charSize = Vector2.Zero;

        SpriteFont font;

        Texture2D textureBase2;

        Vector2 textSize;

        float phase;

        /// <summary>
        /// The alpha of the color argument is used as given until the first update clamps it into
        /// 190..255.
        /// </summary>
        public ImageCanvas(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, Color color)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.baseColor = color;
            this.previewBaseColor = new Color(196, 250, 255, 80);

            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);
            this.highAlpha = 255;
            this.lowAlpha = 190;

            blankTexture = Assets.white;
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

        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            // Alpha rises at 300 and falls at 400 per unit of elapsed, clamped and then cast to
            // byte; from 255 with elapsed 0.016 and no hover it becomes 248.6, stored as 248.
            if (mouseOver)
                baseColor.A = (byte)MathHelper.Clamp(baseColor.A + elapsed * 300, lowAlpha, highAlpha);
            else
                baseColor.A = (byte)MathHelper.Clamp(baseColor.A - elapsed * 400, lowAlpha, highAlpha);

            // Brightening takes a total elapsed of 0.5 and fading back about 0.83.
            if(mouseOver && isPreviewing)
                phase += elapsed * 2;
            else
                phase -= elapsed * 1.2f;

            phase = MathHelper.Clamp(phase, 0, 1);

            // phase 0 gives previewBaseColor, 1 gives white and 0.5 an even mix; previewColor is
            // public, and Draw here uses only baseColor.
            previewColor = Color.Lerp(previewBaseColor, Color.White, phase);
            
            moveRegion(elapsed);
            // Cleared every frame so hover lasts only while mouseCheck keeps reporting it.
            mouseOver = false;
        }

        /// <summary>
        /// Hidden panels ignore the pointer; mouseOverEvent is invoked on every call that hits, so
        /// each frame the pointer stays over a visible panel.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if(region.Intersects(mousePos) && isVisible)
            {
                mouseOver = true;

                if(mouseOverEvent != null)
                    mouseOverEvent(this);
            }           
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(textureBase, region, baseColor);
        }
    }
}
