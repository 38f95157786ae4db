using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A named run of frames in a sprite sheet, with its frame interval and whether it loops.
    /// </summary>
    public class Animation
    {
        /// <summary>
        /// The animation's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// First frame of the run.
        /// </summary>
        public int StartingFrame { get; set; }

        /// <summary>
        /// Last frame of the run.
        /// </summary>
        public int EndingFrame { get; set; }

        /// <summary>
        /// Time per frame in milliseconds.
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// Whether the animation loops.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool IsLoop { get; set; }

        /// <summary>
        /// An empty animation, for the content reader.
        /// </summary>
        public Animation()
        {
        }

        /// <summary>
        /// An animation from its name, frame range, interval and looping.
        /// </summary>
        public Animation(string name, int startingFrame, int endingFrame, int interval, bool isLoop)
        {
            Name = name;
            StartingFrame = startingFrame;
            EndingFrame = endingFrame;
            Interval = interval;
            IsLoop = isLoop;
        }
    }
}
