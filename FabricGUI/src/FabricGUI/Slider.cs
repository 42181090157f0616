/*
 * Shows a horizontal slider: a track, a draggable handle, a fill bar and the rounded value printed
 * to the right. mouseCheck hit-tests only the handle, marks hover and starts a drag on leftDrag.
 * update then either moves the handle with the cursor and derives currentValue from its offset, or
 * places the handle from currentValue; a left click or release ends the drag. update also fades
 * the handle alpha with hover and, when a recommended minimum is given, tints the handle red below
 * it. Draw renders everything from the rectangles update computed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FabricGUI
{
    public class Slider : GuiElement
    {
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;
        private Texture2D textureBase;
        private Texture2D blankTexture;
        private Color baseColor;
        private Color handleColor;
        private Color tooltipColor;
        /// <summary>
        /// Value range mapped linearly onto the handle's travel across the track.
        /// </summary>
        private float minValue;
        private float maxValue;
        private bool mouseOverPrev;

        private Vector2 tooltipPosition;
        private Vector2 textSize;

        private Rectangle handleRegion;
        private Rectangle sliderRegion;

        /// <summary>
        /// Track length is the region width minus 40 pixels; Draw prints the value in that
        /// right-hand strip.
        /// </summary>
        private int sliderWidth;
        private int sliderHeight;
        private int handleWidth;
        private int handleHeight;

        private bool isDragged = false;
        private float recommendedValue;
        private bool isDrawingTooltip = false;

        /// <summary>
        /// Number of decimals the value is rounded to in Draw, derived from maxValue in the
        /// constructors.
        /// </summary>
        private int precision;

        SpriteFont font;

        Color defaultHandleColor = new Color(196, 250, 255, 100);
        Color redHandleColor = new Color(210, 15, 15);
        /// <summary>
        /// Set only by the constructor that takes a recommended minimum; update then colors the
        /// handle red while currentValue is below recommendedValue.
        /// </summary>
        private bool recommended = false;

        /// <summary>
        /// Grows while the cursor hovers an undragged handle and falls when it leaves, clamped to
        /// 10..400 in update.
        /// </summary>
        int tooltipState = 0;

        public Slider(
            string name,
            Texture2D textureBase,
            Texture2D textureSlider,
            int posX,
            int posY,
            int offsetX,
            int offsetY,
            int width,
            int height,
            float minValue,
            float maxValue,
            ClickEvent method,
            SpriteFont font)
        {

            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.clickEvent = method;
            this.baseColor = new Color(196, 250, 255, 20);
            this.handleColor = new Color(196, 250, 255, 100);
            this.tooltipColor = new Color(196, 250, 255, 20);
            this.font = font;

            this.posX = posX;
            this.posY = posY;

            this.region = new Rectangle(posX, posY, width, height);

            sliderWidth = this.region.Width - 40;
            sliderHeight = this.region.Height / 2;
            handleWidth = 16;
            handleHeight = sliderHeight;

            blankTexture = Assets.white;

            // Larger maxima get fewer decimals: maxValue 500 gives 2 - floor(3.69) = -1, clamped
            // to 0; maxValue 1 gives 1; maxValue 0.5 gives 2. This assumes a positive maxValue.
            precision = 2 - (int)Math.Floor(Math.Log10(maxValue) + 1);
            precision = MathHelper.Clamp(precision, 0, 3);
        }


        /// <summary>
        /// Same as the first constructor but sets currentValue, which update turns into a handle
        /// position on its first call.
        /// </summary>
        public Slider(
            string name,
            Texture2D textureBase,
            Texture2D textureSlider,
            int posX,
            int posY,
            int offsetX,
            int offsetY,
            int width,
            int height,
            float minValue,
            float maxValue,
            ClickEvent method,
            SpriteFont font,
            float initiaValue)

        {

            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.currentValue = initiaValue;
            this.clickEvent = method;
            this.baseColor = new Color(196, 250, 255, 20);
            this.handleColor = new Color(196, 250, 255, 100);
            this.tooltipColor = new Color(196, 250, 255, 20);
            this.font = font;

            this.posX = posX;
            this.posY = posY;

            this.region = new Rectangle(posX, posY, width, height);

            sliderWidth = this.region.Width - 40;
            sliderHeight = this.region.Height / 2;
            handleWidth = 16;
            handleHeight = sliderHeight;

            blankTexture = Assets.white;

            precision = 2 - (int)Math.Floor(Math.Log10(maxValue) + 1);
            precision = MathHelper.Clamp(precision, 0, 3);
        }

        /// <summary>
        /// Adds a recommended minimum; below it update shows the handle in redHandleColor.
        /// </summary>
        public Slider(
            string name,
            Texture2D textureBase,
            Texture2D textureSlider,
            int posX,
            int posY,
            int offsetX,
            int offsetY,
            int width,
            int height,
            float minValue,
            float maxValue,
            ClickEvent method,
            SpriteFont font,
            float initiaValue,
            float minRecommened)

        {

            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            recommended = true;
            recommendedValue = minRecommened;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.currentValue = initiaValue;
            this.clickEvent = method;
            this.baseColor = new Color(196, 250, 255, 20);
            this.handleColor = new Color(196, 250, 255, 100);
            this.tooltipColor = new Color(196, 250, 255, 20);
            this.font = font;

            this.posX = posX;
            this.posY = posY;

            this.region = new Rectangle(posX, posY, width, height);


            sliderWidth = this.region.Width - 40;
            sliderHeight = this.region.Height / 2;
            handleWidth = 16;
            handleHeight = sliderHeight;

            blankTexture = Assets.white;

            precision = 2 - (int)Math.Floor(Math.Log10(maxValue) + 1);
            precision = MathHelper.Clamp(precision, 0, 3);
        }
        /// <summary>
        /// Starts an animated move to the new position with the same size, carried out by
        /// moveRegion in update; autoscale is ignored.
        /// </summary>
        public override void reposition(int posX,
            int posY,
            bool autoscale)
        {
            this.posX = posX;
            this.posY = posY;
            this.originRegion = this.region;
            this.targetRegion = new Rectangle(posX, posY, this.width, this.height);
            this.elapsedRegion = 0;
            this.animateRegion = true;
        }
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            // Only RGB is swapped, so the hover-driven alpha set below keeps fading independently
            // of the warning tint.
            if(recommended)
            {
                if(this.currentValue<recommendedValue)
                {
                    handleColor.R = redHandleColor.R;
                    handleColor.G = redHandleColor.G;
                    handleColor.B = redHandleColor.B;
                    
                }
                else
                {
                    handleColor.R = defaultHandleColor.R;
                    handleColor.G = defaultHandleColor.G;
                    handleColor.B = defaultHandleColor.B;
                }
            }


            // Handle alpha rises while hovered and falls otherwise at about 200 per second, held
            // to 35..110. Example: elapsed 0.016 adds (byte)3.2 = 3 per frame.
            int colorDiff = this.handleColor.A;

            if (mouseOver)
            {
                colorDiff += (byte)(elapsed * 200);
                if (!isDragged) this.tooltipState += (int)(elapsed * 200);
            }
            else
            {
                colorDiff -= (byte)(elapsed * 200);
                this.tooltipState -= (int)(elapsed /2 * 800);
                this.isDrawingTooltip = false;
            }

            colorDiff = (byte)MathHelper.Clamp(colorDiff, 35, 110);
            this.tooltipState = MathHelper.Clamp(tooltipState, 10, 400);

            this.handleColor.A = (byte)colorDiff;

            this.moveRegion(elapsed);
            
            // Track rebuilt each frame from the current region so it follows reposition
            // animations.
            this.sliderRegion = new Rectangle(this.region.X, this.region.Y, this.sliderWidth, this.sliderHeight);

            // The handle follows the cursor X, clamped to stay fully on the track, and the value
            // comes from its offset. Example: width 240 gives a 200 track and 184 of travel; with
            // range 0..500 an offset of 92 yields 92 * 500 / 184 = 250.
            if (this.isDragged)
            {
                this.handleRegion = new Rectangle(
                    MathHelper.Clamp(mousePos.X, sliderRegion.X, sliderRegion.X + sliderRegion.Width - this.handleWidth),
                    this.region.Y,
                    handleWidth,
                    sliderHeight);
                this.currentValue = (this.handleRegion.X - this.region.X) * ((maxValue - minValue) / (sliderRegion.Width - this.handleRegion.Width));
                this.currentValue += this.minValue;


            }
            else
            {
                // Reverse mapping: value 250 in 0..500 on 184 of travel puts the handle 92 pixels
                // from the left; minValue and maxValue must differ.
                float handlePosX = ((this.currentValue - minValue) / (maxValue - minValue)) * (this.sliderRegion.Width - this.handleWidth);
                this.handleRegion = new Rectangle(this.region.X + (int)handlePosX, this.region.Y  ,
                handleWidth, sliderHeight);
            }




            this.mouseOverPrev = this.mouseOver;

            // Either a left click or a release ends a drag; only mouseCheck, on a leftDrag over
            // the handle, starts one.
            if (mouseState == MouseAction.leftClick)
                isDragged = false;
            if (mouseState == MouseAction.leftRelease)
                isDragged = false;

            // Hover is cleared every frame unless dragging, so mouseCheck has to set it again
            // before the next update for the hover effects to continue; during a drag it stays set
            // even off the handle.
            if (!isDragged)
                this.mouseOver = false;

        }


        /// <summary>
        /// Only the handle is hit-tested, so clicking elsewhere on the track does not move it;
        /// tooltipPosition records the cursor.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (this.handleRegion.Intersects(mousePos))
            {
                this.mouseOver = true;
                this.tooltipPosition = mousePos.Location.ToVector2();
                if(mouseClick == MouseAction.leftDrag)
                    this.isDragged = true;


            }
        }
        private void startdragEvent(Rectangle mousePos)
        {

        }
        /// <summary>
        /// Fill bar: for non-negative values it runs from the track's left edge to the handle; for
        /// negative values it runs from a quarter handle width left of the handle to the track's
        /// right end.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {


                spriteBatch.Draw(this.textureBase, this.sliderRegion, baseColor);
                spriteBatch.Draw(Assets.white, this.handleRegion, handleColor);

                Color slideColor = handleColor;
                slideColor.A = (byte)(handleColor.A / 3.5f);

                if(currentValue>=0)
                    spriteBatch.Draw(this.blankTexture, new Rectangle(this.sliderRegion.X,
                    sliderRegion.Y, (this.handleRegion.X - this.sliderRegion.X),
                    sliderHeight), slideColor);
                else spriteBatch.Draw(this.blankTexture, new Rectangle(this.handleRegion.X - this.handleWidth/4 ,
                   sliderRegion.Y, (this.sliderRegion.X + this.sliderWidth) - this.handleRegion.X + this.handleWidth / 4,
                   sliderHeight), slideColor);

                // Value rounded to precision decimals, drawn in the 40 pixel strip right of the
                // track, shifted up by half the region height minus 4, in the handle color so it
                // fades with the handle.
                spriteBatch.DrawString(font, Math.Round(currentValue, precision).ToString(),
                   new Vector2(region.X + region.Width - 30, region.Y - region.Height / 2 + 4), handleColor);

            }
        }
    }
}
