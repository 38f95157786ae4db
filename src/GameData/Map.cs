using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A tile map (loaded town map or generated cave floor) with its layers, portals and entries.
    /// </summary>
    public class Map
    {
        /// <summary>
        /// The asset name of the map ("Maps\Map001", or "LVLn" for a generated floor).
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// The display name of the map.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The size of one tile in pixels.
        /// </summary>
        public Point TileSize { get; set; }

        /// <summary>
        /// The width and height of the map in tiles.
        /// </summary>
        public Point MapDimensions { get; set; }

        /// <summary>
        /// The tile the party starts on when no portal is given.
        /// </summary>
        public Point SpawnMapPosition { get; set; }

        /// <summary>
        /// The name of the tile sheet under Textures\Maps.
        /// </summary>
        public string TextureName { get; set; }

        /// <summary>
        /// The number of tiles in one row of the tile sheet.
        /// </summary>
        public int TilesPerRow { get; set; }

        private Texture2D texture;

        /// <summary>
        /// The tile sheet, loaded by LoadTextures (called on first use when still null).
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get
            {
                if (texture == null && GearGenerator.ContentManager != null)
                {
                    LoadTextures(GearGenerator.ContentManager);
                }
                return texture;
            }
            set { texture = value; }
        }

        /// <summary>
        /// The name of the combat background under Textures\Combat.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string CombatTextureName { get; set; }

        private Texture2D combatTexture;

        /// <summary>
        /// The combat background, loaded by LoadTextures (called on first use when still null).
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D CombatTexture
        {
            get
            {
                if (combatTexture == null && GearGenerator.ContentManager != null)
                {
                    LoadTextures(GearGenerator.ContentManager);
                }
                return combatTexture;
            }
            set { combatTexture = value; }
        }

        /// <summary>
        /// The music cue played on the map.
        /// </summary>
        public string MusicCueName { get; set; }

        /// <summary>
        /// The music cue played in combat on the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string CombatMusicCueName { get; set; }

        /// <summary>
        /// The level of the map (generated floors).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public double MapLevel { get; set; }

        /// <summary>
        /// The level gained to the next floor (generated floors).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public double MapLevelIncrease { get; set; }

        /// <summary>
        /// The base tile layer, row-major (j * width + i); -1 is empty.
        /// </summary>
        public int[] BaseLayer { get; set; }

        /// <summary>
        /// The fringe tile layer, row-major; -1 is empty.
        /// </summary>
        public int[] FringeLayer { get; set; }

        /// <summary>
        /// The object tile layer, row-major; -1 is empty.
        /// </summary>
        public int[] ObjectLayer { get; set; }

        /// <summary>
        /// The collision layer, row-major; 1 is blocked.
        /// </summary>
        public int[] CollisionLayer { get; set; }

        /// <summary>
        /// The portals of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<Portal> Portals { get; set; } = new List<Portal>();

        /// <summary>
        /// The portal tiles of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<Portal>> PortalEntries { get; set; } = new List<MapEntry<Portal>>();

        /// <summary>
        /// The chests of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<Chest>> ChestEntries { get; set; } = new List<MapEntry<Chest>>();

        /// <summary>
        /// The fixed combats of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<FixedCombat>> FixedCombatEntries { get; set; } = new List<MapEntry<FixedCombat>>();

        /// <summary>
        /// The players standing on the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<Player>> PlayerNpcEntries { get; set; } = new List<MapEntry<Player>>();

        /// <summary>
        /// The quest NPCs of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<QuestNpc>> QuestNpcEntries { get; set; } = new List<MapEntry<QuestNpc>>();

        /// <summary>
        /// The inns of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<Inn>> InnEntries { get; set; } = new List<MapEntry<Inn>>();

        /// <summary>
        /// The stores of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<Store>> StoreEntries { get; set; } = new List<MapEntry<Store>>();

        /// <summary>
        /// The taverns of the map.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<MapEntry<Tavern>> TavernEntries { get; set; } = new List<MapEntry<Tavern>>();

        /// <summary>
        /// The random combats of the map; null means none.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public RandomCombat RandomCombat { get; set; }

        /// <summary>
        /// Loads Texture ("Textures\Maps\" + TextureName) and CombatTexture
        /// ("Textures\Combat\" + CombatTextureName), each one that is still missing and named.
        /// </summary>
        public void LoadTextures(ContentManager contentManager)
        {
            if (texture == null && !string.IsNullOrEmpty(TextureName))
            {
                texture = contentManager.Load<Texture2D>("Textures\\Maps\\" + TextureName);
            }
            if (combatTexture == null && !string.IsNullOrEmpty(CombatTextureName))
            {
                combatTexture = contentManager.Load<Texture2D>("Textures\\Combat\\" + CombatTextureName);
            }
        }

        /// <summary>
        /// Finds the portal with the given name, or null.
        /// </summary>
        public Portal FindPortal(string name)
        {
            return Portals == null ? null : Portals.Find(portal => portal.Name == name);
        }

        /// <summary>
        /// Copies the map deeply enough that changes to the copy leave the loaded asset unchanged:
        /// every entry list and entry is copied, and so are the chests, inns and stores in them.
        /// Tile layers, portals and the other contents are shared, as nothing changes them.
        /// </summary>
        public object Clone()
        {
            Map copy = (Map)MemberwiseClone();
            copy.Portals = Portals == null ? new List<Portal>() : new List<Portal>(Portals);
            copy.PortalEntries = CopyEntries(PortalEntries, null);
            copy.ChestEntries = CopyEntries(ChestEntries, chest => chest.Clone());
            copy.FixedCombatEntries = CopyEntries(FixedCombatEntries, null);
            copy.PlayerNpcEntries = CopyEntries(PlayerNpcEntries, null);
            copy.QuestNpcEntries = CopyEntries(QuestNpcEntries, null);
            copy.InnEntries = CopyEntries(InnEntries, inn => inn.Clone());
            copy.StoreEntries = CopyEntries(StoreEntries, store => store.Clone());
            copy.TavernEntries = CopyEntries(TavernEntries, null);
            return copy;
        }

        /// <summary>
        /// Copies an entry list (a missing list gives an empty one), copying each entry and, with
        /// copyContent, its content.
        /// </summary>
        private static List<MapEntry<T>> CopyEntries<T>(List<MapEntry<T>> entries, Func<T, T> copyContent) where T : class
        {
            List<MapEntry<T>> copies = new List<MapEntry<T>>();
            if (entries == null)
            {
                return copies;
            }
            foreach (MapEntry<T> entry in entries)
            {
                MapEntry<T> copy = (MapEntry<T>)entry.Clone();
                if (copyContent != null && copy.Content != null)
                {
                    copy.Content = copyContent(copy.Content);
                }
                copies.Add(copy);
            }
            return copies;
        }
    }
}
