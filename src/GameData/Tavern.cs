using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A tavern: its name, shopkeeper and welcome message.
    /// </summary>
    public class Tavern
    {
        /// <summary>
        /// The name of the tavern.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The shopkeeper's picture.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ShopkeeperTexture { get; set; }

        /// <summary>
        /// The message shown after the player's name.
        /// </summary>
        public string WelcomeMessage { get; set; }
    }
}
