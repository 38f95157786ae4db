using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Android.Gms.Common.Apis;
using Android.Gms.Games;

using Android.Gms.Drive;
using Android.Gms.Games.Snapshot;
using Android.Gms.Common;
using Android.Content.Res;
using Android.Database;
using Android.Provider;

using Android.Graphics;

namespace InfiniteCave
{
    /// <summary>
    /// Holds what one cloud save writes: the raw game bytes plus the description, play time and
    /// cover image shown with the save.
    /// </summary>
    public class GoogleSaveGameMetadata
    {
        public byte[] Data { get; set; }
        public String Description { get; set; }
        public long DurationMillis { get; set; }
        /// <summary>
        /// Recycled and disposed by GooglePlayHelper.SaveGameCallback once the save is committed,
        /// so it cannot be used again afterwards.
        /// </summary>
        public Bitmap CoverImage { get; set; }
    }
}
