/*
 * Draws a fixed block of wrapped text inside a region, aligned vertically. The text is wrapped to
 * the region width less innerBorder on both sides and kept as one string, so a single DrawString
 * call draws all lines. textPosition is an offset from the region's top-left, which lets
 * reposition animate only the region while the text follows. SetText rewraps, measures the new
 * height and realigns; Draw optionally applies alphaMultiplier.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace FabricGUI
{
    class TextBoxStatic : GuiElement
    {
        public delegate void ClickEvent();
        public ClickEvent clickEvent;
        private SpriteFont font;
        private Vector2 textSize;
        private Vector2 textPosition;
        private Vector2 textOrigin;
        private Vector2 textTarget;
        /// <summary>
        /// Wrapped text as one string, with line breaks from ToolBox.WrapText.
        /// </summary>
        private string wrapedText;
        private VerticalAlignment verticalAligment;
        private int textOffset;
        private float innerBorder;
        /// <summary>
        /// When true, Draw ignores alphaMultiplier and uses baseColor's own alpha.
        /// </summary>
        public bool supressAlpha = false;

        public TextBoxStatic(string name,
            SpriteFont font,
            int posX,
            int posY,
            int offsetX,
            int offsetY,
            int width,
            int height,
            Color color,
            VerticalAlignment verticalAligment,
            int textOffset,
            float innerBorder)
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
            this.innerBorder = innerBorder;
            this.region = new Rectangle(posX, posY, width, height);
            float lineSpacing = font.LineSpacing;
            // Measures the wrapped text so center and bottom alignment use the real multi-line
            // height; width 200 and innerBorder 10 wrap at 180.
            try
            {
                textSize = font.MeasureString(ToolBox.WrapText(font, name, region.Width - (2 * innerBorder)));
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }

            this.textOffset = textOffset;
            this.verticalAligment = verticalAligment;

            // These positions are relative to the region; Draw adds region.X and region.Y.
            switch (verticalAligment)
            {
                case VerticalAlignment.top:
                    textPosition = new Vector2(innerBorder, textOffset);
                    break;
                case VerticalAlignment.center:
                    textPosition = new Vector2(innerBorder, (int)Math.Round((double)region.Height / 2 - textSize.Y / 2)+ textOffset);
                    break;
                case VerticalAlignment.bottom:
                    textPosition = new Vector2(innerBorder, (int)Math.Round((double)region.Height - textSize.Y)- textOffset);
                    break;
                default: break;
            }

            this.wrapedText = ToolBox.WrapText(font, name, region.Width - (2 * innerBorder));
            
        }

        /// <summary>
        /// Sets height to the measured text height, but region keeps its size until the next
        /// reposition builds targetRegion from it. Center and bottom offsets are recomputed against
        /// the current region height; top keeps its offset.
        /// </summary>
        public void SetText(string input)
        {

            this.wrapedText = ToolBox.WrapText(font, input, region.Width - (2 * this.innerBorder));
            this.height = (int)(font.MeasureString(wrapedText).Y);
            textSize = font.MeasureString(wrapedText);
            if (verticalAligment == VerticalAlignment.center)
                textPosition.Y = (int)Math.Round((double)region.Height / 2 - textSize.Y / 2) + textOffset;
            else if (verticalAligment == VerticalAlignment.bottom)
                textPosition.Y = (int)Math.Round((double)region.Height - textSize.Y) - textOffset;
        }
        /// <summary>
        /// Only the region is animated; because textPosition is relative, the text follows without
        /// a separate target.
        /// </summary>
        public override void reposition(
            int posX,
            int posY,
            bool autoscale)
        {
            this.posX = posX;
            this.posY = posY;
            this.originRegion = this.region;
            this.targetRegion = new Rectangle(posX, posY, this.width, this.height); this.textOrigin = this.textPosition;
            this.elapsedRegion = 0;
            this.animateRegion = true;
        }
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {

            this.moveRegion(elapsed);
            // mouseOver is cleared every update and set again only by mouseCheck.
            this.mouseOver = false;
        }


        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (this.region.Intersects(mousePos))
                this.mouseOver = true;
            else
                this.mouseOver = false;
        }
        /// <summary>
        /// Alpha is scaled only when alphaMultiplier is not 1 and supressAlpha is false; exceptions
        /// while drawing are caught and the text is skipped for that frame.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            try
            {
                if (this.isVisible)
                {
                    if (this.alphaMultiplier != 1 && supressAlpha == false)
                    {
                        Color auxColor = this.baseColor;
                        auxColor.A = (byte)(this.baseColor.A *
                            this.alphaMultiplier);

                        spriteBatch.DrawString(this.font,
                        this.wrapedText,
                        new Vector2(region.X + this.textPosition.X, region.Y + this.textPosition.Y),
                        auxColor,0, Vector2.Zero,1, SpriteEffects.None,0.5f);

                    }
                    else
                    {

                        spriteBatch.DrawString(this.font,
                        this.wrapedText,
                        new Vector2(region.X + this.textPosition.X, region.Y + this.textPosition.Y),
                        this.baseColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    }


                }
            }
            catch
            {

            }
        }
    }
}
