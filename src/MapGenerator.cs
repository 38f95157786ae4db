/*
 * Builds a random cave floor from a seed and turns it into a playable map. A queue-driven random
 * walk carves a set of grid cells, which become 2×2 floor blocks inside a wall-bordered tile grid
 * with an up ladder and a down ladder. Breadth-first distance maps are then reused across calls to
 * place a town portal, chests and barrels, each at the cell farthest from everything placed before
 * it. MapGenerator reads the result to compute a level gain and fill the map's tile, fringe,
 * object and collision layers, portals, chests and random combat. MapGeneratorManager caches maps
 * per floor level and builds them on threads the caller starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace InfiniteCave
{
    /// <summary>
    /// Holds one generated cave: the tile grid, a shared distance grid and the feature positions.
    /// Only the static factories create it; the distance grid keeps its values between
    /// breadth-first runs, so later placement calls depend on earlier ones.
    /// </summary>
    class Cave
    {
        public enum CaveTile
        {
            WALL,
            FLOOR,
            UPLADDER,
            DOWNLADDER,
            TOWNPORTAL,
            BARREL
        }

        /// <summary>
        /// The four orthogonal neighbor offsets, in the order (1,0), (0,1), (-1,0), (0,-1). They
        /// are used both for carving and for distance spreading.
        /// </summary>
        private static Point[] Directions = {   new Point(1, 0),
                                                new Point(0, 1),
                                                new Point(-1, 0),
                                                new Point(0, -1)
                                            };

        public CaveTile[,] caveTiles;
        /// <summary>
        /// Per cell, one plus the step count to the nearest source of any breadth-first run so far;
        /// 0 means no run has reached the cell. For example, after calculateLength, a cell 5 steps
        /// from the up ladder and 3 from the down ladder holds 4.
        /// </summary>
        public int[,] distance;
        public List<Point> upLadders;
        public List<Point> downLadders;
        public Point townPortal;
        public List<Point> chests;
        /// <summary>
        /// Runs parallel to chests: index i holds the distance value chest i had when it was
        /// placed.
        /// </summary>
        public List<int> chestValues;
        /// <summary>
        /// Four per carved point, because each carve becomes a 2×2 floor block, and ladders count
        /// as floor.
        /// </summary>
        public int totalSize;
        /// <summary>
        /// The up-to-down ladder distance in distance-grid units, so it is steps plus one. A ladder
        /// 10 steps away gives 11.
        /// </summary>
        public int closestDistance;

        public CaveTile this[int x, int y]
        {
            get
            {
                // Indices below zero or at or above GetUpperBound (length minus one) read as WALL,
                // so the last column and row are never seen through the indexer. The tile pickers
                // rely on this to probe neighbors past the grid edge without range errors.
                if (x >= 0 &&
                    y >= 0 &&
                    x < caveTiles.GetUpperBound(0) &&
                    y < caveTiles.GetUpperBound(1)) return caveTiles[x, y];
                else return CaveTile.WALL;
            }
        }

        private Cave(int width, int height)
        {
            // The grid is at least 21×15. Any extra size beyond what the carves need stays WALL,
            // because carve offsets do not depend on the final size.
            width = width < 21 ? 21 : width;
            height = height < 15 ? 15 : height;
            caveTiles = new CaveTile[width, height];
            distance = new int[width, height];
            upLadders = new List<Point>();
            downLadders = new List<Point>();
            chests = new List<Point>();
            chestValues = new List<int>();
        }

        /// <summary>
        /// Breadth-first spread over every non-WALL tile, starting at interestPoint with value 1.
        /// Because the grid is not cleared first, a cell is only rewritten when it is unvisited or
        /// now closer, so repeated calls leave each cell's distance to its nearest source.
        /// </summary>
        private void calculateDistances(Point interestPoint)
        {
            Queue<Point> toTraverse = new Queue<Point>();
            toTraverse.Enqueue(interestPoint);
            distance[interestPoint.X, interestPoint.Y] = 1;

            while (toTraverse.Count != 0)
            {
                foreach (Point dir in Directions)
                {
                    // Neighbors are indexed with no bounds check. This stays in range because
                    // every floor cell sits at index 3 or more, with at least three wall cells
                    // before the last index. Ladders, portal and barrels are not WALL, so the
                    // spread passes through them.
                    if (caveTiles[toTraverse.Peek().X + dir.X, toTraverse.Peek().Y + dir.Y] != CaveTile.WALL)
                    {
                        if (distance[toTraverse.Peek().X + dir.X, toTraverse.Peek().Y + dir.Y] == 0 ||
                            distance[toTraverse.Peek().X + dir.X, toTraverse.Peek().Y + dir.Y] > distance[toTraverse.Peek().X, toTraverse.Peek().Y] + 1)
                        {
                            distance[toTraverse.Peek().X + dir.X, toTraverse.Peek().Y + dir.Y] = distance[toTraverse.Peek().X, toTraverse.Peek().Y] + 1;
                            toTraverse.Enqueue(new Point(toTraverse.Peek().X + dir.X, toTraverse.Peek().Y + dir.Y));
                        }
                    }
                }
                // The front point is removed only after all four of its neighbors are processed,
                // because every lookup above reads it through Peek.
                toTraverse.Dequeue();
            }
        }

        /// <summary>
        /// Scans the distance grid for the strictly largest value. On a tie, the first cell by x
        /// and then y wins. It returns (0,0) if every scanned value is 0.
        /// </summary>
        private Point maxDistance()
        {
            Point maxPoint = new Point();
            int maxDistanceNum = 0;
            for (int i = 0; i < distance.GetUpperBound(0); i++)
            {
                for (int j = 0; j < distance.GetUpperBound(1); j++)
                {
                    if (distance[i, j] > maxDistanceNum)
                    {
                        maxPoint = new Point(i, j);
                        maxDistanceNum = distance[i, j];
                    }
                }
            }
            return maxPoint;
        }

        /// <summary>
        /// Must run before any add method, because those read the distances this call fills in.
        /// </summary>
        public void calculateLength()
        {
            calculateDistances(upLadders[0]);
            // Read between the two runs: the second run resets the down ladder's cell to 1, so
            // reading it afterwards would give 1.
            closestDistance = distance[downLadders[0].X, downLadders[0].Y];
            calculateDistances(downLadders[0]);
        }

        /// <summary>
        /// Places the portal on the cell farthest from both ladders. It then spreads from the
        /// portal, so later chests and barrels also keep away from it.
        /// </summary>
        public void addTownPortal()
        {
            townPortal = maxDistance();
            caveTiles[townPortal.X, townPortal.Y] = CaveTile.TOWNPORTAL;
            calculateDistances(townPortal);
        }

        /// <summary>
        /// The chest cell is recorded only in chests; its tile stays FLOOR, so the layers draw it
        /// as plain floor.
        /// </summary>
        public void addChest()
        {
            Point chestPoint = maxDistance();
            chests.Add(chestPoint);
            // Captured before the spread below, which sets this cell to 1.
            chestValues.Add(distance[chestPoint.X, chestPoint.Y]);
            calculateDistances(chestPoint);
        }

        /// <summary>
        /// Marks the farthest cell as BARREL. Barrels still count as passable for later distance
        /// spreads, because only WALL stops them.
        /// </summary>
        public void addBarrel()
        {
            Point barrelPoint = maxDistance();
            caveTiles[barrelPoint.X, barrelPoint.Y] = CaveTile.BARREL;
            calculateDistances(barrelPoint);
        }

        /// <summary>
        /// Maps carve coordinates, which may be negative, into grid indices: carve p becomes the
        /// 2×2 block starting at (p - min) * 2 + 3. Start and finish must be carve points, so that
        /// their ladder cells land on floor.
        /// </summary>
        public static Cave GenerateCaveFromCarves(List<Point> carves, Point start, Point finish)
        {
            // The bounds start at 0, so the box always includes the origin; generateCreepingCave
            // always carves (0,0) anyway.
            int minX = 0;
            int minY = 0;
            int maxX = 0;
            int maxY = 0;
            foreach (Point p in carves)
            {
                minX = p.X < minX ? p.X : minX;
                maxX = p.X > maxX ? p.X : maxX;
                minY = p.Y < minY ? p.Y : minY;
                maxY = p.Y > maxY ? p.Y : maxY;
            }
            // Example: carves spanning X -3..4 and Y -1..2 give a 23×15 grid. Floors fill x 3..18,
            // and the visible range up to GetUpperBound 22 leaves three wall columns on each side.
            Cave c = new Cave(((maxX - minX + 1) * 2) + 7, ((maxY - minY + 1) * 2) + 7);
            c.totalSize = 0;
            foreach (Point p in carves)
            {
                for (int x = 0; x < 2; x++)
                {
                    for (int y = 0; y < 2; y++)
                    {
                        // Duplicate carve points would count twice in totalSize.
                        // generateCreepingCave never repeats a point.
                        c.caveTiles[(p.X - minX) * 2 + 3 + x, (p.Y - minY) * 2 + 3 + y] = CaveTile.FLOOR;
                        c.totalSize++;
                    }
                }
            }
            // Offset +4 is the lower-right cell of the carve's 2×2 block. The ladder tile replaces
            // that floor tile but still counts in totalSize.
            c.caveTiles[(start.X - minX) * 2 + 4, (start.Y - minY) * 2 + 4] = CaveTile.UPLADDER;
            c.caveTiles[(finish.X - minX) * 2 + 4, (finish.Y - minY) * 2 + 4] = CaveTile.DOWNLADDER;
            c.upLadders.Add(new Point((start.X - minX) * 2 + 4, (start.Y - minY) * 2 + 4));
            c.downLadders.Add(new Point((finish.X - minX) * 2 + 4, (finish.Y - minY) * 2 + 4));
            return c;
        }

        /// <summary>
        /// Grows a cave as a random tree of grid points from a plus shape around the origin. Each
        /// queued point adds some of its uncarved neighbors, and growth stops once the queue is
        /// empty. The same Random state always yields the same cave.
        /// </summary>
        public static Cave generateCreepingCave(Random r)
        {
            Queue<Point> toCarve = new Queue<Point>();
            List<Point> carvedPoints = new List<Point>();
            // The center and its four neighbors are pre-carved; only the four arms are queued,
            // since the center has no uncarved neighbor left.
            carvedPoints.Add(new Point(0, 0));
            carvedPoints.Add(new Point(1, 0));
            carvedPoints.Add(new Point(-1, 0));
            carvedPoints.Add(new Point(0, 1));
            carvedPoints.Add(new Point(0, -1));
            toCarve.Enqueue(new Point(1, 0));
            toCarve.Enqueue(new Point(-1, 0));
            toCarve.Enqueue(new Point(0, 1));
            toCarve.Enqueue(new Point(0, -1));

            while (toCarve.Count > 0)
            {
                int numNewPoints;
                // A lone pending point gets 1–4 children, so growth usually continues. With more
                // pending points each gets 0 or 1, which lets branches die off. The queue can only
                // empty once a sole remaining point has no uncarved neighbor.
                if (toCarve.Count == 1)
                {
                    numNewPoints = r.Next(4) + 1;
                }
                else
                {
                    numNewPoints = r.Next(2);
                }
                List<Point> newPoints = new List<Point>();
                for (int i = 0; i < 4; i++)
                {
                    Point newPoint = new Point(toCarve.Peek().X + Directions[i].X, toCarve.Peek().Y + Directions[i].Y);
                    // List.Contains scans the whole list, so each step costs time proportional to
                    // the points carved so far.
                    if (!carvedPoints.Contains(newPoint))
                    {
                        newPoints.Add(newPoint);
                    }
                }
                ShuffleList<Point>(newPoints, r);
                // The random count is capped by the free neighbors. For example, a roll of 3 with
                // 2 free neighbors carves 2.
                if (numNewPoints > newPoints.Count) numNewPoints = newPoints.Count;
                for (int i = 0; i < numNewPoints; i++)
                {
                    toCarve.Enqueue(newPoints[i]);
                    carvedPoints.Add(newPoints[i]);
                }
                toCarve.Dequeue();
            }
            // The up ladder goes at the origin and the down ladder at the last point carved.
            return GenerateCaveFromCarves(carvedPoints, carvedPoints[0], carvedPoints[carvedPoints.Count - 1]);
        }

        /// <summary>
        /// Swaps each position with an index drawn from the whole list. The result depends only on
        /// the list and the Random state, which keeps generation repeatable per seed.
        /// </summary>
        private static void ShuffleList<T>(List<T> list, Random r)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int swap = r.Next(list.Count);
                T tmp = list[i];
                list[i] = list[swap];
                list[swap] = tmp;
            }
        }
    }

    /// <summary>
    /// Summary of a floor computed without building the map: its level gain and how many chests it
    /// would hold.
    /// </summary>
    class FloorDataInfo
    { 
        public double LevelIncrease;
        public int Chests;
    }

    class MapGenerator
    {
        /// <summary>
        /// Counts use integer division of totalSize. Example: totalSize 260 gives 2 chests and 10
        /// barrels.
        /// </summary>
        static int SizePerChest = 100;
        static int SizePerBarrel = 25;
        /// <summary>
        /// Converts walking length into a level gain. Steps are the smaller of totalSize / 7
        /// (integer division) and three times the ladder distance. Each whole level costs
        /// StepsPerLevel times a factor, and the factor is multiplied by UNDER_LEVEL_EXP_RATIO
        /// after every level. The remainder adds a fraction. Example, if StepsPerLevel gave 20 and
        /// the ratio were 2: 50 steps is 1 level with 30 left; 30 is not above 40, so 30/40 = 0.75
        /// more, for 1.75. level and down are not read here.
        /// </summary>
        private static double CalculateMapLevelIncrease(int level, double mapLevel, bool down, Cave c)
        {
            // totalSize / 7 is integer division done before Math.Min. Example: totalSize 100 gives
            // 14, and closestDistance 11 gives 33, so 14 steps are used.
            double tmpSteps = Math.Min(c.totalSize / 7, c.closestDistance * 3);
            double levelIncrease = 0;
            double UnderLevelExpr = 1;
            // The else branch always sets tmpSteps to 0, so the loop ends. Zero steps at the start
            // returns 0.
            while (tmpSteps != 0)
            {
                // The comparison is strict, so steps exactly equal to one level's cost go to the
                // else branch and add exactly 1.0. The cost is looked up at the truncated current
                // level, so gaining a level from 2.0 makes the next cost StepsPerLevel(3).
                if (tmpSteps > Balance.StepsPerLevel((int)(mapLevel + levelIncrease)) * UnderLevelExpr)
                {
                    tmpSteps -= Balance.StepsPerLevel((int)(mapLevel + levelIncrease)) * UnderLevelExpr;
                    levelIncrease++;
                    UnderLevelExpr *= Balance.UNDER_LEVEL_EXP_RATIO;
                }
                else
                {
                    levelIncrease += tmpSteps / (Balance.StepsPerLevel((int)(mapLevel + levelIncrease)) * UnderLevelExpr);
                    tmpSteps = 0;
                }
            }
            return levelIncrease;
        }

        /// <summary>
        /// Builds the same cave GenerateMap builds for this seed and applies the same level-1
        /// override. The value therefore matches that map's MapLevelIncrease, without loading
        /// content or building layers.
        /// </summary>
        public static double GenerateMapLevelIncrease(int level, double mapLevel, bool down, int seed)
        {
            Cave c = Cave.generateCreepingCave(new Random(seed));
            c.calculateLength();

            // Floor 1 always starts at map level 1, whatever mapLevel was passed.
            if (level == 1)
            {
                mapLevel = 1;
            }
            else if (down)
            {
            }
            else
            {
            }
            return CalculateMapLevelIncrease(level, mapLevel, down, c);
        }

        /// <summary>
        /// Same cave and override as GenerateMap. Chests equals the number of chests GenerateMap
        /// places, since totalSize does not change after generation.
        /// </summary>
        public static FloorDataInfo GenerateFloorDataInfo(int level, double mapLevel, bool down, int seed)
        {
            Cave c = Cave.generateCreepingCave(new Random(seed));
            c.calculateLength();

            if (level == 1)
            {
                mapLevel = 1;
            }
            else if (down)
            {
            }
            else
            {
            }
            return new FloorDataInfo()
            {
                LevelIncrease = CalculateMapLevelIncrease(level, mapLevel, down, c),
                Chests = c.totalSize/SizePerChest
            };
        }

        /// <summary>
        /// Fills a Map in the following order. It sets fixed assets, generates the cave from the
        /// seed, computes the level gain, places the portal, chests and barrels, and derives the
        /// layers from the final tiles. It then adds three linked portals, chest entries and a
        /// seeded combat table. The same arguments and seed give the same layout.
        /// </summary>
        public static Map GenerateMap(int level, double mapLevel, bool down, Microsoft.Xna.Framework.Content.ContentManager contentManager, int seed)
        {
            Map map = new Map();
            map.AssetName = "LVL" + level;
            map.Name = "Level " + level;
            map.TileSize = new Point(43, 43);
            map.TextureName = "DungeonTiles";
            map.TilesPerRow = 10;
            map.CombatTextureName = "CombatBkgdDungeon";
            map.LoadTextures(contentManager);
            map.MusicCueName = "DungeonTheme";
            map.CombatMusicCueName = "BattleTheme";

            // Seeded the same way as GenerateMapLevelIncrease and GenerateFloorDataInfo, which
            // lets those predict this map's numbers.
            Cave c = Cave.generateCreepingCave(new Random(seed));
            c.calculateLength();
            if (level == 1)
            {
                map.MapLevel = 1;
            }
            else if (down)
            {
                map.MapLevel = mapLevel;
            }
            else
            {
                map.MapLevel = mapLevel;
            }
            map.MapLevelIncrease = CalculateMapLevelIncrease(level, map.MapLevel, down, c);
            // The order matters because distances accumulate as minimums. The portal lands
            // farthest from both ladders, each chest farthest from the ladders, portal and earlier
            // chests, and barrels fill the remaining far spots. Layers are built afterwards so the
            // portal and barrel tiles show up in them.
            c.addTownPortal();
            for (int i = 0; i < c.totalSize / SizePerChest; i++)
            {
                c.addChest();
            }
            for (int i = 0; i < c.totalSize / SizePerBarrel; i++)
            {
                c.addBarrel();
            }

            // The dimensions use GetUpperBound, which matches the size of every layer array. The
            // last column and row of caveTiles are not part of the map.
            map.MapDimensions = new Point(c.caveTiles.GetUpperBound(0), c.caveTiles.GetUpperBound(1));
            map.BaseLayer = GenerateBaseLayer(c);
            map.FringeLayer = GenerateFringeLayer(c);
            map.ObjectLayer = GenerateObjectLayer(c);
            map.CollisionLayer = GenerateCollisionLayer(c);
            map.SpawnMapPosition = c.upLadders[0];
            map.Portals = new List<Portal>();

            Portal portal1 = new Portal();
            portal1.LandingMapPosition = c.upLadders[0];
            portal1.Name = "Entrance";
            // Floor 1's entrance returns to Map001 at portal P1. Deeper floors return to the
            // previous floor's Exit, and the "LVL" + n names match AssetName, so consecutive
            // floors link to each other.
            if (level == 1)
            {
                portal1.DestinationMapPortalName = "P1";
                portal1.DestinationMapContentName = "Map001";
            }
            else
            {
                portal1.DestinationMapPortalName = "Exit";
                portal1.DestinationMapContentName = "LVL" + (level - 1);
            }
            map.Portals.Add(portal1);
            Portal portal2 = new Portal();
            portal2.LandingMapPosition = c.downLadders[0];
            portal2.Name = "Exit";
            portal2.DestinationMapPortalName = "Entrance";
            portal2.DestinationMapContentName = "LVL" + (level + 1);
            map.Portals.Add(portal2);
            // The town portal carries the floor depth and map level along with its destination.
            Portal portal3 = new Portal();
            portal3.LandingMapPosition = c.townPortal;
            portal3.Name = "TownPortal";
            portal3.DestinationMapPortalName = "P2";
            portal3.DestinationMapContentName = "Map001";
            portal3.MapDepth = level;
            portal3.MapLevel = map.MapLevel;
            map.Portals.Add(portal3);

            map.PortalEntries = new List<MapEntry<Portal>>();
            MapEntry<Portal> portalEntry1 = new MapEntry<Portal>();
            portalEntry1.MapPosition = portal1.LandingMapPosition;
            portalEntry1.ContentName = "Entrance";
            portalEntry1.Content = portal1;
            map.PortalEntries.Add(portalEntry1);
            MapEntry<Portal> portalEntry2 = new MapEntry<Portal>();
            portalEntry2.MapPosition = portal2.LandingMapPosition;
            portalEntry2.ContentName = "Exit";
            portalEntry2.Content = portal2;
            map.PortalEntries.Add(portalEntry2);
            MapEntry<Portal> portalEntry3 = new MapEntry<Portal>();
            portalEntry3.MapPosition = portal3.LandingMapPosition;
            portalEntry3.ContentName = "TownPortal";
            portalEntry3.Content = portal3;
            map.PortalEntries.Add(portalEntry3);
            map.ChestEntries = new List<MapEntry<Chest>>();
            // A fresh Random with the same seed. Each chest takes two draws in order, a texture
            // index and then a chest seed, so reordering them changes every chest after the first.
            Random _rand = new Random(seed);
            for (int i = 0; i < c.chests.Count; i++)
            {
                MapEntry<Chest> tmpEntry = new MapEntry<Chest>();
                tmpEntry.MapPosition = c.chests[i];
                tmpEntry.ContentName = "Chest";
                tmpEntry.Content = new Chest();
                tmpEntry.Content.Name = "Chest";
                // Gold equals the distance value recorded at placement, so chests farther from
                // other features hold more.
                tmpEntry.Content.Gold = c.chestValues[i];
                tmpEntry.Content.Texture = contentManager.Load<Texture2D>(System.IO.Path.Combine("Textures\\Chests", "Chest" + chestNames[_rand.Next(chestNames.Length)]));
                tmpEntry.Content.Seed = _rand.Next();
                // Both bounds truncate. Example: MapLevel 3.5 with a gain of 1.75 gives MinLevel 3
                // and MaxLevel 5.
                tmpEntry.Content.MinLevel = (int)map.MapLevel;
                tmpEntry.Content.MaxLevel = (int)(map.MapLevel + map.MapLevelIncrease);
                map.ChestEntries.Add(tmpEntry);
            }
            map.RandomCombat = new RandomCombat();
            map.RandomCombat.MinTiles = Balance.MIN_TILES;
            map.RandomCombat.EncounterRateRate = Balance.ENCOUNTER_RATE_RATE;
            map.RandomCombat.MaxEncounterRateNum = Balance.MAX_ENCOUNTER_RATE;
            map.RandomCombat.Entries = new List<WeightedContentEntry<Monster>>();
            // Re-seeded so the monster list does not depend on how many draws the chests used.
            _rand = new Random(seed);
            for (int i = 0; i < 30; i++)
            {
                // Monster level is the mapLevel argument truncated to int, not map.MapLevel.
                Monster tmpMon = MonsterGenerator.GenerateMonster(_rand.Next(), (int)mapLevel, contentManager);
                WeightedContentEntry<Monster> tmpEntry = new WeightedContentEntry<Monster>();
                tmpEntry.Content = tmpMon;
                tmpEntry.Count = 1;
                tmpEntry.Weight = 1;
                map.RandomCombat.Entries.Add(tmpEntry);
            }
            // Equals the larger of 40 - level and 10. Level 5 gives 35, and level 30 or above
            // gives 10.
            map.RandomCombat.FleeProbability = 40 - level >10 ? 40 - level : 10;
            map.RandomCombat.MonsterCountRange = new InfiniteCave.GameData.Int32Range(3, 6);
            map.FixedCombatEntries = new List<MapEntry<FixedCombat>>();
            map.PlayerNpcEntries = new List<MapEntry<Player>>();
            map.QuestNpcEntries = new List<MapEntry<QuestNpc>>();
            map.InnEntries = new List<MapEntry<Inn>>();
            map.StoreEntries = new List<MapEntry<Store>>();
            return map;
        }

        /// <summary>
        /// Suffixes appended to "Chest" to form texture names under Textures\Chests; one is picked
        /// per chest.
        /// </summary>
        static string[] chestNames = { "1a", "1b", "1c", "1d", "1e", "1g", "1h" };

        /// <summary>
        /// Builds a row-major tile index array of width GetUpperBound(0) in three passes. Pass one
        /// picks floor tiles and walls next to floor, marking walls two cells from floor with -1.
        /// Pass two fills those -1 cells from their already chosen neighbors, storing the results
        /// negated. Pass three flips the sign back.
        /// </summary>
        public static int[] GenerateBaseLayer(Cave c)
        {
            int[] baseLayer = new int[c.caveTiles.GetUpperBound(0) * c.caveTiles.GetUpperBound(1)];
            for (int j = 0; j < c.caveTiles.GetUpperBound(1); j++)
            {
                for (int i = 0; i < c.caveTiles.GetUpperBound(0); i++)
                {
                    int assetType;
                    switch (c.caveTiles[i, j])
                    {
                        case Cave.CaveTile.FLOOR:
                        case Cave.CaveTile.UPLADDER:
                        case Cave.CaveTile.DOWNLADDER:
                        case Cave.CaveTile.TOWNPORTAL:
                        case Cave.CaveTile.BARREL:
                            // Every non-WALL tile, barrels and ladders included, gets a floor tile
                            // chosen from its wall neighbors.
                            assetType = GetTileType(c, i, j);
                            break;
                        default:
                            assetType = GetWallType(c, i, j);
                            break;
                    }
                    baseLayer[j * c.caveTiles.GetUpperBound(0) + i] = assetType;
                }
            }
            for (int j = 0; j < c.caveTiles.GetUpperBound(1); j++)
            {
                for (int i = 0; i < c.caveTiles.GetUpperBound(0); i++)
                {
                    if (baseLayer[j * c.caveTiles.GetUpperBound(0) + i] == -1)
                    {
                        // The result is stored negated so that cells later in this pass still see
                        // it as a second-ring wall (< 0) rather than a wall next to floor (> 0).
                        // Otherwise their own choices would change with scan order.
                        baseLayer[j * c.caveTiles.GetUpperBound(0) + i] = -GetWallTypeSecond(baseLayer,
                                                                                             c.caveTiles.GetUpperBound(0),
                                                                                             i, j);
                    }
                }
            }
            for (int j = 0; j < c.caveTiles.GetUpperBound(1); j++)
            {
                for (int i = 0; i < c.caveTiles.GetUpperBound(0); i++)
                {
                    if (baseLayer[j * c.caveTiles.GetUpperBound(0) + i] < 0)
                    {
                        baseLayer[j * c.caveTiles.GetUpperBound(0) + i] *= -1;
                    }
                }
            }
            return baseLayer;
        }
        /// <summary>
        /// Returns 69 plus an offset. The four orthogonal neighbors are tested first, in the order
        /// left, up, right, down. Diagonals are tested only when no orthogonal neighbor is WALL.
        /// Example: walls only above and to the right give 71.
        /// </summary>
        public static int GetTileType(Cave c, int x, int y)
        {
            int tileNum = 69;
            if (c[x - 1, y] == Cave.CaveTile.WALL)
            {
                if (c[x, y - 1] == Cave.CaveTile.WALL)
                {
                    return tileNum + 1;
                }
                else if (c[x, y + 1] == Cave.CaveTile.WALL)
                {
                    return tileNum + 3;
                }
                else
                {
                    return tileNum + 8;
                }
            }
            else if (c[x, y - 1] == Cave.CaveTile.WALL)
            {
                if (c[x + 1, y] == Cave.CaveTile.WALL)
                {
                    return tileNum + 2;
                }
                else
                {
                    return tileNum + 5;
                }
            }
            else if (c[x + 1, y] == Cave.CaveTile.WALL)
            {
                if (c[x, y + 1] == Cave.CaveTile.WALL)
                {
                    return tileNum + 4;
                }
                else
                {
                    return tileNum + 7;
                }
            }
            else if (c[x, y + 1] == Cave.CaveTile.WALL)
            {
                return tileNum + 6;
            }
            else if (c[x - 1, y - 1] == Cave.CaveTile.WALL)
            {
                return tileNum + 10;
            }
            else if (c[x + 1, y - 1] == Cave.CaveTile.WALL)
            {
                return tileNum + 9;
            }
            else if (c[x - 1, y + 1] == Cave.CaveTile.WALL)
            {
                return tileNum + 12;
            }
            else if (c[x + 1, y + 1] == Cave.CaveTile.WALL)
            {
                return tileNum + 11;
            }
            else
            {
                return tileNum;
            }
        }

        /// <summary>
        /// Returns 8 plus an offset chosen by which neighbors are not WALL, testing right, left,
        /// down, up, then the diagonals. Example: floor to the right and below gives 54. With all
        /// eight neighbors walls, it returns -1 if any cell on the ring two steps out is not WALL,
        /// and 102 otherwise.
        /// </summary>
        public static int GetWallType(Cave c, int x, int y)
        {
            int wallNum = 8;
            if (c[x + 1, y] != Cave.CaveTile.WALL)
            {
                if (c[x, y + 1] != Cave.CaveTile.WALL)
                {
                    return wallNum + 46;
                }
                else if (c[x, y - 1] != Cave.CaveTile.WALL)
                {
                    return wallNum + 52;
                }
                else
                {
                    return wallNum + 12;
                }
            }
            else if (c[x - 1, y] != Cave.CaveTile.WALL)
            {
                if (c[x, y + 1] != Cave.CaveTile.WALL)
                {
                    return wallNum + 45;
                }
                else if (c[x, y - 1] != Cave.CaveTile.WALL)
                {
                    return wallNum + 51;
                }
                else
                {
                    return wallNum + 21;
                }
            }
            else if (c[x, y + 1] != Cave.CaveTile.WALL)
            {
                return wallNum + 6;
            }
            else if (c[x, y - 1] != Cave.CaveTile.WALL)
            {
                return wallNum + 15;
            }
            else if (c[x + 1, y + 1] != Cave.CaveTile.WALL)
            {
                return wallNum + 2;
            }
            else if (c[x + 1, y - 1] != Cave.CaveTile.WALL)
            {
                return wallNum + 9;
            }
            else if (c[x - 1, y + 1] != Cave.CaveTile.WALL)
            {
                return wallNum + 22;
            }
            else if (c[x - 1, y - 1] != Cave.CaveTile.WALL)
            {
                return wallNum + 16;
            }
            else
            {
                // The two loops cover the full outer ring of the 5×5 square. This one checks its
                // top and bottom rows, and the next checks the side columns of the middle three
                // rows.
                for (int i = -2; i <= 2; i++)
                {
                    if (c[x + i, y - 2] != Cave.CaveTile.WALL || c[x + i, y + 2] != Cave.CaveTile.WALL)
                    {
                        return -1;
                    }
                }
                for (int i = -1; i <= 1; i++)
                {
                    if (c[x - 2, y - i] != Cave.CaveTile.WALL || c[x + 2, y + i] != Cave.CaveTile.WALL)
                    {
                        return -1;
                    }
                }
                return 102;
            }
        }

        /// <summary>
        /// Chooses a tile for a second-ring wall from pass-one results. A value below 0 marks
        /// another second-ring cell, and a positive value other than 102 marks a wall next to
        /// floor. Indices are unchecked; they stay in range because -1 cells lie within two cells
        /// of floor, and the wall margin keeps their neighbors inside the array.
        /// </summary>
        public static int GetWallTypeSecond(int[] tiles, int xLength, int x, int y)
        {
            int wallNum = 8;
            // Runs of second-ring walls are tried first: a horizontal run bordered above or below,
            // then a vertical run bordered left or right. After that come corners formed by
            // orthogonal neighbors, then diagonal-only contacts. Anything else gets 8.
            if (tiles[y * xLength + x + 1] < 0 &&
                tiles[y * xLength + x - 1] < 0)
            {
                if (tiles[(y + 1) * xLength + x] != 102 && tiles[(y + 1) * xLength + x] > 0)
                {
                    return wallNum + 3;
                }
                else if (tiles[(y - 1) * xLength + x] != 102 && tiles[(y - 1) * xLength + x] > 0)
                {
                    return wallNum + 13;
                }
            }
            if (tiles[(y + 1) * xLength + x] < 0 &&
                tiles[(y - 1) * xLength + x] < 0)
            {
                if (tiles[y * xLength + (x - 1)] != 102 && tiles[y * xLength + (x - 1)] > 0)
                {
                    return wallNum + 19;
                }
                else if (tiles[y * xLength + (x + 1)] != 102 && tiles[y * xLength + (x + 1)] > 0)
                {
                    return wallNum + 10;
                }
            }
            if (tiles[y * xLength + x + 1] != 102 && tiles[y * xLength + x + 1] > 0)
            {
                if (tiles[(y + 1) * xLength + x] != 102 && tiles[(y + 1) * xLength + x] > 0)
                {
                    return wallNum + 50;
                }
                else if (tiles[(y - 1) * xLength + x] != 102 && tiles[(y - 1) * xLength + x] > 0)
                {
                    return wallNum + 56;
                }
            }
            else if (tiles[y * xLength + x - 1] != 102 && tiles[y * xLength + x - 1] > 0)
            {
                if (tiles[(y + 1) * xLength + x] != 102 && tiles[(y + 1) * xLength + x] > 0)
                {
                    return wallNum + 49;
                }
                else if (tiles[(y - 1) * xLength + x] != 102 && tiles[(y - 1) * xLength + x] > 0)
                {
                    return wallNum + 55;
                }
            }
            if (tiles[y * xLength + x + 1] < 0)
            {
                if (tiles[(y + 1) * xLength + x + 1] != 102 && tiles[(y + 1) * xLength + x + 1] > 0 &&
                    tiles[(y + 1) * xLength + x] < 0)
                {
                    return wallNum + 0;
                }
                else if (tiles[(y - 1) * xLength + x + 1] != 102 && tiles[(y - 1) * xLength + x + 1] > 0 &&
                         tiles[(y - 1) * xLength + x] < 0)
                {
                    return wallNum + 7;
                }
            }
            if (tiles[y * xLength + x - 1] < 0)
            {
                if (tiles[(y + 1) * xLength + x - 1] != 102 && tiles[(y + 1) * xLength + x - 1] > 0 &&
                    tiles[(y + 1) * xLength + x] < 0)
                {
                    return wallNum + 24;
                }
                else if (tiles[(y - 1) * xLength + x - 1] != 102 && tiles[(y - 1) * xLength + x - 1] > 0 &&
                         tiles[(y - 1) * xLength + x] < 0)
                {
                    return wallNum + 18;
                }
            }
            return wallNum + 0;
        }

        /// <summary>
        /// Puts feature tiles on a separate layer: ladders, town portal and barrels get their own
        /// indices, and FLOOR and WALL get -1.
        /// </summary>
        public static int[] GenerateFringeLayer(Cave c)
        {
            int[] fringeLayer = new int[c.caveTiles.GetUpperBound(0) * c.caveTiles.GetUpperBound(1)];
            for (int j = 0; j < c.caveTiles.GetUpperBound(1); j++)
            {
                for (int i = 0; i < c.caveTiles.GetUpperBound(0); i++)
                {
                    int assetType;
                    switch (c.caveTiles[i,j])
                    {
                        case Cave.CaveTile.FLOOR:
                            assetType = -1;
                            break;
                        case Cave.CaveTile.UPLADDER:
                            assetType = 160;
                            break;
                        case Cave.CaveTile.DOWNLADDER:
                            assetType = 161;
                            break;
                        case Cave.CaveTile.TOWNPORTAL:
                            assetType = 182;
                            break;
                        case Cave.CaveTile.BARREL:
                            assetType = 146;
                            break;
                        default:
                            assetType = -1;
                            break;
                    }
                    fringeLayer[j * c.caveTiles.GetUpperBound(0) + i] = assetType;
                }
            }
            return fringeLayer;
        }

        /// <summary>
        /// Every branch gives -1, so the layer is -1 in every cell whatever the tile.
        /// </summary>
        public static int[] GenerateObjectLayer(Cave c)
        {
            int[] objectLayer = new int[c.caveTiles.GetUpperBound(0) * c.caveTiles.GetUpperBound(1)];
            for (int j = 0; j < c.caveTiles.GetUpperBound(1); j++)
            {
                for (int i = 0; i < c.caveTiles.GetUpperBound(0); i++)
                {
                    int assetType;
                    switch (c.caveTiles[i,j])
                    {
                        case Cave.CaveTile.FLOOR:
                        case Cave.CaveTile.UPLADDER:
                        case Cave.CaveTile.DOWNLADDER:
                        case Cave.CaveTile.TOWNPORTAL:
                            assetType = -1;
                            break;
                        default:
                            assetType = -1;
                            break;
                    }
                    objectLayer[j * c.caveTiles.GetUpperBound(0) + i] = assetType;
                }
            }
            return objectLayer;
        }

        /// <summary>
        /// Gives 0 for floor, ladders and portal.
        /// </summary>
        public static int[] GenerateCollisionLayer(Cave c)
        {
            int[] collisionLayer = new int[c.caveTiles.GetUpperBound(0) * c.caveTiles.GetUpperBound(1)];
            for (int j = 0; j < c.caveTiles.GetUpperBound(1); j++)
            {
                for (int i = 0; i < c.caveTiles.GetUpperBound(0); i++)
                {
                    int collisionType;
                    switch (c.caveTiles[i, j])
                    {
                        case Cave.CaveTile.FLOOR:
                        case Cave.CaveTile.UPLADDER:
                        case Cave.CaveTile.DOWNLADDER:
                        case Cave.CaveTile.TOWNPORTAL:
                            collisionType = 0;
                            break;
                        // BARREL has no case here, so it falls to the default and gets 1 like
                        // WALL.
                        default:
                            collisionType = 1;
                            break;
                    }
                    collisionLayer[j * c.caveTiles.GetUpperBound(0) + i] = collisionType;
                }
            }
            return collisionLayer;
        }
    }

    /// <summary>
    /// Caches generated maps per floor level. RemoveGeneratedMaps must run first, because it
    /// creates the dictionary that every other member uses.
    /// </summary>
    class MapGeneratorManager
    {
        /// <summary>
        /// Must be set before any thread from GenerateMap runs, because the thread passes it to
        /// MapGenerator.GenerateMap.
        /// </summary>
        public static Microsoft.Xna.Framework.Content.ContentManager ContentManager = null;

        /// <summary>
        /// Pairs a floor's generating thread with its map. Result stays null until the thread
        /// finishes, and Thread is null for maps stored through SetMap.
        /// </summary>
        class MapGenerationThreadWrapper
        {
            public System.Threading.Thread Thread;
            public InfiniteCave.GameData.Map Result;
        }

        static Dictionary<int, MapGenerationThreadWrapper> GeneratedMaps;
        public static void RemoveGeneratedMaps() { GeneratedMaps = new Dictionary<int, MapGenerationThreadWrapper>(); }
        /// <summary>
        /// Dictionary.Add throws if the floor level already has an entry, whether built or still
        /// pending.
        /// </summary>
        public static void SetMap(int floorLevel, InfiniteCave.GameData.Map newMap)
        { GeneratedMaps.Add(floorLevel, new MapGenerationThreadWrapper() { Thread = null, Result = newMap }); }
        /// <summary>
        /// Creates the entry and an unstarted thread, then returns it; the caller starts it and
        /// waits for it before reading the map. It returns null when the floor already has an
        /// entry. Generated maps always use down = true.
        /// </summary>
        public static System.Threading.Thread GenerateMap(int FloorLevel, double mapLevel, int seed)
        {
            if (!GeneratedMaps.ContainsKey(FloorLevel))
            {
                GeneratedMaps[FloorLevel] = new MapGenerationThreadWrapper();
                // The delegate looks up GeneratedMaps[FloorLevel] when it runs. The entry must
                // therefore still exist, and the dictionary must not have been replaced, until the
                // thread finishes.
                System.Threading.ThreadStart mgInst = delegate
                {
                    GeneratedMaps[FloorLevel].Result = MapGenerator.GenerateMap(FloorLevel, mapLevel, true, ContentManager, seed);
                };
                GeneratedMaps[FloorLevel].Thread = new System.Threading.Thread(mgInst);
                return GeneratedMaps[FloorLevel].Thread;
            }
            return null;
        }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown floor, and returns null while that floor's
        /// thread has not finished.
        /// </summary>
        public static InfiniteCave.GameData.Map GetMap(int FloorLevel) { return GeneratedMaps[FloorLevel]. Result; }
        public static void FreeMap(int FloorLevel)
        {
            // Dictionary.Remove returns false for a missing key rather than throwing, so freeing
            // an absent floor is harmless.
            GeneratedMaps.Remove(FloorLevel);
        }
        /// <summary>
        /// Frees only the floors exactly two away, keeping the current floor and the floors one
        /// away.
        /// </summary>
        public static void FreeMaps(int currentLevel)
        {
            FreeMap(currentLevel - 2);
            FreeMap(currentLevel + 2);
        }
    }
}
