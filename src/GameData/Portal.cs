using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave.GameData
{
    /// <summary>
    /// A way off a map: where it lands the party and which map and portal it leads to.
    /// </summary>
    public class Portal
    {
        /// <summary>
        /// The name of the portal ("Entrance", "Exit", "TownPortal", "P1", "P2", ...).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The tile the party lands on when arriving through this portal.
        /// </summary>
        public Point LandingMapPosition { get; set; }

        /// <summary>
        /// The content name of the destination map ("LVLn" for a generated floor).
        /// </summary>
        public string DestinationMapContentName { get; set; }

        /// <summary>
        /// The name of the portal the party arrives at on the destination map.
        /// </summary>
        public string DestinationMapPortalName { get; set; }

        /// <summary>
        /// The floor number the portal was opened from (town portals).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int MapDepth { get; set; }

        /// <summary>
        /// The map level the portal was opened from (town portals).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public double MapLevel { get; set; }
    }
}
