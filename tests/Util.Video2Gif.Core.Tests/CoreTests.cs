/*
 * Makes short test-pattern clips with ffmpeg, which must be on PATH, and checks that Context
 * reports duration, frame rate and frame size for the clip it loads, and that loading a second
 * clip replaces the first. A second test checks that HomeDir creates the working folder on demand,
 * that its image listing skips other files, and that Context.RemoveAllTempFiles deletes frames but
 * keeps other files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Util.Video2Gif.Core;
using Xunit;

// Context keeps one video in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Util.Video2Gif.Core.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Makes a test-pattern clip with ffmpeg in the temp folder and returns its path.
        /// </summary>
        private static string MakeClip(string name, string seconds, string size, int fps)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            // The lavfi testsrc source gives a synthetic clip of the given length, size and rate;
            // -y overwrites a clip left by an earlier run.
            Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg",
                $"-y -loglevel error -f lavfi -i testsrc=duration={seconds}:size={size}:rate={fps} \"{path}\"")
            {
                UseShellExecute = false
            });
            ffmpeg.WaitForExit();
            // A failed ffmpeg run stops the test here rather than later on a missing clip.
            Assert.Equal(0, ffmpeg.ExitCode);
            return path;
        }

        [Fact]
        public void SelectingAVideoReadsItsMetadataAndASecondSelectionReplacesIt()
        {
            string first = MakeClip("v2g_first.mp4", "2.5", "320x240", 10);
            string second = MakeClip("v2g_second.mp4", "2", "640x360", 25);

            Context.Init(first);
            // A 2.5 s clip is 0 min, 2 s and 500 ms, so 2500 ms in total.
            Assert.Equal("00 min 02 sec 500 ms", Context.GetDurationTimeString(first));
            Assert.Equal(2500, Context.GetDurationTotalMS(first));
            Assert.Equal(2.5, Context.GetDurationTotalSeconds(first));
            Assert.Equal(10, Context.GetFPS(first));
            Assert.Equal("320x240", Context.GetResolutionSize(first));

            Context.Init(second);
            // A whole-second clip gives a string that ends after "sec " with no ms part.
            Assert.Equal("00 min 02 sec ", Context.GetDurationTimeString(second));
            Assert.Equal(25, Context.GetFPS(second));
            Assert.Equal("640x360", Context.GetResolutionSize(second));

            // A call with another path than the one loaded reads that other video.
            Assert.Equal("320x240", Context.GetResolutionSize(first));
        }

        [Fact]
        public void TheWorkingFolderListsAndRemovesOnlyTheFrames()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "V2G");
            // A folder left by an earlier run is removed so that Exists starts out false.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Assert.False(HomeDir.Exists());
            // Called only so that it creates the folder.
            HomeDir.GetPath();
            Assert.True(HomeDir.Exists());
            string frame = HomeDir.MakeFullHomePath("img_0.jpeg");
            string other = HomeDir.MakeFullHomePath("keep.txt");
            File.WriteAllText(frame, "");
            File.WriteAllText(other, "");

            string[] listed = HomeDir.GetAllImageFiles().Select(f => f.Name).ToArray();
            Assert.Contains("img_0.jpeg", listed);
            Assert.DoesNotContain("keep.txt", listed);
            Assert.True(Context.RemoveAllTempFiles());

            Assert.False(File.Exists(frame));
            Assert.True(File.Exists(other));
            Assert.Empty(HomeDir.GetAllImageFiles());
            // keep.txt outlived the removal, so the test deletes it itself.
            File.Delete(other);
        }
    }
}
