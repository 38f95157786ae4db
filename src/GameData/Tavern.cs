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
        /// Asset name of the shopkeeper's picture.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string ShopkeeperTextureName { get; set; }

        private Texture2D shopkeeperTexture;

        /// <summary>
        /// The shopkeeper's picture.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ShopkeeperTexture
        {
            get { return LazyContent.Load(ref shopkeeperTexture, ShopkeeperTextureName); }
            set { shopkeeperTexture = value; }
        }

        /// <summary>
        /// The message shown after the player's name.
        /// </summary>
        public string WelcomeMessage { get; set; }
    }
}
