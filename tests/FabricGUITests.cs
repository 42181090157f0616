using System.Collections.Generic;
using System.Linq;
using FabricGUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

public class FabricGUITests
{
    static SpriteFont MonoFont()
    {
        var characters = Enumerable.Range(32, 95).Select(x => (char)x).ToList();
        return new SpriteFont(null, characters.Select(x => new Rectangle(0, 0, 10, 10)).ToList(), characters.Select(x => Rectangle.Empty).ToList(),
            characters, 12, 0, characters.Select(x => new Vector3(0, 10, 0)).ToList(), ' ');
    }

    [Fact]
    public void ToolBoxAnimatesWithinItsBounds()
    {
        var origin = new Rectangle(0, 0, 10, 10);
        var target = new Rectangle(100, 50, 30, 10);
        Assert.Equal(new Rectangle(50, 25, 20, 10), ToolBox.lerpRectangle(origin, target, 0.5f));
        Assert.Equal(target, ToolBox.lerpRectangle(origin, target, 2f));
        Assert.Equal(origin, ToolBox.lerpRectangle(origin, target, -1f));

        Assert.Equal(5f, ToolBox.easeInEaseOut(0, 10, 0.5f), 3);
        Assert.Equal(10f, ToolBox.easeInEaseOut(0, 10, 3f), 3);
        Assert.Equal(0.95f, ToolBox.sinHill(0.5f, 0.95f, 0.5f), 3);

        var color = new Color(0, 0, 0, 100);
        ToolBox.AnimateAlpha(ref color, 80, 140, true, 0.1f, 400);
        Assert.Equal(140, color.A);
        ToolBox.AnimateAlpha(ref color, 80, 140, false, 0.1f, 200);
        Assert.Equal(120, color.A);
        ToolBox.AnimateAlpha(ref color, 80, 140, false, 1f, 200);
        Assert.Equal(80, color.A);
    }

    [Fact]
    public void WrapTextBreaksAtSpacesSoEachLineFits()
    {
        var font = MonoFont();
        Assert.Equal("aaa bb\ncccc\ndd", ToolBox.WrapText(font, "aaa bb cccc dd", 65));

        DynamicText text = ToolBox.WrapDynamicText(font, "aaa bb cccc dd", 85, 10, 0.5f);
        Assert.Equal(new List<string> { "aaa bb", "cccc", "dd" }, text.textLines);
        Assert.Equal(new Vector2(10, 24), text.offsets[2]);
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

        Assert.Equal(new[] { 22, 54, 86, 128, 170, 192 }, canvas.elementList.Select(x => x.region.Y).ToArray());
        Assert.All(canvas.elementList, x => Assert.Equal(15, x.region.X));

        canvas.mouseCheck(new Rectangle(50, 100, 1, 1), MouseAction.leftbuttondown);
        canvas.mouseCheck(new Rectangle(50, 140, 1, 1), MouseAction.hover);
        canvas.update(0.1f, new Rectangle(50, 140, 1, 1), MouseAction.hover);
        Assert.Equal(new[] { "Highlight" }, clicked);
        canvas.mouseCheck(new Rectangle(50, 140, 1, 1), MouseAction.leftClick);
        Assert.Equal(new[] { "Highlight", "Advanced" }, clicked);
    }

    [Fact]
    public void AlphaNumericInputFieldTakesLettersDigitsSpaceUnderscoreDashAndBackspace()
    {
        var field = new InputField("Enter login", null, 0, 0, 0, 0, 100, 20, null, null, Color.White, TextInputType.AlphaNumeric);
        field.ClickResponse();
        foreach (char character in "pl@y_er 1-!\t")
            field.InputCharacter(character);
        Assert.Equal("ply_er 1-", field.inputFieldValue);
        field.InputCharacter('\b');
        field.InputCharacter('\b');
        Assert.Equal("ply_er ", field.inputFieldValue);

        var digits = new InputField("", null, 0, 0, 0, 0, 100, 20, null, null, Color.White, TextInputType.digits);
        foreach (char character in "a1b2")
            digits.InputCharacter(character);
        Assert.Equal("12", digits.inputFieldValue);
    }
}
