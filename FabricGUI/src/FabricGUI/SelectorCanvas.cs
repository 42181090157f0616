/*
 * Draws a row or grid of child elements with a highlight box over the one that is selected, and
 * slides that box to a newly clicked CheckBoxAdv. mouseCheck records the clicked index, makes the
 * element state flags exclusive and starts a 0.2 second slide from the current box. update then
 * reads the selected index back from those flags, updates the children and moves selectionBox.
 * Draw paints the background, the children and then the highlight on top. SetSelectorTo changes
 * the flags only, so the highlight catches up on the next update without a slide.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace FabricGUI
{
    public class SelectorCanvas : Canvas
    {
        /// <summary>
        /// Highlight tint drawn over the selected element; Draw scales its alpha by alphaMultiplier
        /// when that is not 1.
        /// </summary>
        private Color selectionColor = new Color(197, 250, 255, 42);

        /// <summary>
        /// Index into elementList of the selected element, or -1 until something is selected;
        /// update derives it from the state flags and mouseCheck sets it directly on a click.
        /// </summary>
        public int selectorID = -1;

        /// <summary>
        /// Rectangle actually drawn as the highlight; it follows the selected element's region, or
        /// during a slide a blend of originBox and targetBox.
        /// </summary>
        private Rectangle selectionBox;
        private Rectangle originBox;
        private Rectangle targetBox;
        private Rectangle boxTL;
        private float elapsedBox;
        /// <summary>
        /// While true, update moves selectionBox from originBox to targetBox over 0.2 seconds, then
        /// clears itself and resets elapsedBox.
        /// </summary>
        private bool animateBox;
        public bool renderBrackets = true;


        public SelectorCanvas(string name,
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
            this.posX = posX;
            this.posY = posY;
            this.selectionBox = Rectangle.Empty;
            this.region = new Rectangle(posX, posY, width, height);
            inicialize();
        }

        /// <summary>
        /// Sets the state flag of element id and clears all the others; selectorID follows on the
        /// next update. An id outside the list clears every flag, and selectorID then keeps its
        /// previous value because no element reports state.
        /// </summary>
        public void SetSelectorTo(int id)
        {
            for (int i = 0; i < this.elementList.Count; i++)
            {
                if(i == id)
                this.elementList[i].state = true;
                else this.elementList[i].state = false;
            }
        }
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            this.moveRegion(elapsed);
            if (this.animateAlpha)
            {
                this.interpolateAlpha(elapsed);
            }
            // If several elements have state set, the last one wins because the loop keeps
            // overwriting selectorID.
            for (int i = 0; i < elementList.Count; i++)
            {
                if(elementList[i].state)
                this.selectorID = i;
                this.elementList[i].alphaMultiplier = this.alphaMultiplier;
                this.elementList[i].update(elapsed,mousePos, mouseState);
            }
            // Snaps the highlight to the selected element each frame so it tracks elements that
            // move; the slide block below overrides this while it runs.
            if(selectorID>=0&&selectorID<this.elementList.Count)
                this.selectionBox = this.elementList[selectorID].region;
            if(this.animateBox == true)
            {
                this.elapsedBox += elapsed;
                // Example: 0.1 seconds into a slide the phase is 0.5, so the box sits halfway
                // between originBox and targetBox.
                this.selectionBox = ToolBox.lerpRectangle(
                    this.originBox, this.targetBox, this.elapsedBox / 0.2f);
                if (this.elapsedBox >= 0.2f)
                {
                    this.animateBox = false;
                    this.selectionBox = this.targetBox;
                    this.elapsedBox = 0;
                }
            }
        }

        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (this.region.Intersects(mousePos) && isVisible)
            {
                this.mouseOver = true;
                bool selectionWasFound = false;
                for (int i = 0; i < elementList.Count; i++)
                {

                    // Any left click inside the canvas first drops focus from every element, so
                    // only an element that takes focus in its own mouseCheck keeps it.
                    if (mouseClick == MouseAction.leftClick)
                    {
                        this.elementList[i].hasFocus = false;



                    }
                    // Only a left click on a CheckBoxAdv changes the selection; the slide starts
                    // from wherever the highlight is now, even in the middle of a slide.
                    if ((this.elementList[i].region.Intersects(mousePos)) &&
                        mouseClick == MouseAction.leftClick &&
                        elementList[i] is CheckBoxAdv)
                    {
                        selectorID = i;
                        elementList[i].mouseCheck(mousePos, mouseClick);
                        selectionWasFound = true;
                        animateBox = true; originBox = this.selectionBox;
                        targetBox = this.elementList[i].region;
                    }
                    else if ((this.elementList[i].region.Intersects(mousePos)))
                    {
                        this.elementList[i].mouseCheck(mousePos, mouseClick);
                    }
                    
                }
                // Makes the clicked element the only one with state set, so the next update reads
                // the same index back into selectorID.
                if (selectionWasFound)
                {

                    for (int i = 0; i < elementList.Count; i++)
                    {
                        if(i!=selectorID)
                        {
                            elementList[i].state = false;
                        }
                        else
                        {
                            elementList[i].state = true;
                        }
                    }

                }

            }
            else
                this.mouseOver = false;
        }

        /// <summary>
        /// Background first, then elements, then the highlight over them; children get
        /// alphaMultiplier through update, while the background and highlight alpha are scaled
        /// here.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.isVisible)
            { 
            if (this.alphaMultiplier != 1)
            {
                Color auxColor = this.baseColor;
                auxColor.A = (byte)(auxColor.A * this.alphaMultiplier);
                spriteBatch.Draw(this.textureBase, this.region, auxColor);

                foreach (var element in this.elementList)
                {
                    element.Draw(spriteBatch);
                }
                auxColor = this.selectionColor;
                auxColor.A = (byte)(auxColor.A * this.alphaMultiplier);

                    Vector2 tl = this.selectionBox.Location.ToVector2();

                    spriteBatch.Draw(Assets.white,
                        this.selectionBox, auxColor);
                    if (renderBrackets)
                    {


                    }
                }
            else
            {
                spriteBatch.Draw(this.textureBase, this.region, this.baseColor);



                    Vector2 tl = this.selectionBox.Location.ToVector2();

                foreach (var element in this.elementList)
                {
                    element.Draw(spriteBatch);
                }
                    spriteBatch.Draw(Assets.white,
                        this.selectionBox, this.selectionColor);
                    if (renderBrackets)
                    {


                    }
                }
            }
            
        }
    }
}
