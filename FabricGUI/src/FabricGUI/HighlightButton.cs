/*
 * Clickable widget drawn from areas of one texture sheet: an underlay, a hover tint, an optional
 * icon, a progress fill and an optional pulsing highlight. mouseCheck sets the hover flag and
 * fires the click delegate. update turns that flag into gradual alpha changes, advances the pulse
 * and any slide, then clears the flag. Draw stacks the layers in that order, each scaled by
 * alphaMultiplier.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace FabricGUI
{
	public class HighlightButton:GuiElement
	{
		public delegate void ClickEvent(GuiElement sender);
        public delegate void MouseOverEvent(GuiElement sender);

		public ClickEvent clickEvent;
		public MouseOverEvent mouseOverEvent;


        public byte lowAlpha, highAlpha;
        public Color fontColor, progressColor, highlightColor, moColor;
		
        private Texture2D blankTexture;
		
		private Rectangle underlaySource, iconSource, blankSource, highlightSource;

		private Rectangle progressRegion;

		private float phase;
		private Vector2 textSize;

        private SpriteFont font;

        private float pulseDuration = 2.0f, timer = 0;

		public bool highligted = false, hasIcon = true, hasProgress = true;

		public float progressPhase = 0;

		public HighlightButton(String name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, ClickEvent method, Rectangle highlightSource, Rectangle iconSource
			, Rectangle underlaySource, Color highlightColor, Color progressColor)
		{


			this.name = name;
			this.textureBase = textureBase;
			this.width = width;
			this.height = height;

			this.moColor = Color.White;

			this.offsetX = offsetX;
			this.offsetY = offsetY;
			this.clickEvent = method;

			// A single texel of textureBase that Draw stretches over progressRegion to paint the
			// progress fill.
			this.blankSource = new Rectangle(140, 0, 1, 1);

			this.highlightSource = highlightSource;
			this.iconSource = iconSource;
			this.underlaySource = underlaySource;

			this.highlightColor = highlightColor;

			this.progressColor = progressColor;

			this.posX = posX;
			this.posY = posY;

			this.region = new Rectangle(posX, posY, width, height);

			// Bounds for baseColor's alpha in update.
			this.highAlpha = 80;
			this.lowAlpha = 20;

			this.blankTexture = Assets.white;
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
			int tempAlpha = baseColor.A;




			// Alpha moves in whole-byte steps. At 60 fps (elapsed ≈ 0.0167) it rises by 6 per
			// frame on hover and falls by 4 otherwise, kept within 20..80.
			if (mouseOver)
				tempAlpha += (byte) (elapsed * 400);
			else
				tempAlpha -= (byte)(elapsed * 250);

			tempAlpha = (byte) MathHelper.Clamp(tempAlpha, lowAlpha, highAlpha);

			this.baseColor.A = (byte)tempAlpha;

			// The hover tint fades in within 0.25 s (rate 4) and out in about 0.31 s (rate 3.2);
			// moColor's alpha is phase × 255.
			if (mouseOver)
				phase += elapsed * 4f;

			else
				phase -= elapsed * 3.2f;

			phase = MathHelper.Clamp(phase, 0, 1);


			this.moColor.A = (byte) (phase * 255);


			// The fill width scales with progressPhase: a width of 200 and a progressPhase of 0.25
			// give 50 px from the left edge.
			progressRegion = new Rectangle(region.X, region.Y, (int)(region.Width * progressPhase), region.Height);


            if (highligted)
			{
				timer += elapsed;

				if (timer > pulseDuration)
				{
					timer = 0;
				}
			}

			// Triangle pulse over pulseDuration: timer 0 gives alpha 80, timer 1 gives 0, timer 2
			// gives 80 again. While not highlighted the timer freezes, so the alpha keeps its last
			// value.
			highlightColor.A = (byte) (80f * Math.Abs(1f - (timer * 2f / pulseDuration)));



			this.moveRegion(elapsed);
			// Clearing hover means next frame's mouseCheck must report it again.
			this.mouseOver = false;

		}

		public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
		{
			if (region.Intersects(mousePos) && isVisible)
			{
				mouseOver = true;

				switch (mouseClick)
				{
					case MouseAction.leftClick:
						clickEvent(this);
						break;

                    // A shift-click triggers the same handler as a plain left click.
                    case MouseAction.shiftLeftClick:
                        clickEvent(this);
                        break;
                }

                if (this.mouseOverEvent != null)
                    mouseOverEvent(this);
            }
        }

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (isVisible)
			{
				// While alphaMultiplier is not 1, an extra underlay in baseColor is drawn first;
				// Color × alphaMultiplier scales every channel, so all layers dim together.
				if (alphaMultiplier != 1)
				{
					Color color = baseColor;
					color.A = (byte)(color.A * alphaMultiplier);
					spriteBatch.Draw(textureBase, region, underlaySource, color);
				}

				spriteBatch.Draw(textureBase, region, underlaySource, Color.White * alphaMultiplier);
                spriteBatch.Draw(textureBase, region, underlaySource, moColor * alphaMultiplier);

				if(hasIcon)
					spriteBatch.Draw(textureBase, region, iconSource, Color.White * alphaMultiplier);

				if(hasProgress)
					spriteBatch.Draw(textureBase, progressRegion, blankSource, progressColor * alphaMultiplier);

				if (highligted)
					spriteBatch.Draw(textureBase, region, highlightSource, highlightColor * alphaMultiplier);

			}

		}
	}
}
