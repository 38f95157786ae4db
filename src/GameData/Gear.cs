using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A generated piece of gear (equipment or item), rebuilt from its AssetName.
    /// </summary>
    public class Gear
    {
        /// <summary>
        /// The gear's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The gear's rebuild key: gear space, level, seed and (for equipment) power.
        /// </summary>
        public string AssetName { get; set; }

        /// <summary>
        /// The gear's description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The gear's value in gold.
        /// </summary>
        public int GoldValue { get; set; }

        /// <summary>
        /// The lowest character level that can use the gear.
        /// </summary>
        public int MinimumCharacterLevel { get; set; }

        /// <summary>
        /// Whether the gear can be dropped.
        /// </summary>
        public bool IsDroppable { get; set; }

        /// <summary>
        /// Name of the icon texture under Textures\Gear.
        /// </summary>
        public string IconTextureName { get; set; }

        /// <summary>
        /// The icon texture.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D IconTexture { get; set; }

        /// <summary>
        /// Names of the classes that can use the gear.
        /// </summary>
        public List<string> SupportedClasses { get; set; }

        /// <summary>
        /// The gear's combined skill: its passive applies while equipped, an item's active is what gets used.
        /// </summary>
        [ContentSerializerIgnore]
        public Skill ItemSkill { get; private set; }

        /// <summary>
        /// Adds a skill to the gear's combined skill; isBase marks the base-type skill.
        /// </summary>
        public void AddSkill(Skill skill, bool isBase = false)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
