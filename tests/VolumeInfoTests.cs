/*
 * Tests volume listing on a Unix-like host with fake drives: a temporary directory gets symbolic
 * links named like Windows drive roots, each pointing at a folder whose name the test expects back
 * as the volume label. The fake drives are found through the working directory, so the test sets
 * it and restores it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BrideTec.Win32API.Wrapper.FileIO;
using Xunit;

public class VolumeInfoTests
{
    /// <summary>
    /// Binds the C library's symlink, which makes link point at target.
    /// </summary>
    [DllImport("libc")]
    static extern int symlink(string target, string link);

    // Makes a temporary working directory that holds a drive folder "X:\" for each letter, linked
    // to a folder of the given name, and returns the path of the linked folder of the first.
    internal static string MakeDrives(params string[] letterAndLabel)
    {
        string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string first = null;
        foreach (string drive in letterAndLabel)
        {
            // Characters from index 2 on are the label, so "E HOLIDAY2004" gives the folder
            // media/HOLIDAY2004.
            string target = Path.Combine(root, "media", drive.Substring(2));
            Directory.CreateDirectory(target);
            // The backslash is an ordinary filename character here, so the link is literally named
            // "E:\".
            symlink(target, Path.Combine(root, drive.Substring(0, 1) + ":\\"));
            first = first ?? target;
        }
        Environment.CurrentDirectory = root;
        return first;
    }

    [Fact]
    public void VolumesAreTheDriveFoldersOfTheWorkingDirectory()
    {
        string previous = Environment.CurrentDirectory;
        try
        {
            MakeDrives("E HOLIDAY2004", "C SYSTEM");
            // C comes before E even though E was created first.
            Assert.Equal(new[] { "C", "E" }, VolumeInfo.ListVolumeLetters().Cast<string>());
            Assert.Equal(new[] { "C:\\", "E:\\" }, VolumeInfo.ListVolumeRootPathStrings().Cast<string>());
            Assert.Equal("SYSTEM", VolumeInfo.GetVolumeLabel("C:\\"));
            Assert.Equal("HOLIDAY2004", VolumeInfo.GetVolumeLabel("E:\\"));
            Assert.Equal(VolumeInfo.DRIVE_FIXED, VolumeInfo.GetVolumeType("E:\\"));
            // No folder was made for F.
            Assert.Equal(VolumeInfo.DRIVE_NO_ROOT_DIR, VolumeInfo.GetVolumeType("F:\\"));
            Assert.Equal("", VolumeInfo.GetVolumeLabel("F:\\"));
        }
        finally
        {
            Environment.CurrentDirectory = previous;
        }
    }
}
