/*
 * Checks Helper's standalone routines. These are colour to hex text and back, the trailing number
 * of a key with its zero padding, recognising and unquoting multi-line clipboard values, and
 * finding script files that mention a key. The script test builds a temporary folder tree and
 * moves the current directory into it, restoring the old directory and deleting the tree in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Localization_Editor;
using Xunit;

public class HelperTests
{
    [Fact]
    public void ColoursSurviveTheirHexText()
    {
        // Each status colour and its _SELECTED variant must survive ToHex then ToColor unchanged.
        Color[] Colors = { Helper.COLOR_LORVOZA, Helper.COLOR_GDD, Helper.COLOR_INACTIVE, Helper.COLOR_PH, Helper.COLOR_CLEAR, Helper.COLOR_BLACK, Helper.COLOR_REMOVE,
            Helper.COLOR_LORVOZA_SELECTED, Helper.COLOR_GDD_SELECTED, Helper.COLOR_INACTIVE_SELECTED, Helper.COLOR_PH_SELECTED, Helper.COLOR_CLEAR_SELECTED, Helper.COLOR_BLACK_SELECTED };
        foreach (Color Color in Colors)
        {
            Assert.True(Helper.ToColor(Helper.ToHex(Color)) == Color);
        }
        // Empty hex text reads as COLOR_CLEAR.
        Assert.True(Helper.ToColor("") == Helper.COLOR_CLEAR);
        // The selected shade scales each channel by 0.7, truncated, at full opacity.
        Assert.Equal(Color.FromArgb(255, (int)(Helper.COLOR_PH.R * 0.7), (int)(Helper.COLOR_PH.G * 0.7), (int)(Helper.COLOR_PH.B * 0.7)), Helper.COLOR_PH_SELECTED);
    }

    [Fact]
    public void NumberPartWithAndWithoutLeadingZero()
    {
        int Digits = 0;
        bool AddZero = false;
        // KEY_07 gives 7 with two digits and AddZero set for the leading zero. KEY_12 gives 12
        // with no padding. A key without digits returns -1 and resets Digits to 0.
        Assert.Equal(7, Helper.GetNumberPartOfString("KEY_07", ref Digits, ref AddZero));
        Assert.Equal(2, Digits);
        Assert.True(AddZero);
        Assert.Equal(12, Helper.GetNumberPartOfString("KEY_12", ref Digits, ref AddZero));
        Assert.False(AddZero);
        Assert.Equal(-1, Helper.GetNumberPartOfString("KEY", ref Digits, ref AddZero));
        Assert.Equal(0, Digits);
    }

    [Fact]
    public void QuotedMultiLineValuesAreReadBack()
    {
        // An opening quote after the tab with no closing quote on the line starts a multi-line
        // value. Doubled quotes do not end it; a lone closing quote does, and a fully quoted
        // one-line value is not multi-line.
        string Copied = "KEY\t\"Say \"\"hi\"\"";
        Assert.True(Helper.IsStartOfMultieline(Copied));
        Assert.False(Helper.IsEndOfMultieline("and \"\"more\"\""));
        Assert.True(Helper.IsEndOfMultieline("twice\""));
        Assert.False(Helper.IsStartOfMultieline("KEY\t\"quoted\""));
        // A multi-line value loses its outer quotes and doubling, but a one-line quoted value is
        // returned unchanged.
        Assert.Equal("Say \"hi\"\ntwice", Helper.DealWithQuates("\"Say \"\"hi\"\"\ntwice\""));
        Assert.Equal("\"quoted\"", Helper.DealWithQuates("\"quoted\""));
    }

    [Fact]
    public void FindScriptListsFilesHoldingTheKey()
    {
        string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The working directory is three levels below Root, yet FindScript still reaches
        // Root/data/scripts. Only menu.lua holds MENU_START, and an empty key finds nothing.
        string Working = Path.Combine(Root, "a", "b", "c");
        Directory.CreateDirectory(Working);
        Directory.CreateDirectory(Path.Combine(Root, "data", "scripts"));
        File.WriteAllText(Path.Combine(Root, "data", "scripts", "menu.lua"), "show(\"MENU_START\")");
        File.WriteAllText(Path.Combine(Root, "data", "other.lua"), "show(\"MENU_QUIT\")");
        string Previous = Directory.GetCurrentDirectory();
        try
        {
            Directory.SetCurrentDirectory(Working);
            List<string> Paths = Helper.FindScript("MENU_START");
            Assert.Equal(new[] { Path.Combine(Root, "data", "scripts", "menu.lua") }, Paths);
            Assert.Empty(Helper.FindScript(""));
        }
        finally
        {
            Directory.SetCurrentDirectory(Previous);
            Directory.Delete(Root, true);
        }
    }
}
