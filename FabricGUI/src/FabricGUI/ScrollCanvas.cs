/*
 * A Canvas that stacks its child elements along one axis and scrolls them with a slider and the
 * mouse wheel. sliderValue is the scroll distance in pixels, clamped to minValue..maxValue, where
 * maxValue is the stacked length of visible children minus the canvas length on that axis. update
 * places the slider handle, applies queued additions and removals, and re-lays out the children
 * whenever the value changed or the list was modified. mouseCheck clears safeModify while it walks
 * the children, and update applies the queues only when it is set, so elementList is never changed
 * mid-iteration. Draw sets a scissor rectangle to region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FabricGUI
{
    public class ScrollCanvas : Canvas
    {
        Rectangle selectionBox;
        Rectangle boxTL;
        /// <summary>
        /// The slider track; the handle moves along it.
        /// </summary>
        Rectangle sliderRegion;
        Color selectionColor = new Color(197, 250, 255, 42);
        /// <summary>
        /// Handle colour; update sets its alpha every frame from alphaPhase.
        /// </summary>
        Color handleColor;
        /// <summary>
        /// sliderValue at the end of the previous update; a difference from it triggers re-layout
        /// of the children.
        /// </summary>
        float prevSliderValue;
        bool mouseOverPrev;
        float sliderValue;
        /// <summary>
        /// Forces one re-layout after additions or removals even if the scroll value is unchanged.
        /// </summary>
        bool forceScrollRefresh;

        /// <summary>
        /// Set from outside; while the pointer is over the canvas each unit scrolls 0.5 px per
        /// update, and it is reset to 0 here only when the pointer is elsewhere.
        /// </summary>
        public float scrollWhellDelta = 0;
        float minValue = 0;
        /// <summary>
        /// Scroll range; update and the reposition methods replace maxValue with the overflow of
        /// the content.
        /// </summary>
        float maxValue = 500;
        bool isDragged = false;

        /// <summary>
        /// False only while mouseCheck is iterating children; queued list changes wait for a frame
        /// where it is true.
        /// </summary>
        bool safeModify = true;
        /// <summary>
        /// Set by mouseCheck when the pointer is inside region; cleared at each update, so wheel
        /// scrolling needs a fresh mouseCheck every frame.
        /// </summary>
        bool generalMouseOver = false;

        public int sliderWidth;
        public int sliderHeight;
        public int handleWidth;
        public int handleHeight;

        /// <summary>
        /// Elements queued by scheduleDelete and scheduleAdd; they are applied to elementList in
        /// update.
        /// </summary>
        public List<GuiElement> toRemove;
        public List<GuiElement> toAdd;
        Rectangle handleRegion;
        /// <summary>
        /// Handle highlight weight in 0..1; it rises while hovered and is pinned to 1 while
        /// focused.
        /// </summary>
        float alphaPhase;

        public bool resortScheduled;
        bool addScheduled;
        bool deleteScheduled;

        /// <summary>
        /// Visible length of the canvas along the stacking axis: width when horizontal, height
        /// otherwise.
        /// </summary>
        int scrollLength => sortType == SortType.horizontal ? region.Width : region.Height;

        /// <summary>
        /// Builds a slider 10 px thick with a 40 px handle, set 12 px in from the bottom edge
        /// (horizontal) or right edge (vertical); SortType.none gets no slider geometry.
        /// </summary>
        public ScrollCanvas(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, 
            int height, SortType sortType) : base(name, textureBase, posX, posY, offsetX, offsetY, width, height, sortType)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.sortType = sortType;
            boxTL = new Rectangle(0, 0, 8, 8);
            baseColor = new Color(196, 250, 255, 15);
            handleColor = baseColor;

            this.posX = posX;
            this.posY = posY;

            selectionBox = Rectangle.Empty;

            toRemove = new List<GuiElement>();
            toAdd = new List<GuiElement>();
            region = new Rectangle(posX, posY, width, height);
            switch (sortType)
            {
                case SortType.horizontal:
                    sliderWidth = region.Width;
                    sliderHeight = 10;

                    handleWidth = 40;
                    handleHeight = sliderHeight;
                    sliderRegion = new Rectangle(region.X, region.Y + region.Height - 12, sliderWidth, sliderHeight);
                    break;
                case SortType.vertical:
                    sliderWidth = 10;
                    sliderHeight = region.Height;

                    handleWidth = sliderWidth;
                    handleHeight = 40;
                    sliderRegion = new Rectangle(region.X + region.Width - 12, region.Y, sliderWidth, sliderHeight);
                    break;
            }
            inicialize();
        }

        /// <summary>
        /// Sets the sliders width and the slider handles width.
        /// </summary>
        public void SetSlider(int sliderWidth, int handleWidth)
        {
            this.sliderWidth = sliderWidth;
            this.handleWidth = handleWidth;

            switch (sortType)
            {
                case SortType.horizontal:
                    this.sliderWidth = region.Width;
                    sliderHeight = sliderWidth;

                    handleWidth = 40;
                    handleHeight = sliderHeight;
                    sliderRegion = new Rectangle(region.X, region.Y + region.Height - sliderWidth, this.sliderWidth, sliderHeight);
                    break;
                case SortType.vertical:
                    sliderWidth = sliderWidth;
                    sliderHeight = region.Height;

                    handleWidth = sliderWidth;
                    handleHeight = 40;
                    sliderRegion = new Rectangle(region.X + region.Width+80, region.Y, sliderWidth, sliderHeight);
                    break;
            }
        }

        /// <summary>
        /// Order each frame: region move, wheel scroll, handle placement, handle alpha, drag
        /// release, queued list changes, then child re-layout and child updates.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            moveRegion(elapsed);

            if (generalMouseOver) 
            {
                // Example: a delta of 120 adds 60 px, then the result is clamped to the scroll
                // range.
                sliderValue += scrollWhellDelta * 0.5f;
                sliderValue = MathHelper.Clamp(sliderValue, minValue, maxValue);
            }
            else
            {
                scrollWhellDelta = 0;
            }

            byte deltaAlpha = 0;

            switch (sortType)
            {
                case SortType.horizontal:
                    //handle region
                    if (isDragged)
                    {
                        // The pointer's X becomes the handle's left edge, clamped so the handle
                        // stays on the track, and that position is mapped back to a value.
                        handleRegion = new Rectangle((int)MathHelper.Clamp(mousePos.X,
                            sliderRegion.X, sliderRegion.X + sliderWidth - handleWidth), sliderRegion.Y, handleWidth, handleHeight);
                        //slider value
                        sliderValue = handleRegion.X - sliderRegion.X;
                        // Example: track 300, handle 40, range 0..520: the handle at +130 gives
                        // 130 × 520 / 260 = 260.
                        sliderValue *= (maxValue - minValue) / (sliderRegion.Width - handleRegion.Width);
                        sliderValue += minValue;
                    }
                    else
                    {
                        int xOffset = 0;
                        // With no scroll range, the handle stays at the track start and no
                        // division by zero occurs.
                        if (maxValue - minValue != 0)
                            xOffset = (int)((((sliderValue - minValue) / (maxValue - minValue)) * (sliderRegion.Width - handleWidth)));

                        handleRegion = new Rectangle(sliderRegion.X + xOffset, sliderRegion.Y, handleWidth, handleHeight);
                    }
                    break;
                case SortType.vertical:
                    // Pins the track to the region's right edge each frame, handleWidth + 2 px in
                    // from it, so it follows region during animated moves.
                    sliderRegion.X = region.X + region.Width - handleWidth - 2;
                    sliderRegion.Y = region.Y;
                    if (isDragged)
                    {
                        handleRegion = new Rectangle(sliderRegion.X, (int)MathHelper.Clamp(mousePos.Y, 
                            sliderRegion.Y, sliderRegion.Y + sliderRegion.Height - handleHeight), handleWidth, handleHeight);
                        //slider value
                        sliderValue = handleRegion.Y - sliderRegion.Y;
                        // Same mapping as the horizontal case, using heights and the pointer's Y.
                        sliderValue *= (maxValue - minValue) / (sliderRegion.Height - handleRegion.Height);
                        sliderValue += minValue;
                    }
                    else
                    {
                        int yOffset = 0;
                        if (maxValue - minValue != 0)
                            yOffset = (int)((((sliderValue - minValue) / (maxValue - minValue)) * (sliderRegion.Height - handleHeight)));

                        handleRegion = new Rectangle(sliderRegion.X, sliderRegion.Y + yOffset, handleWidth, handleHeight);
                    }
                    break;
            }

            mouseOverPrev = mouseOver;

            //animate slider
            if (hasFocus)
            {
                alphaPhase = 1;
                deltaAlpha = 15;
            }
            else
            if (mouseOver)
                alphaPhase += elapsed * 2;
            else
                alphaPhase -= elapsed * 2;

            alphaPhase = MathHelper.Clamp(alphaPhase, 0, 1);

            handleColor.A = (byte)ToolBox.easeInEaseOut(45, 125 + deltaAlpha, alphaPhase);

            // A drag ends on a left click or a release. While dragging, mouseOver is kept so the
            // handle stays highlighted even if the pointer leaves it.
            if (mouseState == MouseAction.leftClick)
                isDragged = false;
            if (mouseState == MouseAction.leftRelease)
                isDragged = false;
            if (!isDragged)
                mouseOver = false;
            generalMouseOver = false;

            if (animateAlpha)
            {
                interpolateAlpha(elapsed);
            }

            // Running offset along the stacking axis, rebuilt from 0 during re-layout.
            headPosition = 0;

            // Removals and additions run only outside mouseCheck's iteration; both set
            // forceScrollRefresh so the layout and maxValue follow the new list.
            if (deleteScheduled)
            {
                if (safeModify)
                {
                    foreach (GuiElement element in toRemove)
                    {
                        elementList.Remove(element);
                    }
                    toRemove.Clear();

                    forceScrollRefresh = true;
                }
            }
            
            if(addScheduled)
            {
                if (safeModify)
                {
                    foreach (GuiElement element in toAdd)
                    {
                        elementList.Add(element);
                    }
                    toAdd.Clear();

                    forceScrollRefresh = true;
                }
            }

            // Each child is placed at its offset plus the space used by earlier visible children,
            // shifted back by sliderValue. Invisible children are still positioned but take no
            // space.
            foreach (GuiElement element in elementList)
            {
                if (sliderValue != prevSliderValue || forceScrollRefresh)
                {
                    switch (sortType)
                    {
                        case SortType.vertical:
                            element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition - (int)sliderValue, false);
                            if (element.isVisible)
                                headPosition += element.height + element.offsetY;
                            break;

                        case SortType.horizontal:
                            element.reposition(posX + element.offsetX + headPosition - (int)sliderValue, posY + element.offsetY, false);
                            if (element.isVisible)
                                headPosition += element.width + element.offsetX;
                            break;
                    }

                    //assign max slider value
                    if (headPosition < scrollLength)
                        maxValue = 0;
                    else
                        maxValue = headPosition - scrollLength;
                }


                // Children inherit the canvas fade, then run their own update.
                element.alphaMultiplier = alphaMultiplier;
                element.update(elapsed, mousePos, mouseState);
            }
            forceScrollRefresh = false;
            deleteScheduled = false;
            addScheduled = false;
            // Recording the value here means the next update re-lays out only if scrolling or a
            // list change happens.
            prevSliderValue = sliderValue;
        }

        /// <summary>
        /// Lays out visible children without the scroll shift, recomputes maxValue, and keeps the
        /// same scroll fraction. Example: 65 of 130 is 0.5, so if content grows to a max of 200 the
        /// value becomes 100; a maxValue of 1 or less resets the scroll to the start.
        /// </summary>
        public override void reposition(bool autoscale)
        {
            headPosition = 0;

            float sliderPercentage = 0;
             if(maxValue > 1)
                 sliderPercentage = sliderValue / maxValue;

            SortType sortType = this.sortType;
            foreach (GuiElement element in elementList)
            {
                if (element.isVisible)
                {
                    switch (sortType)
                    {
                        case SortType.vertical:
                            element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                            headPosition += element.height + element.offsetY;
                            break;

                        case SortType.horizontal:
                            element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                            headPosition += element.width + element.offsetX;
                            break;
                        // Unlike update, this method also places children for SortType.none, at
                        // their own offsets.
                        case SortType.none:
                            element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                            break;
                    }
                }
            }

            originRegion = region;
            targetRegion = new Rectangle(posX, posY, originRegion.Width, originRegion.Height);
            elapsedRegion = 0;
            animateRegion = true;

            maxValue = Math.Max(headPosition - scrollLength, 0);
            sliderValue = maxValue * sliderPercentage;
        }

        /// <summary>
        /// Same layout as reposition, but then scrolls to the end of the content by setting
        /// sliderValue to the new maxValue.
        /// </summary>
        public void repositionEnd(bool autoscale)
        {
            headPosition = 0;

            SortType sortType = this.sortType;
            foreach (GuiElement element in elementList)
            {
                if (element.isVisible)
                {
                    switch (sortType)
                    {
                        case SortType.vertical:
                            element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                            headPosition += element.height + element.offsetY;
                            break;

                        case SortType.horizontal:
                            element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                            headPosition += element.width + element.offsetX;
                            break;
                        case SortType.none:
                            element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                            break;
                    }
                }
            }

            originRegion = region;
            targetRegion = new Rectangle(posX, posY, originRegion.Width, originRegion.Height);
            elapsedRegion = 0;
            animateRegion = true;

            maxValue = Math.Max(headPosition - scrollLength, 0);
            sliderValue = Math.Max(maxValue, 0);
        }

        /// <summary>
        /// Does nothing while removals are pending or the canvas is hidden, and clears safeModify
        /// for the duration so list changes made by child callbacks stay queued.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (!deleteScheduled && isVisible)
            {
                safeModify = false;

                if (region.Intersects(mousePos) && isVisible)
                {
                    generalMouseOver = true;

                    if (handleRegion.Intersects(mousePos))
                    {
                        mouseOver = true;
                        // A drag starts only on a leftDrag action that begins over the handle.
                        if (mouseClick == MouseAction.leftDrag)
                            isDragged = true;
                    }

                    if (!isDragged)
                        foreach (GuiElement element in elementList)
                        {
                            // A left click clears focus on every child before the child under the
                            // pointer gets its mouseCheck, so only the clicked child can end up
                            // focused.
                            if (mouseClick == MouseAction.leftClick)
                            {
                                element.hasFocus = false;
                            }

                            // Only children whose region overlaps the pointer get mouseCheck;
                            // while the handle is dragged, no child gets it.
                            if (element.region.Intersects(mousePos))
                            {
                                element.mouseCheck(mousePos, mouseClick);
                            }
                        }
                }
            }

            safeModify = true;
        }

        /// <summary>
        /// Queues a removal for the next update; mouseCheck is skipped until then.
        /// </summary>
        public void scheduleDelete(GuiElement item)
        {
            deleteScheduled = true;
            toRemove.Add(item);
        }

        /// <summary>
        /// Queues an addition; the element is appended and the list re-laid out at the next update.
        /// </summary>
        public void scheduleAdd(GuiElement item)
        {
            addScheduled = true;
            toAdd.Add(item);
        }

        /// <summary>
        /// Swaps in Assets.scissorTestTrue with ScissorRectangle set to region, draws the
        /// background, track, handle and children, then restores Assets.scissorTestFalse.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {            
            if (isVisible)
            {
                spriteBatch.GraphicsDevice.RasterizerState = Assets.scissorTestTrue;
                spriteBatch.GraphicsDevice.ScissorRectangle = region;

                //color management
                if (alphaMultiplier != 1)
                {
                    Color c = baseColor;
                    Color c2 = handleColor;

                    c.A = (byte)(c.A * alphaMultiplier);
                    c2.A = (byte)(c2.A * alphaMultiplier);

                    spriteBatch.Draw(textureBase, region, c);
                    spriteBatch.Draw(textureBase, sliderRegion, c);
                    spriteBatch.Draw(Assets.white, handleRegion, c2);
                }
                else
                {
                    spriteBatch.Draw(textureBase, region, baseColor);
                    spriteBatch.Draw(textureBase, sliderRegion, baseColor);
                    spriteBatch.Draw(Assets.white, handleRegion, handleColor);
                }

                foreach (GuiElement element in elementList)
                {
                    element.Draw(spriteBatch);
                }

                spriteBatch.GraphicsDevice.RasterizerState = Assets.scissorTestFalse;
            }
        }
    }
}
