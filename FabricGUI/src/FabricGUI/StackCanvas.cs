/*
 * Piles child elements diagonally at 4 pixel steps around a focused index and lets elements be
 * added or removed while input is being dispatched. mouseCheck clears safeModify while it forwards
 * clicks, and is skipped entirely while a delete is pending. scheduleAdd and scheduleDelete only
 * queue items; update first updates every child, then applies the queued removals and additions
 * and resets both flags. PositionStack recomputes every child's position from focusedId and is run
 * by AddCanvas. The stack ignores reposition requests for itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FabricGUI
{
    public class StackCanvas : Canvas
    {
        private Color selectionColor = new Color(197, 250, 255, 42);

        private Rectangle selectionBox;
        private Rectangle boxTL;

        private Rectangle sliderRegion;
        private Color handleColor;

        private float prevSliderValue;
        private bool mouseOverPrev;
        private float sliderValue;
        private int sliderWidth;
        private int sliderHeight;
        private int handleWidth;
        private int handleHeight;
        /// <summary>
        /// Pending removals and additions, applied at the end of update so elementList is not
        /// changed while the loops in update or mouseCheck are enumerating it.
        /// </summary>
        private List<GuiElement> toRemove;

        private List<GuiElement> toAdd;

        private Rectangle handleRegion;
        public float scrollWhellDelta = 0;

        private float minValue = 0;
        private float maxValue = 500;

        private float alphaPhase;

        public bool resortScheduled;
        private bool addScheduled;
        private bool deleteScheduled;
        private bool isDragged = false;
        /// <summary>
        /// False only while mouseCheck runs; update applies the queued changes only when it is
        /// true.
        /// </summary>
        private bool safeModify = true;
        private bool generalMouseOver = false;

        /// <summary>
        /// Index of the element placed exactly at the stack's position; the elements after it, then
        /// the ones before it, step away diagonally.
        /// </summary>
        public int focusedId = 0;

        public StackCanvas(string name,
        Texture2D textureBase,
        int posX,
        int posY,
        int offsetX,
        int offsetY,
        int width,
        int height,
        SortType sortType):
        base(name, textureBase, posX, posY, offsetX, offsetY, width, height, sortType)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.sortType = sortType;
            boxTL = new Rectangle(0, 0, 8, 8);
            this.baseColor = new Color(196, 250, 255, 15);
            this.handleColor = baseColor;
            this.posX = posX;
            this.posY = posY;
            this.selectionBox = Rectangle.Empty;
            this.toRemove = new List<GuiElement>();

            this.toAdd = new List<GuiElement>();

            this.region = new Rectangle(posX, posY, width, height);
            inicialize();
        }

        /// <summary>
        /// Removals are applied before additions, so an item queued both ways in one frame is
        /// removed and then appended at the end; both flags are reset here whether or not the
        /// queues were applied.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            this.moveRegion(elapsed);
            this.mouseOverPrev = this.mouseOver;
            this.generalMouseOver = false;
            if (this.animateAlpha)
            {
                this.interpolateAlpha(elapsed);
            }

            headPosition = 0;
            foreach (var element in this.elementList)
            {
                element.alphaMultiplier = this.alphaMultiplier;
                
                element.update(elapsed, mousePos, mouseState);

            }
            if (this.deleteScheduled)
            {
                if (safeModify)
                {
                    foreach (var element in this.toRemove)
                    {
                        this.elementList.Remove(element);
                    }
                    this.toRemove.Clear();
                }
            }
            if (this.addScheduled)
            {
                if (safeModify)
                {
                    foreach (var element in this.toAdd)
                    {
                        this.elementList.Add(element);
                    }

                    this.toAdd.Clear();
                }
            }

            this.deleteScheduled = false;
            this.addScheduled = false;

            this.prevSliderValue = this.sliderValue;

        }

        /// <summary>
        /// The new canvas starts at the stack's position and is restacked at once; Last() returns
        /// it because it was just appended.
        /// </summary>
        public override GuiElement AddCanvas(
            string name,
            Texture2D texture,
            int offsetX,
            int offsetY,
            int bwidth,
            int bheight,
            SortType sort)
        {
            this.elementList.Add(new Canvas(name, texture, this.posX, this.posY,
            offsetX, offsetY, bwidth, bheight, sort));
            this.PositionStack();
            return this.elementList.Last();
        }
        /// <summary>
        /// Example with 5 elements and focusedId 2: elements 2, 3, 4 get offsets 0, -4, -8 on both
        /// axes, and counter ends at 5, so elements 0 and 1 continue at -12 and -16.
        /// </summary>
        public void PositionStack()
        {
            Vector2 direction = new Vector2(-1, -1);
            float spacing = 4;
            int counter = 0;
            counter = this.focusedId;
            for (; counter < this.elementList.Count(); counter++)
            {
                this.elementList[counter].reposition(
                    (int)(this.posX + direction.X * spacing * (counter-focusedId)),
                    (int)(this.posY + direction.Y * spacing * (counter- focusedId)),
                    false);
            }

            for (int i = 0; i < this.focusedId && i < this.elementList.Count; i++)
            {
                this.elementList[i].reposition(
                    (int)(this.posX + direction.X * spacing * (i + counter- focusedId)),
                    (int)(this.posY + direction.Y * spacing * (i + counter- focusedId)),
                    false);
                
            }
            // After the positional calls, every element also receives the one-argument reposition
            // with autoscale false.
            foreach(var element in elementList)
            {
                element.reposition(false);
            }

        }

        /// <summary>
        /// Both reposition overrides do nothing, so the stack's region and posX and posY stay where
        /// the constructor put them.
        /// </summary>
        public override void reposition(int posX, int posY, bool autoscale)
        {
        }
        public override void reposition(bool autoscale)
        {
        }

        /// <summary>
        /// While a delete is pending no element receives input until update has removed the queued
        /// items.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (!this.deleteScheduled)
            {
                this.safeModify = false;
                if (this.region.Intersects(mousePos) && isVisible)
                {
                    this.generalMouseOver = true;
                    if (handleRegion.Intersects(mousePos))
                    {
                        this.mouseOver = true;

                        if (mouseClick == MouseAction.leftDrag)
                            this.isDragged = true;


                    }
                    // While the handle is being dragged, no element receives input.
                    if (!isDragged)
                    {
                        foreach (var element in this.elementList)
                        {


                            // A left click clears focus on every element before dispatch; only
                            // elements under the cursor then get mouseCheck.
                            if (mouseClick == MouseAction.leftClick)
                            {
                                element.hasFocus = false;

                            }
                            if (element.region.Intersects(mousePos))
                            {
                                element.mouseCheck(mousePos, mouseClick);
                            }


                        }
                    }
                }   
            }
            this.safeModify = true;

        }

        /// <summary>
        /// Can be called while elementList is being iterated, because the removal waits for update.
        /// </summary>
        public void scheduleDelete(GuiElement item)
        {
            this.deleteScheduled = true;
            this.toRemove.Add(item);

        }

        public void scheduleAdd(GuiElement item)
        {
            this.addScheduled = true;
            this.toAdd.Add(item);

        }

        /// <summary>
        /// Draws children in list order with no background of its own.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.isVisible)
            { 

                foreach (var element in this.elementList)
                {
                    element.Draw(spriteBatch);
                }
            }
        }
    }
}
