/*
 * Draws wrapped text whose lines fade in one by one, and slides the text along with its region
 * when moved. The constructor measures the text, places it inside the region by vertical alignment
 * and wraps it with ToolBox.WrapDynamicText, which supplies lines, offsets and per-line timers.
 * update advances animationPhase and moveRegion, and Draw gives each line an alpha from that phase
 * plus its own timer. SetText rewraps and restarts the fade; reposition sets region and text
 * targets that moveRegion interpolates together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FabricGUI
{
    class TextBox : GuiElement
    {
        public delegate void ClickEvent();
        public ClickEvent clickEvent;
        private Texture2D textureBase;
        private Color baseColor;
        private SpriteFont font;
        private Vector2 textSize;
        private Vector2 textPosition;
        private Vector2 textOrigin;
        private Vector2 textTarget;
        /// <summary>
        /// Wrapped lines with a drawing offset and a timer for each, from ToolBox.WrapDynamicText.
        /// </summary>
        private DynamicText wrapedText;
        private VerticalAlignment verticalAligment;
        private int textOffset;
        private string[] lineArray;
        private float[] phaseArray;
        private float animationPhase;
        /// <summary>
        /// Stores the reciprocal of the constructor argument, a fade rate, so Draw multiplies
        /// instead of dividing.
        /// </summary>
        private float lineDuration;
        private float innerBorder;
        public TextBox(string name,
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
            float lineTimer,
            float innerBorder,
            float lineDuration)
        {
            // Example: an argument of 0.5 seconds gives a rate of 2.
            this.lineDuration = 1 / lineDuration;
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
            this.verticalAligment = verticalAligment;
            this.region = new Rectangle(posX, posY, width, height);
            float lineSpacing = font.LineSpacing;
            // If measuring throws, a size derived from the region is used instead.
            try
            {
                textSize = font.MeasureString(name);
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }

            this.textOffset = textOffset;

            // Positions are absolute: top places the text textOffset below region.Y, center
            // centres its measured height, bottom aligns it to the bottom edge and lifts it by
            // textOffset. Example: Y 100, height 60, text 20 tall centres at 120 plus textOffset.
            switch (verticalAligment)
            {
                case VerticalAlignment.top:
                    textPosition = new Vector2(region.X, (float)Math.Round((float)region.Y) + textOffset);
                    break;
                case VerticalAlignment.center:
                    textPosition = new Vector2(region.X, (int)Math.Round((double)region.Y + region.Height / 2 - textSize.Y / 2)+ textOffset);
                    break;
                case VerticalAlignment.bottom:
                    textPosition = new Vector2(region.X, (int)Math.Round((double)region.Y + region.Height - textSize.Y)- textOffset);
                    break;
                default: break;
            }
            this.wrapedText = ToolBox.WrapDynamicText(font, name, region.Width, innerBorder, lineDuration);
        }

        public void SetText(string input)
        {
            // 1 / lineDuration recovers the seconds value the constructor passed, and resetting
            // animationPhase restarts the fade-in.
            this.wrapedText = ToolBox.WrapDynamicText(font, input, region.Width, innerBorder, 1 / lineDuration);
            this.animationPhase = 0;
        }
        /// <summary>
        /// Computes a text target in the new region with the same alignment rules as the
        /// constructor so text and region slide together; textSize from the construction text is
        /// reused.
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

            switch (this.verticalAligment)
            {
                case VerticalAlignment.top:
                    this.textTarget = new Vector2(this.targetRegion.X, (float)this.targetRegion.Y + this.textOffset);
                    break;
                case VerticalAlignment.center:
                    this.textTarget = new Vector2(this.targetRegion.X, (int)Math.Round((double)this.targetRegion.Y + this.targetRegion.Height / 2 - this.textSize.Y / 2) + this.textOffset);
                    break;
                case VerticalAlignment.bottom:
                    this.textTarget = new Vector2(this.targetRegion.X, (int)Math.Round((double)this.targetRegion.Y + this.targetRegion.Height - this.textSize.Y) - this.textOffset);
                    break;
                default: break;
            }
            this.elapsedRegion = 0;
            this.animateRegion = true;
        }
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            // animationPhase only grows; Draw clamps its effect to 0..1 per line.
            this.animationPhase += elapsed;
            this.moveRegion(elapsed);
            this.mouseOver = false;
        }

        /// <summary>
        /// Moves the text with the same phase as the region, truncating to whole pixels; when the
        /// move ends both snap to their targets.
        /// </summary>
        public override void moveRegion(float elapsed)
        {
            if (this.animateRegion)
            {
                this.elapsedRegion += elapsed;
                this.phaseRegion = this.elapsedRegion / this.regionMoveDuration;
                this.region = ToolBox.lerpRectangle(this.originRegion, this.targetRegion, this.phaseRegion);
                this.textPosition = Vector2.Lerp(this.textOrigin, this.textTarget, this.phaseRegion);
                this.textPosition.X = (float)Math.Truncate(this.textPosition.X);
                this.textPosition.Y = (float)Math.Truncate(this.textPosition.Y);
                if (this.elapsedRegion >= this.regionMoveDuration)
                {
                    this.animateRegion = false;
                    this.region = targetRegion;
                    this.textPosition = textTarget;
                    this.elapsedRegion = 0;
                }
            }
        }

        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (this.region.Intersects(mousePos))
                this.mouseOver = true;
            else
                this.mouseOver = false;
        }
        /// <summary>
        /// Each line's alpha is scaled by clamp((animationPhase + timer) * rate, 0, 1); with rate 2
        /// and timer 0 a line is at half alpha after 0.25 seconds. Any exception while drawing is
        /// caught, so the remaining lines are skipped for that frame.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            try
            {
                if (this.isVisible)
                {
                    for (int i = 0; i < this.wrapedText.textLines.Count; i++)
                    {
                        Color auxColor = this.baseColor;
                        auxColor.A = (byte)(auxColor.A *
                            this.alphaMultiplier * MathHelper.Clamp((animationPhase + wrapedText.timers[i]) * lineDuration, 0, 1));

                        spriteBatch.DrawString(this.font,
                        this.wrapedText.textLines[i],
                        this.wrapedText.offsets[i] +
                        this.textPosition, auxColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);

                    }
                }
            }
            catch
            {

            }
        }
    }
}
