/*
 * Provides the common base for the GUI widgets: the screen rectangle, offsets, colours and
 * animation state that each widget carries, plus virtual Add..., update, mouseCheck, Draw,
 * reposition and visibility hooks that do nothing at this level. setPosition lays out a tree of
 * elements by walking elementList recursively and stacking children according to sortType.
 * moveRegion and interpolateAlpha are per-frame steps driven by elapsed seconds: the first slides
 * region from originRegion to targetRegion, the second fades alphaMultiplier in. HighlightButton
 * and IconAnimated call moveRegion from their update, after reposition has set up a slide.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FabricGUI
{
    public class GuiElement
    {
        /// <summary>
        /// Per-frame hover flag: the mouseCheck overrides set it when the cursor rectangle
        /// intersects region, and the update overrides read it and then clear it, so it stays true
        /// only while hover is reported every frame.
        /// </summary>
        public bool mouseOver = false;
        public bool mouseOverB = false;
        public bool isPreviewing = false;
        public float currentValue = 50;
        public float currentValueB = 70;

        public int prevTextureId = 0;
        public bool animateAlpha = false;
        /// <summary>
        /// Opacity factor from 0 to 1 that Draw overrides multiply into their colours;
        /// interpolateAlpha drives it while animateAlpha is set and leaves it at 1 when the fade
        /// ends.
        /// </summary>
        public float alphaMultiplier = 1.0f;
        public bool symmetryMode = true;
        public bool hasFocus = false;
        /// <summary>
        /// posX and posY hold the latest requested top-left corner, while region is the rectangle
        /// actually drawn and hit-tested, which lags behind during a slide; width and height size
        /// the target rectangles.
        /// </summary>
        public int width, height, posX, posY;
        public Rectangle region;
        /// <summary>
        /// End and start of a slide; moveRegion interpolates region between them while
        /// animateRegion is true.
        /// </summary>
        public Rectangle targetRegion;
        public Rectangle originRegion;
        public bool animateRegion;
        public Texture2D textureBase;
        public Texture2D texturePreview;
        public bool state;

        /// <summary>
        /// Seconds since the current slide began, and that time as a fraction of
        /// regionMoveDuration; both restart when a slide finishes.
        /// </summary>
        public float elapsedRegion;
        public float phaseRegion;
        public float elapsedAlpha;

        public string name;
        public Texture2D heightTexture1D;

        /// <summary>
        /// Layout rule setPosition applies to elementList: vertical stacks children downwards,
        /// horizontal stacks them rightwards, none places each child at its own offset.
        /// </summary>
        public SortType sortType;
        public Color baseColor;
        /// <summary>
        /// Position relative to the parent's posX and posY, added in the parent's setPosition.
        /// </summary>
        public int offsetX, offsetY;
        /// <summary>
        /// Children positioned by setPosition; null means the element has no children.
        /// </summary>
        public List<GuiElement> elementList;
        /// <summary>
        /// Layout cursor in setPosition: the distance already used along the stacking axis.
        /// </summary>
        public int headPosition = 0;
        protected bool enabled = true;
        /// <summary>
        /// One duration serves both slides in moveRegion and fades in interpolateAlpha, and it is
        /// the divisor in both, so it needs to be positive.
        /// </summary>
        public float regionMoveDuration = CONFIG.guiMoveDuration;

        public bool isVisible = true;

        public virtual String inputFieldValue{ get; set; }

        /// <summary>
        /// At this level each Add... overload adds nothing and returns this, so a chain of Add...
        /// calls on a plain element has no effect.
        /// </summary>
        public virtual GuiElement AddButton(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method)
        {
            return this;
        }

        public virtual GuiElement AddHighlightButton(String name, Texture2D textureBase, int offsetX, int offsetY, int width, int height, HighlightButton.ClickEvent method,
            Rectangle highlightSource, Rectangle iconSource, Rectangle underlaySource, Color highlightColor, Color progressColor)
        {
            return this;
        }

        public virtual GuiElement AddImage(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, Color baseColor)
        {
            return this;
        }

        public virtual GuiElement AddSteamView(String name, Texture2D texture, Texture2D image, int offsetX, int offsetY, int bwidth, int bheight, SpriteFont font, Color fontColor)
        {
            return this;
        }

        public virtual GuiElement AddIconAnimated(String name, Texture2D texture, Texture2D frame, int offsetX, int offsetY, int bwidth, int bheight, Color baseColor, int row, int columns,
            float duration, int frames)
        {
            return this;
        }

        public virtual GuiElement AddButton(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, Color baseColor)
        {
            return this;
        }
        public virtual GuiElement AddButton(String name, Texture2D texture, Texture2D texture2, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, Color baseColor)
        {
            return this;
        }
        public virtual GuiElement AddButton(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, SpriteFont font, Color fontColor)
        {
            return this;
        }
        public virtual GuiElement AddButton(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, BasicButton.MouseOverEvent mouseOver, SpriteFont font, Color fontColor)
        {
            return this;
        }

        public virtual GuiElement AddButton(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, BasicButton.MouseOverEvent mouseOver, SpriteFont font, Color fontColor, int fontVerticalOffset)
        {
            return this;
        }

        public virtual GuiElement AddCheckBoxAdv(String name, Texture2D baseTexture, Texture2D fillTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, SpriteFont font, Color fontColor)

        {
            return this;
        }

        public virtual GuiElement AddCheckBoxAdv(String name, Texture2D baseTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, Color color)
        {
            return this;
        }
        public virtual GuiElement AddCheckBoxAdv(String name,String name2, Texture2D baseTexture,Texture2D fillTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, SpriteFont font, Color fontColor)
        {
            return this;
        }

        public virtual GuiElement AddCheckBoxAdv(String name,Texture2D baseTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, SpriteFont font, Color fontColor)
        {
            return this;
        }


        public virtual GuiElement AddInputField(String name, Texture2D textureBase, int offsetX, int offsetY, int width, int height, InputField.ClickEvent method, SpriteFont font, Color fontColor, TextInputType inputType)
        {
            return this;
        }


        public virtual GuiElement AddCheckBox(String name, Texture2D baseTexture, Texture2D checkTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxR2.ClickEvent method)
        {
            return this;
        }

        public virtual GuiElement AddAdvancedButton(String name, Texture2D textureBase, Texture2D textureImage, Rectangle imageSource, int offsetX, int offsetY, int width, int height, AdvancedButton.MouseOverEvent method, SpriteFont font)
        {
            return this;
        }

        public virtual GuiElement AddAdvancedButton(String name, Texture2D textureBase, Rectangle imageSource, Rectangle overlaySource, int offsetX, int offsetY, int width, int height, AdvancedButton.ClickEvent method, SpriteFont font, Color fontColor)
        {
            return this;
        }

        public virtual GuiElement AddAdvancedButton(String name, Texture2D textureBase, Rectangle imageSource, Rectangle imageSourceOn, Rectangle overlaySource, int offsetX, int offsetY, int width, int height, AdvancedButton.ClickEvent method, bool state)
        {
            return this;
        }

        public virtual GuiElement AddCheckBox(String name, Texture2D baseTexture, Texture2D checkTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxR2.ClickEvent method, SpriteFont font, Color fontColor)
        {
            return this;
        }

        public virtual GuiElement AddCanvas(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sortType)
        {
            return this;
        }

        public virtual GuiElement AddSelectorCanvas(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sortType)
        {
            return this;
        }

        public virtual GuiElement AddScrollCanvas(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sortType)
        {
            return this;
        }
        public virtual GuiElement AddCanvas(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sortType, Color color)
        {
            return this;
        }

        public virtual GuiElement AddMiniTier(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, int max, Color color)
        {
            return this;
        }

        public virtual GuiElement AddCanvas(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sortType, Color color, Rectangle sourceRectangle)
        {
            return this;
        }

        /// <summary>
        /// Unlike the Add... methods, addLabel and the addSlider overloads return void and cannot
        /// be chained.
        /// </summary>
        public virtual void addLabel(String name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color)
        {
        }

        public virtual GuiElement AddLabel(String name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset)
        {
            return this;
        }
        public virtual GuiElement AddIcon(String name, Texture2D texture, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color)
        {
            return this;
        }
        public virtual GuiElement AddLabel(String name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset,HorizontalAlignment horizontalAlignment, int horizontalOffset)
        {
            return this;
        }

        public virtual GuiElement AddTextBox(String name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset, float lineTimer, float innerBorder, float lineDuration)
        {
            return this;
        }
		
		public virtual GuiElement AddTextBoxStatic(String name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset, float innerBorder)
        {
            return this;
        }

        public virtual void addSlider(String name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int width, int height, float minValue, float maxValue, Slider.ClickEvent method, SpriteFont font)
        {
        }

        public virtual GuiElement AddProgressBar(String name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int bwidth, int bheight, SpriteFont font, int max, Color color)
        {
            return this;
        }

        public virtual void addSlider(String name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int width, int height, float minValue, float maxValue, Slider.ClickEvent method, SpriteFont font, float initialValue)
        {
        }

        public virtual void addSlider(String name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int width, int height, float minValue, float maxValue, Slider.ClickEvent method, SpriteFont font, float initialValue, float recommendedMinValue)
        {
        }

        /// <summary>
        /// Per-frame hook taking elapsed seconds, the cursor as a rectangle and the current mouse
        /// action; empty at this level.
        /// </summary>
        public virtual void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
        }

        /// <summary>
        /// Hit-test hook; the derived widgets test mousePos against region and react to mouseClick.
        /// </summary>
        public virtual void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
        }

        public virtual GuiElement AddStackCanvas(String name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sortType)
        {
            return this;
        }








        public virtual GuiElement AddShipEntry(String name, int offsetX, int offsetY, int width, int height, Color color)
        {
            return this;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        public virtual void click()
        {
        }



        public virtual void repositionInstant()
        {
        }

        public virtual void setVisibilityInstant(int elementId, bool visibility)
        {
        }

        /// <summary>
        /// Moves this element at once, without animation, and recursively lays out its children
        /// with their own sortType. The width and height of region stay the same, and a slide
        /// already running keeps going and overwrites region on its next moveRegion step.
        /// </summary>
        public void setPosition(int posX, int posY)
        {
            region.X  = posX;
            region.Y = posY;
            this.posX = posX;
            this.posY = posY;

            // Resetting the cursor lets repeated calls lay children out from the start instead of
            // continuing from where the previous layout ended.
            this.headPosition = 0;
            
            if(elementList != null)
            {
                foreach (GuiElement e in elementList)
                {
                    // Each child goes to this element's position plus its own offset, and the
                    // stacking modes also add the cursor on one axis. Vertical example: posY 100,
                    // child A with offsetY 5 and height 30 lands at 105 and moves the cursor to
                    // 35; child B with offsetY 5 lands at 100 + 5 + 35 = 140.
                    switch (sortType)
                    {
                        case SortType.vertical:
                            e.setPosition(posX + e.offsetX, posY + e.offsetY + headPosition);
                            // The child started offsetY past the old cursor, so adding height plus
                            // offsetY leaves the cursor at that child's bottom edge.
                            headPosition += e.height + e.offsetY;
                            break;

                        case SortType.horizontal:
                            e.setPosition(posX + e.offsetX + headPosition, posY + e.offsetY);
                            // Same as vertical, along X with width and offsetX.
                            headPosition += e.width + e.offsetX;
                            break;

                        case SortType.none:
                            // Children ignore one another here, and headPosition stays 0.
                            e.setPosition(posX + e.offsetX, posY + e.offsetY);
                            break;
                    }
                }
            }

        }


        /// <summary>
        /// The reposition overloads are empty at this level; HighlightButton and IconAnimated
        /// override the (posX, posY, autoscale) form to start a slide.
        /// </summary>
        public virtual void reposition(bool autoscale)
        {
            
        }
        public virtual void reposition(int posX, int posY, bool autoscale)
        {
           
        }
        public virtual void reposition(int posX, int posY, int width, int height)
        {
           
        }


        public virtual void repositionFade(bool visibility)
        {
            
        }

        public virtual void setVisibility(int elementId, bool visibility)
        {
           
        }

        public virtual void setVisibilityFade(int elementId, bool visibility)
        {
           
        }

        public virtual void setVisibilityFadeSelf(bool visibility)
        {
            
        }

        public virtual void setVisibility(int elementId)
        {
           
        }

        /// <summary>
        /// Advances a slide started by setting originRegion, targetRegion and animateRegion.
        /// Example: with regionMoveDuration 0.5 and 0.25 s elapsed, phase is 0.5 and region sits
        /// halfway between the two rectangles.
        /// </summary>
        public virtual void moveRegion(float elapsed)
        {
            if (animateRegion)
            {
                elapsedRegion += elapsed;
                phaseRegion = elapsedRegion / regionMoveDuration;

                region = ToolBox.lerpRectangle(originRegion, targetRegion, phaseRegion);
                
             
                    // On the frame that reaches or passes the duration, the lerp may have used a
                    // phase above 1; snapping to targetRegion makes the end exact, and clearing
                    // elapsedRegion lets the next slide start from zero.
                    if (elapsedRegion >= regionMoveDuration)
                    {
                        animateRegion = false;
                        region = targetRegion;
                        elapsedRegion = 0;
                    }
                
            }
        }
        public virtual void Enable()
        {

        }

        public virtual void Disable()
        {

        }

        /// <summary>
        /// Fades in only: the multiplier follows (t / d)², starting slowly and ending at 1.
        /// Example: with d 0.4, at t 0.2 it is 0.25. The caller starts a fade by setting
        /// animateAlpha.
        /// </summary>
        public virtual void interpolateAlpha(float elapsed)
        {
            if (animateAlpha)
            {
                elapsedAlpha += elapsed;

                alphaMultiplier = (elapsedAlpha / regionMoveDuration) * (elapsedAlpha / regionMoveDuration);
                // The clamp covers the frame where elapsedAlpha overshoots the duration, just
                // before the end check below.
                alphaMultiplier = MathHelper.Clamp(alphaMultiplier, 0, 1);

                if (elapsedAlpha >= regionMoveDuration)
                {
                    animateAlpha = false;
                    alphaMultiplier = 1;
                    elapsedAlpha = 0;
                }
            }
        }
	}
}
