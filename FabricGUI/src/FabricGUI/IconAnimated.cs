/*
 * Plays a sprite-sheet animation inside a rectangle and draws a frame texture over it. The sheet
 * is cut into rows × columns cells. update loops a timer over duration, maps it to one of frames
 * cells read left to right and top to bottom, and also advances any slide. Draw shows that cell,
 * or a tinted placeholder when there is no usable sheet; SetImage swaps the sheet at runtime and
 * restarts the loop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FabricGUI
{
	public class IconAnimated:GuiElement
	{
		public delegate void ClickEvent(GuiElement sender);
		public delegate void MouseOverEvent(GuiElement sender);

		public ClickEvent clickEvent;
		public MouseOverEvent mouseOverEvent;


		private byte lowAlpha, highAlpha;
		/// <summary>
		/// baseColor here hides the inherited field of the same name, and Draw tints the frame with
		/// this one.
		/// </summary>
		public Color baseColor, fontColor, previewColor, previewBaseColor;
		private Texture2D blankTexture, textureBase2;

		private Vector2 textSize;
		private Vector2 charSize = Vector2.Zero;
		private float phase;

		private int frameCount, framePos;

		private Rectangle currentFrameRec;

		private int rows, columns, frames;
		private Vector2 frameSize;

		private SpriteFont font;

		private Texture2D frame;

		private float duration;

		private Color emptyColor;

		public IconAnimated(String name, Texture2D iconSheet,Texture2D frame,
			int posX, int posY, int offsetX, int offsetY, int width, int height, Color color,int rows, int columns, float duration, int frames)
		{
			this.name = name;
			this.textureBase = iconSheet;
			this.width = width;
			this.height = height;

			this.offsetX = offsetX;
			this.offsetY = offsetY;

			this.emptyColor = new Color(197, 250, 255, 35);
			

			this.baseColor = color;

			this.posX = posX;
			this.posY = posY;

			this.frames = frames;
			this.duration = duration;
			this.rows = rows;
			this.columns = columns;
			

			this.frame = frame;

			// Cell size uses integer division: a 512×256 sheet with 4 columns and 2 rows gives
			// 128×128 cells. Without a sheet, a 1×1 cell is used.
			if (iconSheet != null)
				frameSize = new Vector2(iconSheet.Width / columns, iconSheet.Height / rows);
			else
				frameSize = new Vector2(1,1);

			currentFrameRec = new Rectangle(0, 0, (int)frameSize.X, (int) frameSize.Y);

			this.region = new Rectangle(posX, posY, width, height);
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
		/// Restarts at the first frame; a null sheet keeps the previous cell size and cell
		/// rectangle.
		/// </summary>
		public void SetImage(Texture2D iconSheet)
		{
			this.textureBase = iconSheet;
			phase = 0;

			if (iconSheet != null)
			{
				frameSize = new Vector2(iconSheet.Width / columns, iconSheet.Height / rows);

				currentFrameRec = new Rectangle(0, 0, (int)frameSize.X, (int)frameSize.Y);
			}
		}

		public void SetImage(Texture2D iconSheet,float duration)
		{
			this.textureBase = iconSheet;
			this.duration = duration;
			phase = 0;

			if (iconSheet != null)
			{
				frameSize = new Vector2(iconSheet.Width / columns, iconSheet.Height / rows);

				currentFrameRec = new Rectangle(0, 0, (int)frameSize.X, (int)frameSize.Y);
			}
		}

		/// <summary>
		/// rows and columns are set before the cell size is recomputed, so the new grid applies.
		/// </summary>
		public void SetImage(Texture2D iconSheet, float duration, int rows, int columns)
		{
			this.textureBase = iconSheet;
			this.duration = duration;
			phase = 0;
			this.rows = rows;
			this.columns = columns;
			

			if (iconSheet != null)
			{
				frameSize = new Vector2(iconSheet.Width / columns, iconSheet.Height / rows);

				currentFrameRec = new Rectangle(0, 0, (int)frameSize.X, (int)frameSize.Y);
			}
		}




		public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
		{
		
			// Example: 8 frames, 4 columns, a duration of 1 s and a phase of 0.6 give framePos 4,
			// row 1, column 0, so with 128-px cells the cell at (0, 128) is shown.
			phase+=elapsed;

			if (phase > duration)
				phase = 0;

			float animPhase = phase / duration;

			framePos =(int) (frames * animPhase);

            int positionInRow = (int)Math.Floor((double)framePos / columns);
            int positionInColumn = framePos - (positionInRow * columns);

            currentFrameRec.X = positionInColumn * (int)frameSize.X;
            currentFrameRec.Y = positionInRow * (int)frameSize.Y;

            this.moveRegion(elapsed);
			this.mouseOver = false;

		}

		/// <summary>
		/// Only hover is handled here; clicks are ignored.
		/// </summary>
		public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
		{
			if (region.Intersects(mousePos) && isVisible)
			{
				mouseOver = true;

                if (this.mouseOverEvent != null)
                    mouseOverEvent(this);
            }
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// A missing or disposed sheet shows a translucent placeholder instead, and the frame
			// overlay is drawn in both cases.
			if (textureBase != null && !textureBase.IsDisposed)
			{
				spriteBatch.Draw(textureBase, region, currentFrameRec, Color.White);
			}
			else
				spriteBatch.Draw(Assets.white, region, emptyColor);

			spriteBatch.Draw(frame, region, baseColor);
		}
	}
}
