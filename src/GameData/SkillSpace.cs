using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// The space a family of skills is generated from: script fragments, their weights and the name lists.
    /// </summary>
    public class SkillSpace
    {
        /// <summary>
        /// A piece of skill-creation script, run in priority order.
        /// </summary>
        public class SkillFragment
        {
            /// <summary>
            /// Run order; lower runs first.
            /// </summary>
            public int Priority { get; set; }

            /// <summary>
            /// Script lines: "$var[X] value" or "Attribute Action value".
            /// </summary>
            public List<string> SkillCreationScript { get; set; } = new List<string>();
        }

        /// <summary>
        /// A name pattern: a format string filled with one weighted word per slot.
        /// </summary>
        public class SkillNameSpace
        {
            /// <summary>
            /// string.Format pattern taking the chosen words.
            /// </summary>
            public string Format { get; set; }

            /// <summary>
            /// The words each slot may take.
            /// </summary>
            public string[][] PossibleStrings { get; set; }

            /// <summary>
            /// The weight of each word.
            /// </summary>
            public int[][] StringWeights { get; set; }

            /// <summary>
            /// A condition per word over $frag values; empty or 1 allows it.
            /// </summary>
            public string[][] Conditions { get; set; }
        }

        /// <summary>
        /// The skill space's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether generated skills have a main active skill.
        /// </summary>
        public bool HasActive { get; set; }

        /// <summary>
        /// Whether generated skills have a main passive effect.
        /// </summary>
        public bool HasPassive { get; set; }

        /// <summary>
        /// The skill set holding this space; null for gear and benefit spaces.
        /// </summary>
        [ContentSerializerIgnore]
        public SkillSet SkillSet { get; set; }

        /// <summary>
        /// Fragments every generated skill runs.
        /// </summary>
        public List<SkillFragment> Constants { get; set; } = new List<SkillFragment>();

        /// <summary>
        /// Drawn fragments: [category][fragment][piece].
        /// </summary>
        public SkillFragment[][][] Variable { get; set; }

        /// <summary>
        /// How many fragments are drawn in each category.
        /// </summary>
        public int[] VariablePieces { get; set; }

        /// <summary>
        /// Starting draw weight of each fragment, per category.
        /// </summary>
        public double[][] WeightConstants { get; set; }

        /// <summary>
        /// Per category: above 0 a drawn fragment gets likelier, below 0 the others do.
        /// </summary>
        public double[] Stickyness { get; set; }

        /// <summary>
        /// The weight changes that Stickyness applies.
        /// </summary>
        public double[][] WeightScalars { get; set; }

        /// <summary>
        /// Most times each fragment may be drawn, per category.
        /// </summary>
        public List<int>[] MaxLevels { get; set; }

        /// <summary>
        /// Name patterns; empty means skills take the space's Name.
        /// </summary>
        public SkillNameSpace[] SkillNameSpaces { get; set; }

        /// <summary>
        /// The weight of each name pattern.
        /// </summary>
        public int[] SkillNameWeights { get; set; }
    }
}
