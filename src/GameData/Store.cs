using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A store selling gear, in categories.
    /// </summary>
    public class Store
    {
        /// <summary>
        /// The categories of gear the store sells.
        /// </summary>
        public List<StoreCategory> StoreCategories { get; set; } = new List<StoreCategory>();

        /// <summary>
        /// A copy whose categories' generated gear changes without touching this store.
        /// </summary>
        public Store Clone()
        {
            Store copy = (Store)MemberwiseClone();
            copy.StoreCategories = StoreCategories.Select(category => category.Clone()).ToList();
            return copy;
        }
    }
}
