/*
 * A single-line text box that keeps a string, filters each typed character by its TextInputType
 * rule, and draws the text centred in its region. While the box has focus, a pulsing caret bar is
 * drawn just right of the text. Until the first left click the box shows its own name as a
 * placeholder; that click empties it and clears suppressHidden, so asterisk masking can start.
 * Every change to the text re-measures it and recomputes textPosition and the caret's X, and
 * moveRegion repeats that layout during animated moves. update reads mouseOver and then clears it,
 * so hover effects need a mouseCheck before each update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Text.RegularExpressions;

namespace FabricGUI
{
    public class InputField: GuiElement
    {
        /// <summary>
        /// Called on a left click and on a shift-left click over the visible field; null means no
        /// callback.
        /// </summary>
        public delegate void ClickEvent(GuiElement sender);
        public ClickEvent clickEvent;
        /// <summary>
        /// Called on every mouseCheck in which the pointer overlaps the visible field, whatever the
        /// click state.
        /// </summary>
        public delegate void MouseOverEvent(GuiElement sender);
        public MouseOverEvent mouseOverEvent;

        /// <summary>
        /// Bounds for the background alpha animation; the constructor sets them to 80 and 140.
        /// </summary>
        public byte lowAlpha;
        public byte highAlpha;

        Color fontColor;
        /// <summary>
        /// Recomputed each update as a blend from previewBaseColor toward white, weighted by phase.
        /// </summary>
        Color previewColor;
        Color previewBaseColor;
        /// <summary>
        /// Caret colour; it starts equal to baseColor and only its alpha is pulsed while focused.
        /// </summary>
        Color headColor;

        /// <summary>
        /// Height of the digit string "123456789" in the font; it sets the caret's height and
        /// vertical centring.
        /// </summary>
        float fontHeight = 10;
        /// <summary>
        /// When true and suppressHidden is false, the text is measured and drawn as one asterisk
        /// per character.
        /// </summary>
        public bool isHidden = false;
        /// <summary>
        /// Starts true so the placeholder name shows unmasked; ClickResponse clears it when the
        /// placeholder is removed.
        /// </summary>
        public bool suppressHidden = true;

        Texture2D blankTexture;
        Texture2D textureBase;

        /// <summary>
        /// Caret rectangle: 2 px wide, fontHeight + 2 tall, placed 2 px past the right end of the
        /// centred text.
        /// </summary>
        Rectangle headRegion;
        /// <summary>
        /// Seconds since focus was gained, driving the caret pulse; reset to 0 in every update
        /// without focus.
        /// </summary>
        float headElapsed;
        Vector2 textSize;
        string _inputFieldValue;
        Vector2 textPosition;
        /// <summary>
        /// Preview highlight weight, kept in 0..1 by update.
        /// </summary>
        float phase;

        TextInputType inputType;
        SpriteFont font;

        /// <summary>
        /// Assigning through this property re-centres the text; InputCharacter writes the backing
        /// field directly and does its own layout.
        /// </summary>
        public override string inputFieldValue
        {
            get { return _inputFieldValue; }
            set { _inputFieldValue = value;
                refreshTextPos(); }
        }
        /// <summary>
        /// Starts with the name as the field's value, so the name serves as the placeholder until
        /// ClickResponse clears it.
        /// </summary>
        public InputField(string name, Texture2D textureBase, int posX, int posY, int offsetX, int offsetY, int width, int height,
           ClickEvent method, SpriteFont font, Color fontColor, TextInputType inputType)
        {
            this.name = name;
            this.textureBase = textureBase;
            this.width = width;
            this.height = height;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.clickEvent = method;
            this.inputType = inputType;
            baseColor = new Color(124, 162, 167, 110);
            headColor = baseColor;

            this.posX = posX;
            this.posY = posY;
            
            this.font = font;
            this.fontColor = fontColor;
            this._inputFieldValue = name;

            // If the font cannot measure the string, a size of half the region plus 4 px is used
            // so layout can still proceed.
            try
            {
                textSize = font.MeasureString(_inputFieldValue);
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }

            textPosition = new Vector2((float)Math.Round(region.X + (region.Width / 2 - textSize.X / 2)), (float)Math.Round(region.Y + (region.Height / 2 - textSize.Y / 2)));
            
            try
            {
                // Nine digits give a line height that does not depend on the current text, so the
                // caret keeps a steady size.
                fontHeight = font.MeasureString("123456789").Y;
            }
            catch
            {
                fontHeight = region.Height / 2 - 4;
            }

            region = new Rectangle(posX, posY, width, height);

            // Example: width 200 and text 60 wide give caret X = posX + 100 + 30 + 2 = posX + 132;
            // Y is centred on fontHeight.
            headRegion = new Rectangle(posX + (int)(region.Width / 2 + textSize.X / 2 + 2), 
                posY + (int)(region.Height / 2 - fontHeight / 2), 2, (int)fontHeight + 2);
            highAlpha = 140;
            lowAlpha = 80;
            // Recomputes textSize, textPosition and the caret X from the region assigned above.
            refreshTextPos();
            blankTexture = Assets.white;
        }

        /// <summary>
        /// Only starts a move from the current region toward the new position; moveRegion performs
        /// it over later updates.
        /// </summary>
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
        /// Fades the background alpha between lowAlpha and highAlpha depending on hover, then
        /// advances the preview blend, caret pulse and region move.
        /// </summary>
        public override void update(float elapsed, Rectangle mousePos, MouseAction mouseState)
        {
            //animate color
            ToolBox.AnimateAlpha(ref baseColor, lowAlpha, highAlpha, mouseOver, elapsed, 400);
            
            // The highlight rises at 2 per second (full in 0.5 s) and falls at 1.2 per second
            // (about 0.83 s to clear).
            if (mouseOver && isPreviewing)
                phase += elapsed * 2;
            else
                phase -= elapsed * 1.2f;

            phase = MathHelper.Clamp(phase, 0, 1);

            previewColor = Color.Lerp(previewBaseColor, Color.White, phase);

            if (hasFocus)
            {
                headElapsed += elapsed;
                // sin(t·5)·0.5 + 0.5 spans 0..1, so the caret alpha swings between 0 and 240 about
                // every 1.26 s.
                headColor.A = (byte)((Math.Sin(headElapsed * 5) * 0.5 + 0.5) * 240);
            }
            else
            {
                headElapsed = 0;
            }

            moveRegion(elapsed);

            // Cleared so hover lasts only until the next mouseCheck sets it again.
            mouseOver = false;
        }

        /// <summary>
        /// Interpolates region from originRegion to targetRegion and re-lays out the text and caret
        /// at each step.
        /// </summary>
        public override void moveRegion(float elapsed)
        {
            if (animateRegion)
            {
                elapsedRegion += elapsed;
                // Example: regionMoveDuration 0.3 and 0.15 s elapsed give phaseRegion 0.5, halfway
                // between the two rectangles.
                phaseRegion = elapsedRegion / regionMoveDuration;
                region = ToolBox.lerpRectangle(originRegion, targetRegion, phaseRegion);

                textPosition = new Vector2((float)Math.Round(region.X + (region.Width / 2 - textSize.X / 2)), (float)Math.Round(region.Y + (region.Height / 2 - textSize.Y / 2)));
                headRegion = new Rectangle(region.X + (int)(region.Width / 2 + textSize.X / 2 + 2), region.Y + (int)(region.Height / 2 - fontHeight / 2), 2, (int)fontHeight + 2);
                // Once the time is up, the region snaps exactly to the target, which absorbs any
                // overshoot of phaseRegion past 1.
                if (elapsedRegion >= regionMoveDuration)
                {
                    animateRegion = false;
                    region = targetRegion;
                    elapsedRegion = 0;
                }
            }
        }

        /// <summary>
        /// Measures the unmasked value, even when isHidden is set, and changes only the caret's X,
        /// keeping its Y and height.
        /// </summary>
        void refreshTextPos()
        {
            try
            {
                textSize = font.MeasureString(_inputFieldValue);
            }
            catch
            {
                textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
            }


            textPosition = new Vector2((float)Math.Round(region.X + (region.Width / 2 - textSize.X / 2)), (float)Math.Round(region.Y + (region.Height / 2 - textSize.Y / 2)));
            headRegion.X = region.X + (int)(region.Width / 2 + textSize.X / 2 + 2);
        }

        /// <summary>
        /// A left click fires the callback, takes focus and runs ClickResponse. A shift-left click
        /// fires only the callback. Focus is never cleared here; a containing ScrollCanvas clears
        /// it on left clicks.
        /// </summary>
        public override void mouseCheck(Rectangle mousePos, MouseAction mouseClick)
        {
            if (region.Intersects(mousePos) && isVisible)
            {
                mouseOver = true;

                switch (mouseClick)
                {
                    case MouseAction.leftClick:
                        if(clickEvent != null)
                        clickEvent(this);
                        hasFocus = true;
                        ClickResponse();
                        break;
                    case MouseAction.shiftLeftClick:
                        if (clickEvent != null)
                        clickEvent(this);
                        break;
                }

                if (mouseOverEvent != null)
                    mouseOverEvent(this);
            }
        }

        /// <summary>
        /// Any value equal to name, whether the placeholder or typed text, is emptied, and masking
        /// is enabled from then on.
        /// </summary>
        public void ClickResponse()
        {
            if (inputFieldValue == name)
            {
                inputFieldValue = "";
                suppressHidden = false;
            }
        }

        /// <summary>
        /// Applies a typed character while the field is visible; hasFocus is not checked here. In
        /// every mode a backspace removes the last character and does nothing on an empty value,
        /// and tab is never appended.
        /// </summary>
        public void InputCharacter(char character)
        {
            if (isVisible)
            {
                switch (inputType)
                {
                    // Accepts letters, digits, whitespace and Unicode punctuation; symbols such as
                    // '+' or '$' are neither punctuation nor letters and are dropped.
                    case TextInputType.textFull:
                        if (character != '\t' && (char.IsLetterOrDigit(character) || char.IsWhiteSpace(character) || char.IsPunctuation(character)))
                        {
                            this._inputFieldValue += character;
                        }
                        else
                        if (character == '\b')
                        {
                            if (this._inputFieldValue.Length > 0)
                            {
                                this._inputFieldValue = this._inputFieldValue.Substring(0, this._inputFieldValue.Length - 1);
                            }
                        }
                        break;
                    case TextInputType.digits:
                        if (character != '\t' && char.IsDigit(character))
                        {
                            this._inputFieldValue += character;
                        }
                        else
                        if (character == '\b')
                        {
                            if (this._inputFieldValue.Length > 0)
                            {
                                this._inputFieldValue = this._inputFieldValue.Substring(0, this._inputFieldValue.Length - 1);
                            }
                        }
                        break;
                    // Digits only, up to four of them, e.g. "1920"; a fifth digit is ignored.
                    case TextInputType.resolution:
                        if (character != '\t' && char.IsDigit(character) && this._inputFieldValue.Length < 4)
                        {
                            this._inputFieldValue += character;
                        }
                        else
                        if (character == '\b')
                        {
                            if (this._inputFieldValue.Length > 0)
                            {
                                this._inputFieldValue = this._inputFieldValue.Substring(0, this._inputFieldValue.Length - 1);
                            }
                        }
                        break;
                    // Letters, digits, whitespace, underscore and hyphen.
                    case TextInputType.chars:
                        if (character != '\t' && (char.IsLetterOrDigit(character) || char.IsWhiteSpace(character) || character == '_') || character == '-')
                        {
                            this._inputFieldValue += character;
                        }
                        else
                        if (character == '\b')
                        {
                            if (this._inputFieldValue.Length > 0)
                            {
                                this._inputFieldValue = this._inputFieldValue.Substring(0, this._inputFieldValue.Length - 1);
                            }
                        }
                        break;
                    // Appends everything except tab and the escape character (code 27).
                    case TextInputType.all:
                        if (character == '\b')
                        {
                            if (this._inputFieldValue.Length > 0)
                            {
                                this._inputFieldValue = this._inputFieldValue.Substring(0, this._inputFieldValue.Length - 1);
                            }
                        }
                        else if (character != '\t' && character != 27 && character >= 0)
                        {
                            this._inputFieldValue += character;
                        }
                        break;
                    case TextInputType.nonUTFchars:
                        if (character != '\t' && (char.IsLetterOrDigit(character) || char.IsWhiteSpace(character) || character == '_') || character == '-')
                        {
                            // The regex narrows the accepted set to ASCII letters, 0-9,
                            // underscore, whitespace and hyphen; for example, 'é' passes IsLetter
                            // but fails here.
                            if (Regex.IsMatch(character.ToString(), "[a-z0-9_\\s-]", RegexOptions.IgnoreCase))
                                this._inputFieldValue += character;
                        }
                        else
                         if (character == '\b')
                        {
                            if (this._inputFieldValue.Length > 0)
                            {
                                this._inputFieldValue = this._inputFieldValue.Substring(0, this._inputFieldValue.Length - 1);
                            }
                        }
                        break;
                    default:
                        break;
                }

                try
                {
                    // When masking is active, the asterisk string is measured so that layout
                    // matches what Draw shows.
                    if (!isHidden || suppressHidden)
                    {
                        textSize = font.MeasureString(_inputFieldValue);
                    }
                    else
                    {
                        string hiddenString = new string('*', _inputFieldValue.Length);
                        textSize = font.MeasureString(hiddenString);
                    }
                }
                catch
                {
                    textSize = new Vector2(region.Width / 2 + 4, region.Height / 2 + 4);
                }

                textPosition = new Vector2((float)Math.Round(region.X + (region.Width / 2 - textSize.X / 2)), (float)Math.Round(region.Y + (region.Height / 2 - textSize.Y / 2)));

                headRegion.X = region.X + (int)(region.Width / 2 + textSize.X / 2 + 2);
            }
        }

        /// <summary>
        /// Draws the background in baseColor, then the text or its asterisk mask, then the caret
        /// while focused.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (isVisible)
            {
                spriteBatch.Draw(textureBase, region, baseColor);

                if (_inputFieldValue != null)
                {
                    if (!isHidden || suppressHidden)
                    {
                        try
                        {
                            // If the font cannot draw one of the characters and throws, "Invalid
                            // char" is drawn instead.
                            spriteBatch.DrawString(font, this._inputFieldValue, textPosition, fontColor);
                        }
                        catch
                        {
                            spriteBatch.DrawString(font, "Invalid char", textPosition, fontColor);
                        }
                    }
                    else
                    {
                        string hiddenString = new string('*', _inputFieldValue.Length);
                        spriteBatch.DrawString(font, hiddenString, textPosition, fontColor);
                    }
                }

                if (hasFocus)
                    spriteBatch.Draw(textureBase, headRegion, headColor);
            }
        }
    }
}
