/*
 * Reads and writes display settings in a small binary file in the working directory at fixed byte
 * offsets: width at 5 and height at 7 as 16-bit values, and the full-screen flag at 9 as one byte.
 * Each getter opens the file on its own and falls back to 800, 600 or false when the file is
 * missing. GetResolutionIndex combines the two size reads into the index the settings window uses.
 * Writes go through WriteInt, which closes the stream it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Launcher.Src
{
    static class SettingsManager
    {
        static private String SettingsFile = "NewOptionVer1.dat";
        /// <summary>
        /// Maps a "WxH" string to a list index; UNO_Settings' save switch maps the same indices
        /// back to these sizes, so both must change together.
        /// </summary>
        static private Dictionary<String, int> Resolutions = new Dictionary<string, int>{ {"800x600", 0}, {"1024x768", 1}, {"1280x600", 2},
        { "1280x720", 3}, { "1280x768", 4}, { "1360x768", 5}, { "1366x768",   6} };
        public static int GetResolutionIndex()
        {
            String resolution = GetWidth() + "x" + GetHeight();
            if (Resolutions.ContainsKey(resolution))
                return Resolutions[resolution];
            // Any size not in the table, e.g. 1920x1080, falls back to index 0; with no file, the
            // defaults give "800x600", which is also 0.
            return Resolutions["800x600"];
        }
        public static int GetWidth()
        {
            int width = 800;
            if (!System.IO.File.Exists(SettingsFile)) { return width; }
            using (BinaryReader r = new BinaryReader(File.Open(SettingsFile, FileMode.Open)))
            {
                r.BaseStream.Position = 5;
                width = r.ReadInt16();
                r.Close();
            }
            return width;
        }

        public static int GetHeight()
        {
            int height = 600;
            if (!System.IO.File.Exists(SettingsFile)) { return height; }
            using (BinaryReader r = new BinaryReader(File.Open(SettingsFile, FileMode.Open)))
            {
                r.BaseStream.Position = 7;
                height = r.ReadInt16();
                r.Close();
            }
            return height;
        }

        public static Boolean isFullScreenEnabled()
        {
            Boolean fullScreen = false;
            if (!System.IO.File.Exists(SettingsFile)) { return fullScreen; }
            using (BinaryReader r = new BinaryReader(File.Open(SettingsFile, FileMode.Open)))
            {
                r.BaseStream.Position = 9;
                fullScreen = r.ReadBoolean();
                r.Close();
            }
            return fullScreen;
        }

        public static Boolean WriteInt(System.IO.FileStream bin, int Pos /*Position*/, int value, int AmountToWrite /*How many bytes to change*/)
        {
            // On a little-endian machine the low bytes come first, so writing 2 bytes of 1024
            // stores 00 04, which ReadInt16 reads back as 1024; an AmountToWrite above 4 runs past
            // the array and throws.
            byte[] hex = BitConverter.GetBytes(value);
            bin.Position = Pos;
            int m = 0;
            for (int j = Pos; j < Pos + AmountToWrite; j++)
            {
                bin.Position = j;
                bin.WriteByte(hex[m]); m++;
            }
            // Closes the caller's stream, so each call needs a freshly opened FileStream.
            bin.Close();
            bin = null;
            return true;
        }


        public static void ResolutionReplace(int width, int height, Boolean FullScreen)
        {
            // With no settings file nothing is written, and the file is not created here.
            if (System.IO.File.Exists(SettingsFile))
            {
                WriteInt(new FileStream(SettingsFile, FileMode.Open, FileAccess.ReadWrite), 5 /* Position */, width /* Width */, 2 /* Size */);
                WriteInt(new FileStream(SettingsFile, FileMode.Open, FileAccess.ReadWrite), 7 /* Position */, height /* Height */, 2 /* Size */);
                // true becomes 1 and false becomes 0, written as a single byte that ReadBoolean
                // reads back.
                WriteInt(new FileStream(SettingsFile, FileMode.Open, FileAccess.ReadWrite), 9 /* Position */, Convert.ToInt32(FullScreen), 1 /* Size */);
            }
        }
    }
}
