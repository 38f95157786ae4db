using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A damage type (SLS, FIR, PUR, ...), and the registry of all of them.
    /// </summary>
    public class DamageType
    {
        /// <summary>
        /// How many damage types there are.
        /// </summary>
        public static int Length
        {
            get { throw new NotImplementedException("[data]"); }
        }

        /// <summary>
        /// The index of a damage code, or -1 when it is not one.
        /// </summary>
        public static int GetDamageTypeIndex(string code)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// The damage codes a damage type counts as (itself and its roots).
        /// </summary>
        public static IEnumerable<string> GetDamageRoots(string code)
        {
            throw new NotImplementedException("[data]");
        }

        /// <summary>
        /// The damage type of a code.
        /// </summary>
        public static DamageType GetDamageType(string code)
        {
            throw new NotImplementedException("[data]");
        }
    }
}
