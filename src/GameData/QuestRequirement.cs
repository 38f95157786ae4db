using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A quest requirement: Count of the content (monsters killed or gear held), with the progress so far.
    /// </summary>
    public class QuestRequirement<T> : ContentEntry<T>
    {
        /// <summary>
        /// How many of the required count have been reached so far.
        /// </summary>
        [ContentSerializerIgnore]
        public int CompletedCount { get; set; }
    }
}
