/*
 * Tests of the FabricGUI toolbox and controls, using a monospaced SpriteFont built in code. Layout
 * tests check where canvases place added controls, input tests feed characters and mouse actions
 * directly, and one test draws several controls into an off-screen target and reads back pixels.
 * Private state is reached by reflection where no public member exposes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FabricGUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

public class FabricGUITests
{
    static SpriteFont MonoFont(Texture2D texture = null)
    {
        // The font covers characters 32 to 126, 95 in all. Each glyph has a 10×10 rectangle, no
        // cropping, and kerning (0, 10, 0), which means no bearings and a 10-pixel advance, with
        // 12-pixel line spacing, so a string of n characters measures 10n wide.
        var characters = Enumerable.Range(32, 95).Select(x => (char)x).ToList();
        return new SpriteFont(texture, characters.Select(x => new Rectangle(0, 0, 10, 10)).ToList(), characters.Select(x => Rectangle.Empty).ToList(),
            characters, 12, 0, characters.Select(x => new Vector3(0, 10, 0)).ToList(), ' ');
    }

    [Fact]
    public void ToolBoxAnimatesWithinItsBounds()
    {
        var origin = new Rectangle(0, 0, 10, 10);
        var target = new Rectangle(100, 50, 30, 10);
        // Halfway between the rectangles, X 0→100 gives 50, Y 0→50 gives 25 and width 10→30 gives
        // 20; phases 2 and −1 clamp to the target and the origin.
        Assert.Equal(new Rectangle(50, 25, 20, 10), ToolBox.lerpRectangle(origin, target, 0.5f));
        Assert.Equal(target, ToolBox.lerpRectangle(origin, target, 2f));
        Assert.Equal(origin, ToolBox.lerpRectangle(origin, target, -1f));

        Assert.Equal(5f, ToolBox.easeInEaseOut(0, 10, 0.5f), 3);
        Assert.Equal(10f, ToolBox.easeInEaseOut(0, 10, 3f), 3);
        // sinHill peaks at phase 0.5, where sin(π/2) = 1 gives high.
        Assert.Equal(0.95f, ToolBox.sinHill(0.5f, 0.95f, 0.5f), 3);

        var color = new Color(0, 0, 0, 100);
        // 100 + 400 × 0.1 = 140, which is the upper bound.
        ToolBox.AnimateAlpha(ref color, 80, 140, true, 0.1f, 400);
        Assert.Equal(140, color.A);
        // 140 − 200 × 0.1 = 120.
        ToolBox.AnimateAlpha(ref color, 80, 140, false, 0.1f, 200);
        Assert.Equal(120, color.A);
        // 120 − 200 × 1 = −80, which is clamped to the lower bound 80.
        ToolBox.AnimateAlpha(ref color, 80, 140, false, 1f, 200);
        Assert.Equal(80, color.A);
    }

    [Fact]
    public void WrapTextBreaksAtSpacesSoEachLineFits()
    {
        var font = MonoFont();
        // At 10 pixels per character and width 65, "aaa bb" measures 60 and fits, "aaa bb cccc"
        // would measure 110, and "cccc dd" would measure 70, so the text wraps into three lines.
        Assert.Equal("aaa bb\ncccc\ndd", ToolBox.WrapText(font, "aaa bb cccc dd", 65));

        // Width 85 minus two borders of 10 is again 65, so the lines are the same, and the third
        // offset is (border 10, 2 × line spacing 12 = 24).
        DynamicText text = ToolBox.WrapDynamicText(font, "aaa bb cccc dd", 85, 10, 0.5f);
        Assert.Equal(new List<string> { "aaa bb", "cccc", "dd" }, text.textLines);
        Assert.Equal(new Vector2(10, 24), text.offsets[2]);
        // With lineDuration 0.5 the timers are 0, −0.5 and −1, so each later line starts later.
        Assert.True(text.timers[0] > text.timers[1] && text.timers[1] > text.timers[2]);
    }

    [Fact]
    public void ControlsAddedToAVerticalCanvasStackAndTakeClicks()
    {
        var font = MonoFont();
        var clicked = new List<string>();
        var canvas = new Canvas("Base", null, 10, 20, 0, 0, 300, 400, SortType.vertical);
        var textBox = canvas.AddTextBox("news line one two", font, 5, 2, 100, 30, Color.White, VerticalAlignment.top, 0, 0.5f, 4, 0.5f);
        var staticText = canvas.AddTextBoxStatic("static text", font, 5, 2, 100, 30, Color.White, VerticalAlignment.center, 0, 4);
        var highlight = canvas.AddHighlightButton("Highlight", null, 5, 2, 100, 40, x => clicked.Add(x.name), Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, Color.White, Color.White);
        var advanced = canvas.AddAdvancedButton("Advanced", null, Rectangle.Empty, Rectangle.Empty, 5, 2, 100, 40, x => clicked.Add(x.name), font, Color.White);
        canvas.addSlider("Slider", null, null, 5, 2, 100, 20, 0, 10, x => clicked.Add(x.name), font);
        canvas.AddImage("Image", null, 5, 2, 100, 20, Color.White);

        // Each Y is the previous Y plus the previous height plus the 2-pixel offset: 20 + 2 = 22,
        // 22 + 30 + 2 = 54, 54 + 30 + 2 = 86, 86 + 40 + 2 = 128, 128 + 40 + 2 = 170, and 170 + 20
        // + 2 = 192; every X is 10 + 5.
        Assert.Equal(new[] { 22, 54, 86, 128, 170, 192 }, canvas.elementList.Select(x => x.region.Y).ToArray());
        Assert.All(canvas.elementList, x => Assert.Equal(15, x.region.X));

        // leftbuttondown has the same value as leftClick. Y 100 lies in the highlight button (86
        // to 126) and Y 140 in the advanced button (128 to 168). After the press, the hover and
        // the update, only the highlight button has fired; the later leftClick fires the advanced
        // button.
        canvas.mouseCheck(new Rectangle(50, 100, 1, 1), MouseAction.leftbuttondown);
        canvas.mouseCheck(new Rectangle(50, 140, 1, 1), MouseAction.hover);
        canvas.update(0.1f, new Rectangle(50, 140, 1, 1), MouseAction.hover);
        Assert.Equal(new[] { "Highlight" }, clicked);
        canvas.mouseCheck(new Rectangle(50, 140, 1, 1), MouseAction.leftClick);
        Assert.Equal(new[] { "Highlight", "Advanced" }, clicked);
    }

    [Fact]
    public void HorizontalAndUnsortedCanvasesPlaceControlsByTheirOffsets()
    {
        var font = MonoFont();
        var row = new Canvas("Row", null, 10, 20, 0, 0, 600, 100, SortType.horizontal);
        row.AddCanvas("Canvas", null, 5, 2, 30, 40, SortType.none);
        var stack = row.AddStackCanvas("Stack", null, 5, 2, 30, 40, SortType.vertical);
        row.AddSelectorCanvas("Selector", null, 5, 2, 30, 40, SortType.vertical);
        row.AddScrollCanvas("Scroll", null, 5, 2, 30, 40, SortType.vertical);
        row.AddCanvas("Coloured", null, 5, 2, 30, 40, SortType.none, Color.White);
        row.AddCanvas("Sourced", null, 5, 2, 30, 40, SortType.none, Color.White, Rectangle.Empty);
        Assert.IsType<StackCanvas>(stack);
        // Horizontal sorting steps X by width plus offset: 15, then 15 + 30 + 5 = 50, then 35 more
        // for each further control.
        Assert.Equal(new[] { 15, 50, 85, 120, 155, 190 }, row.elementList.Select(x => x.region.X).ToArray());

        var free = new Canvas("Free", null, 10, 20, 0, 0, 300, 400, SortType.none);
        free.AddCheckBox("Check", null, null, 5, 2, 20, 20, null);
        free.AddCheckBox("Labelled", null, null, 5, 2, 100, 20, null, font, Color.White);
        free.AddCheckBoxAdv("Adv", null, null, 5, 2, 20, 20, null, font, Color.White);
        free.AddCheckBoxAdv("Plain", null, 5, 2, 20, 20, null, Color.White);
        free.AddCheckBoxAdv("On", "Off", null, null, 5, 2, 20, 20, null, font, Color.White);
        free.AddCheckBoxAdv("Basic", null, 5, 2, 20, 20, null, font, Color.White);
        free.AddTextBoxStatic("static text", font, 5, 2, 100, 30, Color.White, VerticalAlignment.top, 0, 4);
        free.addSlider("Slider", null, null, 5, 2, 100, 20, 0, 10, null, font);
        free.addSlider("Initial", null, null, 5, 2, 100, 20, 0, 10, null, font, 5);
        free.addSlider("Recommended", null, null, 5, 2, 100, 20, 0, 10, null, font, 5, 2);
        free.AddProgressBar("Progress", null, null, 5, 2, 100, 20, font, 100, Color.White);
        // With SortType.none every control stays at its own offset from the canvas, (10 + 5, 20 +
        // 2).
        Assert.Equal(11, free.elementList.Count);
        Assert.All(free.elementList, x => Assert.Equal(new Point(15, 22), x.region.Location));
    }

    [Fact]
    public void HorizontalScrollCanvasScrollsItsElementsSideways()
    {
        var scroll = new ScrollCanvas("Scroll", null, 0, 0, 0, 0, 100, 50, SortType.horizontal);
        // On a horizontal scroll canvas the slider is expected to span the canvas width of 100,
        // and the first argument, 6, sets both the slider height and the handle height.
        scroll.SetSlider(6, 40);
        Assert.Equal((100, 6, 6), (scroll.sliderWidth, scroll.sliderHeight, scroll.handleHeight));
        for (int i = 0; i < 3; i++)
            scroll.scheduleAdd(new BasicButton("Button", null, 0, 0, 0, 0, 60, 20, null));
        scroll.update(1, Rectangle.Empty, MouseAction.hover);
        Assert.Equal(new[] { 0, 60, 120 }, scroll.elementList.Select(x => x.posX).ToArray());

        // Y 46 lies in the bottom 6 pixels of the 50-pixel-high canvas. Dragging the handle from X
        // 1 to X 100 moves every element left by 80, which matches the overflow 3 × 60 − 100 = 80.
        scroll.mouseCheck(new Rectangle(1, 46, 1, 1), MouseAction.leftDrag);
        scroll.update(1, new Rectangle(100, 46, 1, 1), MouseAction.leftDrag);
        Assert.Equal(new[] { -80, -20, 40 }, scroll.elementList.Select(x => x.posX).ToArray());
    }

    [Fact]
    public void TextBoxGivesNewTextTheLineTimersOfItsFirst()
    {
        var textBox = new Canvas("Base", null, 0, 0, 0, 0, 300, 400, SortType.vertical).AddTextBox("aaa bb cccc dd", MonoFont(), 0, 0, 85, 30, Color.White, VerticalAlignment.top, 0, 0, 10, 0.5f);
        // The wrapped text is held in a private field named wrapedText, so reflection reads it.
        // Calling SetText again with the same text must keep the existing line timers.
        var wrapped = textBox.GetType().GetField("wrapedText", BindingFlags.NonPublic | BindingFlags.Instance);
        var timers = ((DynamicText)wrapped.GetValue(textBox)).timers.ToArray();
        textBox.GetType().GetMethod("SetText").Invoke(textBox, new object[] { "aaa bb cccc dd" });
        Assert.Equal(timers, ((DynamicText)wrapped.GetValue(textBox)).timers);
    }

    [Fact]
    public void ControlsDrawTheirLabelsFillDisabledAndFadingLooksInPlace()
    {
        // Running a Game with a GraphicsDeviceManager for one frame creates the GraphicsDevice
        // that the textures and render target need.
        using var game = new Game();
        new GraphicsDeviceManager(game);
        game.RunOneFrame();
        Texture2D Plain(Color color, int size)
        {
            var texture = new Texture2D(game.GraphicsDevice, size, size);
            texture.SetData(Enumerable.Repeat(color, size * size).ToArray());
            return texture;
        }
        // Both static textures are set to one plain white 64×64 texture, and the font draws from
        // it as well.
        Assets.white = Assets.progressSheet = Plain(Color.White, 64);
        var font = MonoFont(Assets.white);
        var sheet = Plain(Color.Red, 2);

        var elements = new GuiElement[]
        {
            new ProgressBar("P", null, 200, 0, 0, 0, 100, 20, font, 100, Color.Lime),
            new DownloadBar("P", null, 200, 30, 0, 0, 100, 20, font, 100, Color.Lime),
            new BasicButton("", Assets.white, 0, 30, 0, 0, 20, 20, null, Color.White),
            new CheckBoxAdv("", Assets.white, Plain(Color.Black, 2), 30, 30, 0, 0, 20, 20, null, null, Color.White) { state = true },
            new HighlightButton("", sheet, 60, 30, 0, 0, 20, 20, null, Rectangle.Empty, Rectangle.Empty, new Rectangle(0, 0, 1, 1), Color.White, Color.White) { alphaMultiplier = 0.5f, hasIcon = false, hasProgress = false },
            new CheckBoxR2("", Assets.white, Assets.white, 0, 0, 0, 0, 40, 20, null) { state = true }
        };
        elements[2].Disable();
        elements[5].reposition(90, 30, false);
        elements[5].update(10, Rectangle.Empty, MouseAction.hover);

        var target = new RenderTarget2D(game.GraphicsDevice, 320, 60);
        var spriteBatch = new SpriteBatch(game.GraphicsDevice);
        game.GraphicsDevice.SetRenderTarget(target);
        game.GraphicsDevice.Clear(Color.Black);
        spriteBatch.Begin();
        foreach (var element in elements)
            element.Draw(spriteBatch);
        spriteBatch.End();
        game.GraphicsDevice.SetRenderTarget(null);
        var pixels = new Color[320 * 60];
        target.GetData(pixels);
        // Pixels are read row-major, so index = y × 320 + x.
        Color Pixel(int x, int y) => pixels[y * 320 + x];

        // At value 100 both bars are lime across their 100-pixel width: x 214 and 265 fall within
        // 200 to 300, and rows 8 and 38 fall within each bar's 20-pixel height.
        Assert.Equal(Color.Lime, Pixel(214, 8));
        Assert.Equal(Color.Lime, Pixel(265, 8));
        Assert.Equal(Color.Lime, Pixel(214, 38));
        Assert.Equal(Color.Lime, Pixel(265, 38));
        // (10, 40) is inside the disabled button at x 0 to 20, (40, 40) is inside the checked
        // CheckBoxAdv at 30 to 50, (70, 40) is inside the half-alpha highlight button at 60 to 80
        // that uses the red sheet, and (95, 40) is inside the CheckBoxR2 moved to x 90.
        Assert.Equal(167, Pixel(10, 40).R);
        Assert.True(Pixel(40, 40).R < 196);
        Assert.True(Pixel(70, 40).R > 100);
        Assert.Equal(new Color(167, 216, 220), Pixel(95, 40));
    }

    [Fact]
    public void AlphaNumericInputFieldTakesLettersDigitsSpaceUnderscoreDashAndBackspace()
    {
        // AlphaNumeric has the same value as chars. '@', '!' and tab are dropped, while letters,
        // digits, space, underscore and dash are kept.
        var field = new InputField("Enter login", null, 0, 0, 0, 0, 100, 20, null, null, Color.White, TextInputType.AlphaNumeric);
        field.ClickResponse();
        foreach (char character in "pl@y_er 1-!\t")
            field.InputCharacter(character);
        Assert.Equal("ply_er 1-", field.inputFieldValue);
        // Each backspace removes the last character, so "ply_er 1-" loses '-' and then '1'.
        field.InputCharacter('\b');
        field.InputCharacter('\b');
        Assert.Equal("ply_er ", field.inputFieldValue);

        // The digits field takes input without a ClickResponse call first, and it keeps only the
        // digits.
        var digits = new InputField("", null, 0, 0, 0, 0, 100, 20, null, null, Color.White, TextInputType.digits);
        foreach (char character in "a1b2")
            digits.InputCharacter(character);
        Assert.Equal("12", digits.inputFieldValue);
    }
}
