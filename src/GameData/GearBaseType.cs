using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A base type within a gear space: its names, base skill space and icon pieces.
    /// </summary>
    public class GearBaseType
    {
        /// <summary>
        /// The names the base type can take.
        /// </summary>
        public List<string> BaseNames { get; set; } = new List<string>();

        /// <summary>
        /// The draw weight of each name.
        /// </summary>
        public List<int> NameWeights { get; set; } = new List<int>();

        /// <summary>
        /// Name of the base skill space under the gear space's BaseSpaces folder.
        /// </summary>
        public string BaseSkillName { get; set; }

        /// <summary>
        /// The loaded base skill space; null until first needed.
        /// </summary>
        [ContentSerializerIgnore]
        public SkillSpace BaseSkill { get; set; }

        /// <summary>
        /// Icon name pieces; one is picked from each list and joined.
        /// </summary>
        public List<List<string>> IconCombinations { get; set; } = new List<List<string>>();
    }
}
