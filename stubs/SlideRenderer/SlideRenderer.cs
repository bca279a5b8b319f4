// Stand-in for the slide renderer (not in this repository, and no served package renders slides):
// instead of turning the deck's slides into courseware pages, it puts the deck itself into the courseware folder.
using System;
using System.IO;

namespace SlideRenderer
{
    public static class SlideRenderer
    {
        /// <summary>
        /// Copies the deck into the folder; false when the deck is missing or can't be read.
        /// </summary>
        public static bool Render(string deckPath, string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                File.Copy(deckPath, Path.Combine(folder, Path.GetFileName(deckPath)), true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
