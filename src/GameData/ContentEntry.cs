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

        private T content;

        /// <summary>
        /// The content itself; when it is not given inline it is resolved from ContentName the
        /// first time it is read: gear is rebuilt from its asset name, anything else is loaded.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public T Content
        {
            get
            {
                // No ContentManager means the content builder is writing this entry: leave it as given.
                if (content == null && !string.IsNullOrEmpty(ContentName) && GearGenerator.ContentManager != null)
                {
                    if (typeof(Gear).IsAssignableFrom(typeof(T)))
                    {
                        content = (T)(object)GearGenerator.GenerateGear(ContentName);
                    }
                    else
                    {
                        content = GearGenerator.ContentManager.Load<T>(ContentName);
                    }
                }
                return content;
            }
            set { content = value; }
        }

        /// <summary>
        /// The number of copies in the stack.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int Count { get; set; }

        /// <summary>
        /// Copies this entry (same runtime type, same content object).
        /// </summary>
        public ContentEntry<T> Clone()
        {
            return (ContentEntry<T>)MemberwiseClone();
        }
    }
}
