// Stand-in for the MediaToolkit package, which the registry does not serve: only the members that
// the Core and the window call. It hands the work on to FFMpegCore, with ffmpeg and ffprobe on PATH.
using FFMpegCore;
using MediaToolkit.Model;
using MediaToolkit.Options;
using System;
using System.IO;

namespace MediaToolkit
{
    public class Engine : IDisposable
    {
        /// <summary>
        /// Nothing is held between calls: each call's ffmpeg process has ended when it returns.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Probes the input file and fills its Metadata.
        /// </summary>
        public void GetMetadata(MediaFile inputFile)
        {
            IMediaAnalysis analysis = FFProbe.Analyse(LocalPath(inputFile.Filename));
            inputFile.Metadata = new Metadata
            {
                Duration = analysis.Format.Duration,
                VideoData = new Metadata.Video
                {
                    Fps = analysis.PrimaryVideoStream.FrameRate,
                    FrameSize = $"{analysis.PrimaryVideoStream.Width}x{analysis.PrimaryVideoStream.Height}"
                }
            };
        }

        /// <summary>
        /// Writes the single frame at options.Seek to the output file; its extension picks the format.
        /// </summary>
        public void GetThumbnail(MediaFile inputFile, MediaFile outputFile, ConversionOptions options)
        {
            FFMpegArguments
                .FromFileInput(LocalPath(inputFile.Filename), true, input => input.Seek(options.Seek))
                .OutputToFile(LocalPath(outputFile.Filename), true, output => output.WithFrameOutputCount(1))
                .ProcessSynchronously();
        }

        /// <summary>
        /// The callers join paths with backslashes; this system may use another separator.
        /// </summary>
        private static string LocalPath(string fileName)
        {
            return fileName.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}

namespace MediaToolkit.Model
{
    public class MediaFile
    {
        public string Filename { get; set; }

        public Metadata Metadata { get; set; }
    }

    public class Metadata
    {
        public TimeSpan Duration { get; set; }

        public Video VideoData { get; set; }

        public class Video
        {
            public double Fps { get; set; }

            /// <summary>
            /// "WIDTHxHEIGHT", e.g. "320x240".
            /// </summary>
            public string FrameSize { get; set; }
        }
    }
}

namespace MediaToolkit.Options
{
    public class ConversionOptions
    {
        public TimeSpan? Seek { get; set; }
    }
}
