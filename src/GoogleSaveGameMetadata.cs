/*
 * Carries one game save's bytes and the snapshot metadata written with it.
 */
using System;




using Android.Graphics;

namespace InfiniteCave
{
    public class GoogleSaveGameMetadata
    {
        public byte[] Data { get; set; }
        public String Description { get; set; }
        public long DurationMillis { get; set; }
        public Bitmap CoverImage { get; set; }
    }
}
