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
        /// Every damage type, in index order.
        /// </summary>
        private static readonly DamageType[] types =
        {
            new DamageType("DAM", null),
            new DamageType("PHY", "DAM"),
            new DamageType("MAG", "DAM"),
            new DamageType("SLS", "PHY"),
            new DamageType("PRC", "PHY"),
            new DamageType("BLN", "PHY"),
            new DamageType("FIR", "MAG"),
            new DamageType("WAT", "MAG"),
            new DamageType("ERT", "MAG"),
            new DamageType("AIR", "MAG"),
            new DamageType("LGH", "MAG"),
            new DamageType("DRK", "MAG"),
            new DamageType("PUR", null)
        };

        /// <summary>
        /// The damage code, e.g. "FIR".
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// The code of the damage type this one counts as, or null.
        /// </summary>
        public string ParentCode { get; private set; }

        private DamageType(string code, string parentCode)
        {
            Code = code;
            ParentCode = parentCode;
        }

        /// <summary>
        /// How many damage types there are.
        /// </summary>
        public static int Length
        {
            get { return types.Length; }
        }

        /// <summary>
        /// The index of a damage code, or -1 when it is not one.
        /// </summary>
        public static int GetDamageTypeIndex(string code)
        {
            return Array.FindIndex(types, type => type.Code == code);
        }

        /// <summary>
        /// The damage codes a damage type counts as: itself, then its ancestors; empty for an unknown code.
        /// </summary>
        public static IEnumerable<string> GetDamageRoots(string code)
        {
            List<string> roots = new List<string>();
            DamageType type = GetDamageType(code);
            while (type != null)
            {
                roots.Add(type.Code);
                type = GetDamageType(type.ParentCode);
            }
            return roots;
        }

        /// <summary>
        /// The damage type of a code, or null when it is not one.
        /// </summary>
        public static DamageType GetDamageType(string code)
        {
            int index = GetDamageTypeIndex(code);
            return index == -1 ? null : types[index];
        }
    }
}
