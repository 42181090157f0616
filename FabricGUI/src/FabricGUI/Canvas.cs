/*
 * Lays out child GUI elements inside a textured rectangle, stacking them top to bottom, left to
 * right, or at fixed offsets, as set by sortType. Each Add method works out a child's absolute
 * position from the canvas origin plus the running headPosition, appends the child to elementList
 * and, in the stacked modes, advances headPosition by the child's size plus its offset. The
 * reposition, setVisibility and repositionFade methods reset headPosition to zero and rebuild the
 * same layout, and most of them also set originRegion, targetRegion, elapsedRegion and
 * animateRegion. update pushes alphaMultiplier to every child each frame, while mouseCheck and
 * Draw pass input and rendering down to the children.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace FabricGUI
{
    /// <summary>
    /// A container whose children are placed relative to its posX and posY. Draw paints textureBase
    /// over region with baseColor first and then draws each child, so the children sit over the
    /// background.
    /// </summary>
    public class Canvas : GuiElement
    {
        /// <summary>
        /// Part of textureBase that is sampled for the background. The first two constructors set
        /// it to the texture origin at the region's size. The third takes it from the caller, so
        /// its size can differ from region, and SpriteBatch then stretches it to fill the region.
        /// </summary>
        public Rectangle sourceRectangle;

        /// <summary>
        /// Assigns nothing in this body and does not call inicialize, so this constructor does not
        /// create elementList.
        /// </summary>
        public Canvas()
        { }

        /// <summary>
        /// Uses the built-in default tint when the caller gives no baseColor. Example: posX 100,
        /// posY 50, width 200 and height 120 give region Rectangle(100, 50, 200, 120) and
        /// sourceRectangle (0, 0, 200, 120).
        /// </summary>
        public Canvas(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, SortType sortType)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.sortType = sortType;
            // Default tint when none is passed in. Draw scales only the alpha channel of this
            // colour by alphaMultiplier.
            baseColor = new Color(196, 250, 255, 15);
            this.posX = posX;
            this.posY = posY;
            // region is the rectangle that Draw fills and mouseCheck tests. posX and posY keep the
            // same origin and are used to place the children.
            region = new Rectangle(posX, posY, width, height);
            // Samples the texture from its top-left corner at the region's own size, so the
            // background is drawn at a 1:1 scale.
            sourceRectangle = new Rectangle(0, 0, region.Width, region.Height);
            inicialize();
        }

        /// <summary>
        /// Same as the previous constructor, except that the background tint comes from the caller.
        /// </summary>
        public Canvas(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, SortType sortType, Color baseColor)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.sortType = sortType;
            this.baseColor = baseColor;
            this.posX = posX;
            this.posY = posY;
            region = new Rectangle(posX, posY, width, height);
            sourceRectangle = new Rectangle(0, 0, region.Width, region.Height);
            inicialize();
        }

        /// <summary>
        /// Takes an explicit sourceRectangle, so any sub-rectangle of the texture can serve as the
        /// background. That rectangle's size is independent of width and height, and the draw
        /// stretches it to the region.
        /// </summary>
        public Canvas(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height, SortType sortType, Color baseColor, Rectangle sourceRectangle)
        {
            this.name = name;
            this.textureBase = textureBase;
            // Assigned as given. Unlike the other constructors, it is not derived from the region
            // size.
            this.sourceRectangle = sourceRectangle;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.sortType = sortType;
            this.baseColor = baseColor;
            this.posX = posX;
            this.posY = posY;
            // region is still built from posX, posY, width and height, whatever the source
            // rectangle is.
            region = new Rectangle(posX, posY, width, height);
            inicialize();
        }

        /// <summary>
        /// Called last by each parameterized constructor, so a new canvas starts with no children.
        /// Calling it again drops every child but leaves headPosition unchanged, so later stacked
        /// additions would start after the space the old children used.
        /// </summary>
        protected void inicialize()
        {
            elementList = new List<GuiElement>();
        }

        /// <summary>
        /// Appends a BasicButton placed according to sortType and returns it. Vertical example:
        /// posX 100, posY 50, headPosition 0, offsetX 10, offsetY 5 and bheight 30 put the button
        /// at (110, 55) and move headPosition to 35. A second button of the same size then lands at
        /// (110, 90) and moves headPosition to 70.
        /// </summary>
        public override GuiElement AddButton(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method)
        {
            // A sortType value not matched by these cases adds nothing. Last() below would then
            // return the previous child, or throw InvalidOperationException if the list is empty.
            switch (sortType)
            {
                case SortType.vertical:
                    // headPosition is read before it is advanced, so this button takes the slot
                    // that ends where the previous stacked child ended.
                    elementList.Add(new BasicButton(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, method));
                    // Adding bheight + offsetY makes each element's offsetY the gap above it,
                    // measured from the previous element's bottom edge. The first element's
                    // offsetY is measured from the canvas top.
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    // In horizontal mode headPosition shifts only x. Every child shares the canvas
                    // top plus its own offsetY.
                    elementList.Add(new BasicButton(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, method));
                    // Example: offsetX 10 and bwidth 40 move headPosition from 0 to 50, so the
                    // next child starts at posX + 50 plus its own offsetX.
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    // In none mode headPosition is left alone, so each child is placed only by its
                    // own offsets and children can overlap.
                    elementList.Add(new BasicButton(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, method));
                    break;
            }
            // Returns the element just appended, so the caller can keep it. The static type is
            // GuiElement and must be cast to reach BasicButton members.
            return elementList.Last();
        }

        /// <summary>
        /// Same placement as the first AddButton, with a tint passed to the button.
        /// </summary>
        public override GuiElement AddButton(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, Color baseColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new BasicButton(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, method, baseColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new BasicButton(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, baseColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new BasicButton(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, baseColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Works out xPos and yPos in the switch and builds the IconAnimated once afterwards. The
        /// placement arithmetic matches the other Add methods, and rows, columns, duration and
        /// frames go to IconAnimated unchanged.
        /// </summary>
        public override GuiElement AddIconAnimated(string name, Texture2D texture, Texture2D frame, int offsetX, int offsetY, int bwidth, int bheight, Color baseColor, int rows, int columns, float duration, int frames)
        {
            // These stay 0 for a sortType that none of the cases matches, which would put the icon
            // at screen position (0, 0) rather than inside the canvas.
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    // Vertical advance uses the height passed in, not any size the icon might
                    // compute for itself.
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            // The second Texture2D argument, frame, is passed to IconAnimated; the canvas itself
            // uses neither texture.
            elementList.Add(new IconAnimated(name, texture, frame, xPos, yPos, offsetX, offsetY, bwidth, bheight, baseColor, rows, columns, duration, frames));
            return elementList.Last();
        }

        /// <summary>
        /// Adds an ImageCanvas child. Like the other Add methods, it advances headPosition only in
        /// the vertical and horizontal modes.
        /// </summary>
        public override GuiElement AddImage(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, Color baseColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new ImageCanvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, baseColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new ImageCanvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, baseColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new ImageCanvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, baseColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Adds a SteamView child. Here the font argument comes before the position arguments in
        /// the constructor call, unlike most element constructors in this class.
        /// </summary>
        public override GuiElement AddSteamView(string name, Texture2D texture, Texture2D image, int offsetX, int offsetY, int bwidth, int bheight, SpriteFont font, Color fontColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new SteamView(name, texture, image, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, fontColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new SteamView(name, texture, image, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, fontColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new SteamView(name, texture, image, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, fontColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Overload taking a second texture, which goes to BasicButton together with the first.
        /// Placement is unchanged.
        /// </summary>
        public override GuiElement AddButton(string name, Texture2D texture, Texture2D texture2, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, Color baseColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new BasicButton(name, texture, texture2, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, method, baseColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new BasicButton(name, texture, texture2, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, baseColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new BasicButton(name, texture, texture2, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, baseColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Button with a text font and colour. Placement uses the shared switch and construction
        /// happens once after it.
        /// </summary>
        public override GuiElement AddButton(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, SpriteFont font, Color fontColor)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new BasicButton(name, texture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
            return elementList.Last();
        }

        /// <summary>
        /// Adds a mouse-over callback next to the click callback. The canvas stores neither; both
        /// go to BasicButton.
        /// </summary>
        public override GuiElement AddButton(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, BasicButton.MouseOverEvent overMethod, SpriteFont font, Color fontColor)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new BasicButton(name, texture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, overMethod, font, fontColor));
            return elementList.Last();
        }

        /// <summary>
        /// fontVerticalOffset goes straight to BasicButton. It does not change where the button is
        /// placed or how far headPosition advances.
        /// </summary>
        public override GuiElement AddButton(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, BasicButton.ClickEvent method, BasicButton.MouseOverEvent overMethod, SpriteFont font, Color fontColor, int fontVerticalOffset)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new BasicButton(name, texture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, overMethod, font, fontColor, fontVerticalOffset));
            return elementList.Last();
        }

        /// <summary>
        /// Builds an AdvancedButton from a separate image texture and an imageSource rectangle on
        /// it. The callback here is AdvancedButton.MouseOverEvent rather than ClickEvent.
        /// </summary>
        public override GuiElement AddAdvancedButton(string name, Texture2D texture, Texture2D textureImage, Rectangle imageSource, int offsetX, int offsetY, int bwidth, int bheight, AdvancedButton.MouseOverEvent method, SpriteFont font)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new AdvancedButton(name, texture, textureImage, imageSource, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font));
            return elementList.Last();
        }

        /// <summary>
        /// Overload in which imageSource and overlaySource are both passed with the single texture,
        /// and a ClickEvent callback is used.
        /// </summary>
        public override GuiElement AddAdvancedButton(string name, Texture2D texture, Rectangle imageSource, Rectangle overlaySource, int offsetX, int offsetY, int bwidth, int bheight, AdvancedButton.ClickEvent method, SpriteFont font, Color fontColor)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new AdvancedButton(name, texture, imageSource, overlaySource, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
            return elementList.Last();
        }

        /// <summary>
        /// Passes a second image rectangle, imageSourceOn, and a bool state to AdvancedButton. The
        /// canvas uses neither for placement.
        /// </summary>
        public override GuiElement AddAdvancedButton(string name, Texture2D texture, Rectangle imageSource, Rectangle imageSourceOn, Rectangle overlaySource, int offsetX, int offsetY, int bwidth, int bheight, AdvancedButton.ClickEvent method, bool state)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new AdvancedButton(name, texture, imageSource, imageSourceOn, overlaySource, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, state));
            return elementList.Last();
        }

        /// <summary>
        /// inputType goes to InputField unchanged. Any focus this field gains is cleared by this
        /// canvas's mouseCheck on each left click inside the canvas.
        /// </summary>
        public override GuiElement AddInputField(string name, Texture2D textureBase, int offsetX, int offsetY, int bwidth, int bheight, InputField.ClickEvent method, SpriteFont font, Color fontColor, TextInputType inputType)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new InputField(name, textureBase, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font, fontColor, inputType));
            return elementList.Last();
        }

        /// <summary>
        /// CheckBoxAdv with separate base and fill textures and a text font.
        /// </summary>
        public override GuiElement AddCheckBoxAdv(string name, Texture2D baseTexture, Texture2D fillTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, SpriteFont font, Color fontColor)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new CheckBoxAdv(name, baseTexture, fillTexture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
            return elementList.Last();
        }

        /// <summary>
        /// CheckBoxAdv overload taking a single texture and a colour, with no font.
        /// </summary>
        public override GuiElement AddCheckBoxAdv(string name, Texture2D baseTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, Color color)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new CheckBoxAdv(name, baseTexture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, color));
            return elementList.Last();
        }

        /// <summary>
        /// Takes a second name string, which is forwarded to CheckBoxAdv. Apart from name2, the
        /// arguments match the two-texture overload above.
        /// </summary>
        public override GuiElement AddCheckBoxAdv(string name, string name2, Texture2D baseTexture, Texture2D fillTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, SpriteFont font, Color fontColor)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new CheckBoxAdv(name, name2, baseTexture, fillTexture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
            return elementList.Last();
        }

        /// <summary>
        /// Single-texture CheckBoxAdv with a font and font colour. Placement is the shared switch.
        /// </summary>
        public override GuiElement AddCheckBoxAdv(string name, Texture2D baseTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxAdv.ClickEvent method, SpriteFont font, Color fontColor)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new CheckBoxAdv(name, baseTexture, xPos, yPos, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
            return elementList.Last();
        }

        /// <summary>
        /// Adds a CheckBoxR2 with base and fill textures and a click callback.
        /// </summary>
        public override GuiElement AddCheckBox(string name, Texture2D baseTexture, Texture2D fillTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxR2.ClickEvent method)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new CheckBoxR2(name, baseTexture, fillTexture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, method));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new CheckBoxR2(name, baseTexture, fillTexture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, method));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new CheckBoxR2(name, baseTexture, fillTexture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, method));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Same as the previous overload, with a font and font colour added.
        /// </summary>
        public override GuiElement AddCheckBox(string name, Texture2D baseTexture, Texture2D fillTexture, int offsetX, int offsetY, int bwidth, int bheight, CheckBoxR2.ClickEvent method, SpriteFont font, Color fontColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new CheckBoxR2(name, baseTexture, fillTexture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new CheckBoxR2(name, baseTexture, fillTexture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new CheckBoxR2(name, baseTexture, fillTexture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, font, fontColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Unlike AddLabel, this lower-case overload returns nothing. A caller that needs the Label
        /// has to read it from elementList afterwards.
        /// </summary>
        public override void addLabel(string name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Label(name, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, color));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Label(name, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, color));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Label(name, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, color));
                    break;
            }
        }

        /// <summary>
        /// verticalAlignment and verticalOffset go to Label and play no part in the canvas's
        /// placement arithmetic.
        /// </summary>
        public override GuiElement AddLabel(string name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Label(name, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Label(name, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Label(name, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Adds an IconTip, which gets both a texture and a font. It is placed like any other
        /// child.
        /// </summary>
        public override GuiElement AddIcon(string name, Texture2D texture, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new IconTip(name, texture, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, color));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new IconTip(name, texture, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, color));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new IconTip(name, texture, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, color));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Label overload that also passes horizontal alignment and offset to the label. Placement
        /// still uses only bwidth, bheight and the offsets.
        /// </summary>
        public override GuiElement AddLabel(string name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset, HorizontalAlignment horizontalAlignment, int horizontalOffset)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Label(name, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, horizontalAlignment, horizontalOffset));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Label(name, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, horizontalAlignment, horizontalOffset));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Label(name, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, horizontalAlignment, horizontalOffset));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// lineTimer, innerBorder and lineDuration go to TextBox unchanged.
        /// </summary>
        public override GuiElement AddTextBox(string name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset, float lineTimer, float innerBorder, float lineDuration)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new TextBox(name, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, lineTimer, innerBorder, lineDuration));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new TextBox(name, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, lineTimer, innerBorder, lineDuration));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new TextBox(name, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, lineTimer, innerBorder, lineDuration));
                    headPosition += (bwidth + offsetX);
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Passes the three source rectangles and two colours to HighlightButton, together with
        /// textureBase.
        /// </summary>
        public override GuiElement AddHighlightButton(string name, Texture2D textureBase, int offsetX, int offsetY, int bwidth, int bheight, HighlightButton.ClickEvent method, Rectangle highlightSource, Rectangle iconSource, Rectangle underlaySource, Color highlightColor, Color progressColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new HighlightButton(name, textureBase, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, method, highlightSource, iconSource, underlaySource, highlightColor, progressColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new HighlightButton(name, textureBase, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, highlightSource, iconSource, underlaySource, highlightColor, progressColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new HighlightButton(name, textureBase, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, method, highlightSource, iconSource, underlaySource, highlightColor, progressColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// TextBoxStatic overload with an innerBorder value and no timing arguments.
        /// </summary>
        public override GuiElement AddTextBoxStatic(string name, SpriteFont font, int offsetX, int offsetY, int bwidth, int bheight, Color color, VerticalAlignment verticalAlignment, int verticalOffset, float innerBorder)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new TextBoxStatic(name, font, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, innerBorder));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new TextBoxStatic(name, font, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, innerBorder));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new TextBoxStatic(name, font, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, color, verticalAlignment, verticalOffset, innerBorder));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Returns nothing, like addLabel. minValue and maxValue go to Slider unchanged.
        /// </summary>
        public override void addSlider(string name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int bwidth, int bheight, float minValue, float maxValue, Slider.ClickEvent method, SpriteFont font)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Slider(name, textureBase, textureSlider, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, minValue, maxValue, method, font));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Slider(name, textureBase, textureSlider, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, minValue, maxValue, method, font));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Slider(name, textureBase, textureSlider, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, minValue, maxValue, method, font));
                    break;
            }
        }

        /// <summary>
        /// max and color go to ProgressBar together with textureBase.
        /// </summary>
        public override GuiElement AddProgressBar(string name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int bwidth, int bheight, SpriteFont font, int max, Color color)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new ProgressBar(name, textureBase, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, font, max, color));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new ProgressBar(name, textureBase, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, font, max, color));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new ProgressBar(name, textureBase, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, font, max, color));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Slider with a starting value. Placement is computed first and construction follows the
        /// switch.
        /// </summary>
        public override void addSlider(string name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int bwidth, int bheight, float minValue, float maxValue, Slider.ClickEvent method, SpriteFont font, float initialValue)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new Slider(name, textureBase, textureSlider, xPos, yPos, offsetX, offsetY, bwidth, bheight, minValue, maxValue, method, font, initialValue));
        }

        /// <summary>
        /// Adds recommendedMinValue to the previous overload's arguments. The canvas does not check
        /// it against minValue or maxValue.
        /// </summary>
        public override void addSlider(string name, Texture2D textureBase, Texture2D textureSlider, int offsetX, int offsetY, int bwidth, int bheight, float minValue, float maxValue, Slider.ClickEvent method, SpriteFont font, float initialValue, float recommendedMinValue)
        {
            int xPos = 0;
            int yPos = 0;
            switch (sortType)
            {
                case SortType.vertical:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY + headPosition;
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    xPos = posX + offsetX + headPosition;
                    yPos = posY + offsetY;
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    xPos = posX + offsetX;
                    yPos = posY + offsetY;
                    break;
            }
            elementList.Add(new Slider(name, textureBase, textureSlider, xPos, yPos, offsetX, offsetY, bwidth, bheight, minValue, maxValue, method, font, initialValue, recommendedMinValue));
        }

        /// <summary>
        /// Nests a child Canvas. This canvas's sortType places the child, while the sort argument
        /// becomes the child's own sortType for its children. The child receives absolute
        /// coordinates, so its own Add calls measure from that point.
        /// </summary>
        public override GuiElement AddCanvas(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sort)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Canvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Canvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Canvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Adds a StackCanvas, placed by the same rule. Its inner layout follows the sort argument.
        /// </summary>
        public override GuiElement AddStackCanvas(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sort)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new StackCanvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new StackCanvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new StackCanvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Adds a SelectorCanvas. Like the other nested containers, it advances this canvas's
        /// headPosition by its declared size, not by the size of its contents.
        /// </summary>
        public override GuiElement AddSelectorCanvas(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sort)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new SelectorCanvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new SelectorCanvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new SelectorCanvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Adds a ScrollCanvas. Its size here is the bwidth and bheight given, whatever it later
        /// holds.
        /// </summary>
        public override GuiElement AddScrollCanvas(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sort)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new ScrollCanvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new ScrollCanvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new ScrollCanvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Nested Canvas with its own background tint, which goes to the child's constructor.
        /// </summary>
        public override GuiElement AddCanvas(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sort, Color baseColor)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Canvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, sort, baseColor));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Canvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort, baseColor));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Canvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort, baseColor));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Nested Canvas with an explicit source rectangle, so the child draws that part of its
        /// texture as its background.
        /// </summary>
        public override GuiElement AddCanvas(string name, Texture2D texture, int offsetX, int offsetY, int bwidth, int bheight, SortType sort, Color baseColor, Rectangle sourcerRectangle)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    elementList.Add(new Canvas(name, texture, posX + offsetX, posY + offsetY + headPosition, offsetX, offsetY, bwidth, bheight, sort, baseColor, sourcerRectangle));
                    headPosition += (bheight + offsetY);
                    break;

                case SortType.horizontal:
                    elementList.Add(new Canvas(name, texture, posX + offsetX + headPosition, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort, baseColor, sourcerRectangle));
                    headPosition += (bwidth + offsetX);
                    break;

                case SortType.none:
                    elementList.Add(new Canvas(name, texture, posX + offsetX, posY + offsetY, offsetX, offsetY, bwidth, bheight, sort, baseColor, sourcerRectangle));
                    break;
            }
            return elementList.Last();
        }

        /// <summary>
        /// Places an already built element using this canvas's own offsetX and offsetY and the
        /// entry's width or height, then appends it. In none mode the entry keeps its current posX
        /// and posY. Only posX and posY are assigned here.
        /// </summary>
        public void InsertEntry(GuiElement entry)
        {
            switch (sortType)
            {
                case SortType.vertical:
                    entry.posX = posX + offsetX;
                    entry.posY = posY + offsetY + headPosition;
                    // The advance uses the entry's height and this canvas's offsetY. A later
                    // reposition call instead reads the entry's own offsetY.
                    headPosition += (entry.height + offsetY);
                    break;

                case SortType.horizontal:
                    entry.posX = posX + offsetX + headPosition;
                    entry.posY = posY + offsetY;
                    headPosition += (entry.width + offsetX);
                    break;

                case SortType.none:
                    break;
            }
            elementList.Add(entry);
        }

        /// <summary>
        /// Rebuilds the layout after one child's visibility was changed through setVisibilityFade.
        /// The visible children are restacked from headPosition 0. In the stacked modes hidden
        /// children take no space and are not moved. The region is not animated here.
        /// </summary>
        private void repositionFade(int elementID, bool visibility)
        {
            // Reset so the restack starts at the canvas origin, not after the previous layout's
            // extent.
            headPosition = 0;
            // Checked after setVisibilityFade has stored the new value, so this is true only when
            // the child is being shown, and it marks that child to fade.
            if (elementList[elementID].isVisible)
                elementList[elementID].animateAlpha = true;
            foreach (var element in elementList)
            {
                if (element.isVisible)
                {
                    switch (sortType)
                    {
                        case SortType.vertical:
                            // Children are repositioned with autoscale false, so a nested Canvas
                            // targets its stored width and height instead of resizing to its
                            // content.
                            element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                            headPosition += (element.height + element.offsetY);
                            break;

                        case SortType.horizontal:
                            element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                            headPosition += (element.width + element.offsetX);
                            break;

                        case SortType.none:
                            element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                            break;
                    }
                }
                else if (sortType == SortType.none)
                {
                    // In none mode a hidden child is moved left by its own width. Example: posX
                    // 100, offsetX 10 and width 40 put it at x 70.
                    element.reposition(posX + element.offsetX - element.width, posY + element.offsetY, false);
                }
            }
        }

        /// <summary>
        /// Used by setVisibilityFadeSelf after isVisible changes. Each child is repositioned
        /// through its single-argument overload, and visible children have alphaMultiplier set to
        /// zero. When showing, the canvas also sets its own alpha to zero and turns on
        /// animateAlpha. Both branches end with reposition(posX, posY, false), which lays out every
        /// child, hidden ones included, and copies the canvas alpha to each.
        /// </summary>
        public override void repositionFade(bool visibility)
        {
            headPosition = 0;
            foreach (var element in elementList)
            {
                if (element.isVisible)
                {
                    // Set to zero before the relayout. The reposition(posX, posY, false) call
                    // below then overwrites it with the canvas's alphaMultiplier.
                    element.alphaMultiplier = 0;
                    // Single-argument child overload with autoscale false, so nested canvases do
                    // not resize to their content here.
                    element.reposition(false);
                }
                else
                {
                    element.reposition(false);
                }
            }
            if (visibility)
            {
                // The fade starts from fully transparent. update calls interpolateAlpha only while
                // animateAlpha is set.
                animateAlpha = true;
                alphaMultiplier = 0;
                reposition(posX, posY, false);
            }
            else
                reposition(posX, posY, false);
        }

        /// <summary>
        /// Restacks the visible children from headPosition 0, copying the canvas alpha to each.
        /// With autoscale it also sets a new region target from the content size. Vertical example:
        /// three visible children of height 30 with offsetY 5 end at headPosition 105, so
        /// targetRegion keeps x, y and width and takes height 105.
        /// </summary>
        public override void reposition(bool autoscale)
        {
            headPosition = 0;
            SortType type = sortType;
            foreach (var element in elementList)
            {
                if (element.isVisible)
                {
                    switch (type)
                    {
                        case SortType.vertical:
                            // Each child gets this canvas's alpha before it is moved, so the
                            // restacked children match the canvas fade.
                            element.alphaMultiplier = alphaMultiplier;
                            element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                            headPosition += (element.height + element.offsetY);
                            break;

                        case SortType.horizontal:
                            element.alphaMultiplier = alphaMultiplier;
                            element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                            headPosition += (element.width + element.offsetX);
                            break;

                        case SortType.none:
                            element.alphaMultiplier = alphaMultiplier;
                            element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                            break;
                    }
                }
            }
            // originRegion takes region's value at the moment of this call, so the new target is
            // approached from wherever the region currently is.
            if (autoscale)
            {
                originRegion = region;
                switch (sortType)
                {
                    case SortType.vertical:
                        // Keeps the width, and the height follows the stacked content.
                        targetRegion = new Rectangle(originRegion.X, originRegion.Y, originRegion.Width, headPosition);
                        break;

                    case SortType.horizontal:
                        // Keeps the height, and the width becomes the summed child widths and
                        // offsets.
                        targetRegion = new Rectangle(originRegion.X, originRegion.Y, headPosition, originRegion.Height);
                        break;

                    case SortType.none:
                        // none mode has no running extent, so the target equals the current
                        // region.
                        targetRegion = new Rectangle(originRegion.X, originRegion.Y, originRegion.Width, originRegion.Height);
                        break;
                }
                elapsedRegion = 0;
                animateRegion = true;
            }
        }

        /// <summary>
        /// Moves the canvas origin and rebuilds the layout. With autoscale only visible children
        /// are placed and count toward headPosition. Without it every child is placed and takes
        /// space, hidden or not. The region target is then (posX, posY, width, headPosition) with
        /// autoscale, or (posX, posY, width, height) without, using the stored width.
        /// </summary>
        public override void reposition(int posX, int posY, bool autoscale)
        {
            // The fields are assigned first. The loops below read the parameters, which hold the
            // same values.
            this.posX = posX;
            this.posY = posY;
            headPosition = 0;

            if (autoscale)
            {
                foreach (var element in elementList)
                {
                    if (element.isVisible)
                    {
                        // Hidden children are skipped entirely on this path: they are neither
                        // moved nor given the canvas alpha.
                        SortType type = sortType;
                        switch (type)
                        {
                            case SortType.vertical:
                                element.alphaMultiplier = alphaMultiplier;
                                element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                                headPosition += (element.height + element.offsetY);
                                break;

                            case SortType.horizontal:
                                element.alphaMultiplier = alphaMultiplier;
                                element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                                headPosition += (element.width + element.offsetX);
                                break;

                            case SortType.none:
                                element.alphaMultiplier = alphaMultiplier;
                                element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                                break;
                        }
                    }
                }
            }
            else
            {
                // Hidden children are included on this path, so they keep their stacked slot and
                // take space in the layout.
                foreach (var element in elementList)
                {
                    SortType type = sortType;
                    switch (type)
                    {
                        case SortType.vertical:
                            element.alphaMultiplier = alphaMultiplier;
                            element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                            headPosition += (element.height + element.offsetY);
                            break;

                        case SortType.horizontal:
                            element.alphaMultiplier = alphaMultiplier;
                            element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                            headPosition += (element.width + element.offsetX);
                            break;

                        case SortType.none:
                            element.alphaMultiplier = alphaMultiplier;
                            element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                            break;
                    }
                }
            }

            if (autoscale)
            {
                originRegion = region;
                // Target height is the accumulated headPosition. Example: two visible children of
                // height 30 with offsetY 5 give a target height of 70.
                targetRegion = new Rectangle(posX, posY, width, headPosition);
                elapsedRegion = 0;
                animateRegion = true;
            }
            else
            {
                originRegion = region;
                // Without autoscale the target is the stored size at the new origin, so only the
                // position changes.
                targetRegion = new Rectangle(posX, posY, width, height);
                elapsedRegion = 0;
                animateRegion = true;
            }
        }

        /// <summary>
        /// Moves and resizes the canvas and restacks every child, hidden ones included, without
        /// touching the children's alphaMultiplier. The region target is exactly the given
        /// rectangle, whatever content size headPosition reaches.
        /// </summary>
        public override void reposition(int posX, int posY, int width, int height)
        {
            this.posX = posX;
            this.posY = posY;
            this.width = width;
            this.height = height;
            headPosition = 0;
            foreach (var element in elementList)
            {
                SortType type = sortType;
                switch (type)
                {
                    case SortType.vertical:
                        element.reposition(posX + element.offsetX, posY + element.offsetY + headPosition, false);
                        headPosition += (element.height + element.offsetY);
                        break;

                    case SortType.horizontal:
                        element.reposition(posX + element.offsetX + headPosition, posY + element.offsetY, false);
                        headPosition += (element.width + element.offsetX);
                        break;

                    case SortType.none:
                        element.reposition(posX + element.offsetX, posY + element.offsetY, false);
                        break;
                }
            }
            // The new target comes from the arguments, so a caller can shrink the canvas below its
            // content.
            originRegion = region;
            targetRegion = new Rectangle(posX, posY, width, height);
            elapsedRegion = 0;
            animateRegion = true;
        }

        /// <summary>
        /// Acts only on a real change, which avoids a needless relayout and a new region target.
        /// elementId indexes elementList in insertion order; an index outside the list makes
        /// ElementAt throw ArgumentOutOfRangeException. The relayout is reposition(true), so the
        /// region target follows the new content size.
        /// </summary>
        public override void setVisibility(int elementId, bool visibility)
        {
            if (elementList.ElementAt(elementId).isVisible != visibility)
            {
                elementList.ElementAt(elementId).isVisible = visibility;
                reposition(true);
            }
        }

        /// <summary>
        /// Same change check, but repositionInstant moves the children at once through setPosition
        /// and leaves the canvas region and its region animation fields alone.
        /// </summary>
        public override void setVisibilityInstant(int elementId, bool visibility)
        {
            if (elementList.ElementAt(elementId).isVisible != visibility)
            {
                elementList.ElementAt(elementId).isVisible = visibility;
                repositionInstant();
            }
        }

        /// <summary>
        /// Same stacking as reposition(true) over the visible children, but each child is placed
        /// with setPosition instead of reposition, and no region target is set.
        /// </summary>
        public override void repositionInstant()
        {
            headPosition = 0;

            SortType type = sortType;
            foreach (var element in elementList)
            {
                if (element.isVisible)
                {
                    // Copied before the switch, so it applies in every matched mode.
                    element.alphaMultiplier = alphaMultiplier;
                    switch (type)
                    {
                        case SortType.vertical:
                            element.setPosition(posX + element.offsetX, posY + element.offsetY + headPosition);
                            headPosition += (element.height + element.offsetY);
                            break;

                        case SortType.horizontal:
                            element.setPosition(posX + element.offsetX + headPosition, posY + element.offsetY);
                            headPosition += (element.width + element.offsetX);
                            break;

                        case SortType.none:
                            element.setPosition(posX + element.offsetX, posY + element.offsetY);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same change check as setVisibility, but the relayout goes through the private
        /// repositionFade, which marks a newly shown child to fade and sets no region target.
        /// </summary>
        public override void setVisibilityFade(int elementId, bool visibility)
        {
            if (elementList.ElementAt(elementId).isVisible != visibility)
            {
                elementList.ElementAt(elementId).isVisible = visibility;
                repositionFade(elementId, visibility);
            }
        }

        /// <summary>
        /// Changes the canvas's own visibility. repositionFade(bool) then starts a fade from zero
        /// alpha when the canvas is shown. When it is hidden, Draw skips the canvas at once because
        /// it checks isVisible first.
        /// </summary>
        public override void setVisibilityFadeSelf(bool visibility)
        {
            if (isVisible != visibility)
            {
                isVisible = visibility;
                repositionFade(visibility);
            }
        }

        /// <summary>
        /// Flips the child's visibility with no change check, so each call relayouts and sets a new
        /// region target.
        /// </summary>
        public override void setVisibility(int elementId)
        {
            // Read and written through ElementAt, so an out-of-range elementId throws before
            // anything changes.
            elementList.ElementAt(elementId).isVisible = !elementList.ElementAt(elementId).isVisible;
            reposition(true);
        }

        /// <summary>
        /// Runs once per frame. moveRegion is called with elapsed first, interpolateAlpha runs only
        /// while animateAlpha is set, and then every child gets this canvas's alphaMultiplier
        /// before its own update. Children are updated even while the canvas is hidden, since
        /// isVisible is not checked here.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            moveRegion(elapsed);
            if (animateAlpha)
            {
                interpolateAlpha(elapsed);
            }
            foreach (var element in elementList)
            {
                // Set before element.update, so the child works with this frame's alpha, and a
                // nested canvas passes the same value further down.
                element.alphaMultiplier = alphaMultiplier;
                element.update(elapsed, mousePos, mouseState);
            }
        }

        /// <summary>
        /// Accepts input only when alphaMultiplier is exactly 1, so a canvas that is still fading
        /// ignores the mouse and keeps its previous mouseOver value. When the canvas is visible and
        /// the mouse is over it, mouseOver is set and the check goes to each child whose region
        /// contains the mouse. Otherwise mouseOver becomes false.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (alphaMultiplier == 1)
                if (region.Intersects(mousePos) && isVisible)
                {
                    mouseOver = true;
                    foreach (var element in elementList)
                    {
                        if (mouseClick == MouseAction.leftClick)
                        {
                            // A left click anywhere in the canvas clears focus on every child,
                            // including children the mouse is not over. The child under the mouse
                            // then runs its own mouseCheck after the clear.
                            element.hasFocus = false;
                        }
                        // A child receives input only when the mouse is inside both the canvas
                        // region and the child's own region.
                        if (element.region.Intersects(mousePos))
                            element.mouseCheck(mousePos, mouseClick);
                    }
                }
                else
                    mouseOver = false;
        }

        /// <summary>
        /// Draws nothing, children included, while isVisible is false. The background alpha is
        /// scaled only while the canvas is fading, and the children are drawn after the background,
        /// in insertion order.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                if (alphaMultiplier < 1)
                {
                    // Color is a struct, so this is a copy and baseColor itself stays unchanged.
                    Color alpha = baseColor;
                    // Example: the default alpha of 15 with alphaMultiplier 0.5 gives (byte)7.5,
                    // which is 7.
                    alpha.A = (byte)(alpha.A * alphaMultiplier);
                    spriteBatch.Draw(textureBase, region, sourceRectangle, alpha);
                }
                else
                    spriteBatch.Draw(textureBase, region, sourceRectangle, baseColor);
                // Each child decides for itself whether to draw, since this loop does not check
                // its visibility.
                foreach (var element in elementList)
                {
                    element.Draw(spriteBatch);
                }
            }
        }
    }
}
