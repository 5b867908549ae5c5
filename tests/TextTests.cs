/*
 * Checks by example the string helpers: case changes to a single character at an index, title
 * casing of a whole string, and file size text that scales bytes to KB, MB or GB with an optional
 * comma-grouped byte count. Parallel test runs are switched off for the assembly, so tests that
 * set the process-wide working directory never run alongside others.
 */
using System;
using BrideTec.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TextTests
{
    [Fact]
    public void CaseConverterFlipsOneCharacterAndRejectsIndexesOutsideTheString()
    {
        Assert.Equal("aBc", CaseConverter.FlipCase("abc", 1));
        Assert.Equal("aBC", CaseConverter.FlipCase("ABC", 0));
        // A digit has no case, so flipping it leaves the string unchanged.
        Assert.Equal("a1c", CaseConverter.FlipCase("a1c", 1));
        Assert.Equal("abA", CaseConverter.ToUpper("aba", 2));
        Assert.Equal("AbA", CaseConverter.ToLower("ABA", 1));
        // Index 3 equals the length of "abc", one past the last character, and still throws.
        Assert.Throws<IndexOutOfRangeException>(() => CaseConverter.FlipCase("abc", 3));
        Assert.Throws<IndexOutOfRangeException>(() => CaseConverter.ToUpper("abc", -1));
        Assert.Throws<IndexOutOfRangeException>(() => CaseConverter.ToLower("", 0));
    }

    [Fact]
    public void CaseConverterGivesTitleCase()
    {
        Assert.Equal("Volume", CaseConverter.FlipCase("volume", CaseConverter.CaseType.CASE_CAPS_TITLE));
        // Each word gets a capital first letter and a lowercase rest, so "oLD" becomes "Old".
        Assert.Equal("My Old Disc", CaseConverter.FlipCase("my oLD disc", CaseConverter.CaseType.CASE_CAPS_TITLE));
    }

    [Fact]
    public void FileSizeStringPicksTheUnitAndOptionallyTheByteCount()
    {
        Assert.Equal("900 Bytes", SpecializedStringBuilder.BuildFileSizeString(900));
        Assert.Equal("1.5 KB", SpecializedStringBuilder.BuildFileSizeString(1536, false));
        // 1536 / 1024 = 1.5 KB, and leaving out the second argument appends the exact byte count.
        Assert.Equal("1.5 KB (1,536 Bytes)", SpecializedStringBuilder.BuildFileSizeString(1536));
        Assert.Equal("2.0 MB", SpecializedStringBuilder.BuildFileSizeString(2097152, false));
        Assert.Equal("1.0 GB (1,073,741,824 Bytes)", SpecializedStringBuilder.BuildFileSizeString(1073741824, true));
    }
}
