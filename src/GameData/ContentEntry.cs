using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A stack of one piece of content (gear, a monster, ...), named by its asset name.
    /// </summary>
    public class ContentEntry<T>
    {
        /// <summary>
        /// The asset name of the content.
        /// </summary>
        public string ContentName { get; set; }

        /// <summary>
        /// The content itself; resolved from ContentName when it is not given inline.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public T Content { get; set; }

        /// <summary>
        /// The number of copies in the stack.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int Count { get; set; }

        /// <summary>
        /// Copies this entry.
        /// </summary>
        public ContentEntry<T> Clone()
        {
            throw new NotImplementedException("[data]");
        }
    }
}
