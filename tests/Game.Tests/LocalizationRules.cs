/*
 * Tests the CSV reader that feeds the localization sheets, and the SheetManager look-ups built on
 * it. Read gathers the rows the reader hands to its callback. The sheet tests first boot the
 * program so the sheets are loaded, then set English, and each look-up uses whatever
 * CurrentLanguage holds when it is called.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Localization: the CSV reader and the sheet look-ups.</summary>
public class LocalizationRules
{
    /// <summary>
    /// Turns each row passed to the callback into an array, in the order the rows arrive, and
    /// ignores the callback's other arguments.
    /// </summary>
    static List<string[]> Read(string csv)
    {
        var rows = new List<string[]>();
        fgCSVReader.LoadFromString(csv, (i, line, dict) => rows.Add(line.ToArray()), null);
        return rows;
    }

    [Fact]
    public void Csv_QuotedCellKeepsItsCommas()
    {
        // A quoted cell keeps its comma, and a newline outside quotes starts the next row.
        var rows = Read("key,\"one, two\",three\nnext,x");
        Assert.Equal(new[] { "key", "one, two", "three" }, rows[0]);
        Assert.Equal(new[] { "next", "x" }, rows[1]);
    }

    [Fact]
    public void Csv_DoubledQuoteIsOneQuote()
    {
        var rows = Read("k,\"say \"\"hi\"\" now\",z");
        Assert.Equal(new[] { "k", "say \"hi\" now", "z" }, rows[0]);
    }

    [Fact]
    public void Csv_LineEndInsideQuotesStays_CarriageReturnsGo()
    {
        // A CRLF inside quotes comes out as a bare newline in the cell, and CRLF between rows
        // splits them like a newline does.
        var rows = Read("k,\"one\r\ntwo\"\r\nm,x\r\n");
        Assert.Equal(new[] { "k", "one\ntwo" }, rows[0]);
        Assert.Equal(new[] { "m", "x" }, rows[1]);
    }

    static void BootInEnglish()
    {
        Fixture.Boot();
        SheetManager.CurrentLanguage = Language.English;
    }

    [Fact]
    public void Sheet_ReferenceReadsTheCurrentLanguage()
    {
        BootInEnglish();
        // Both the braced reference inside text and the @ form resolve to the same sheet key.
        Assert.Equal("Level Beginner", SheetManager.GetTextFromReference("Level {locsheet:categoryName01}"));
        Assert.Equal("Beginner", SheetManager.GetTextFromReference("@locsheet:categoryName01"));
        SheetManager.CurrentLanguage = Language.French;
        Assert.Equal("Débutant", SheetManager.GetTextFromReference("{locsheet:categoryName01}"));
    }

    [Fact]
    public void Sheet_InsertsValuesInOrder()
    {
        BootInEnglish();
        // The value is placed into the sheet text, and each %d takes the next value in order.
        Assert.Equal("Penalty: +5 s", SheetManager.GetTextFromReference("{locsheet:popupPenalty}", "5"));
        Assert.Equal("12 of 144", SheetManager.InsertVariables("%d of %d", "12", "144"));
    }

    [Fact]
    public void Sheet_MissingKeyShowsItsName()
    {
        BootInEnglish();
        // An unknown key shows its own name in braces, and known keys in the same string are still
        // replaced.
        Assert.Equal("{noSuchKey}", SheetManager.GetTextFromReference("{locsheet:noSuchKey}"));
        Assert.Equal("Beginner {noSuchKey}", SheetManager.ReplaceText("{categoryName01} {noSuchKey}", "locsheet.csv"));
    }
}
