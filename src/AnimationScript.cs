/*
 * Runs a combat animation script in which each inner list of strings is one thread of
 * comma-separated commands, and the first field of each command names it. AnimationScript starts
 * thread 0, and every frame Update advances the BattleAnimation objects of each thread. It then
 * lets each unfinished thread run its commands until one blocks. Commands may start further
 * threads that join the same pass. Draw renders the live animations of every thread.
 * GenerateTextOutput walks the same script without animating and turns death and status commands
 * into log lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace InfiniteCave
{
    public class AnimationScript
    {
        /// <summary>
        /// Selected by name through StringToPath from the seventh field of a Projectile command,
        /// and Normal when that field is absent.
        /// </summary>
        public enum ProjectilePathType
        {
            Normal,
            Reversed,
            Link
        }
        /// <summary>
        /// One cursor into one script list: it runs that list's commands in order and keeps the
        /// animations it started.
        /// </summary>
        private class AnimationThread
        {
            /// <summary>
            /// Color names a script may use; a name not in this table makes the dictionary indexer
            /// throw KeyNotFoundException.
            /// </summary>
            private static Dictionary<string, Color> StringToColors = new Dictionary<string, Color>
            { { "White", Color.White },
                { "Red", Color.Red },
                { "LightRed", Color.Tomato },
                { "Green", Color.Green },
                { "LightGreen", Color.LightGreen },
                { "Black", Color.Black },
                { "Gray", Color.Gray },
                { "Blue", Color.Blue },
                { "LightBlue", Color.LightBlue },
                { "LightBrown", Color.SandyBrown },
                { "Brown", Color.Brown }
            };
            private static Dictionary<string, ProjectilePathType> StringToPath = new Dictionary<string, ProjectilePathType>
            {
                { "Normal", ProjectilePathType.Normal },
                { "Reversed", ProjectilePathType.Reversed },
                { "Link", ProjectilePathType.Link}
            };

            private int thread;
            /// <summary>
            /// Index of the next command in script[thread]; it also serves as the key for the
            /// animation that command starts, so Wait can refer to it.
            /// </summary>
            private int line;
            /// <summary>
            /// Animations stay here after they finish, because Wait and End check their finished
            /// flags.
            /// </summary>
            private Dictionary<int, BattleAnimation> currentAnimations;
            private AnimationScript parent;
            /// <summary>
            /// Set only by an End command once all of this thread's animations have finished; the
            /// owner then stops calling Update on it.
            /// </summary>
            public bool finished;

            public AnimationThread(int line, AnimationScript parent, int thread)
            {
                this.line = line;
                this.parent = parent;
                this.thread = thread;
                currentAnimations = new Dictionary<int, BattleAnimation>();
                finished = false;
            }

            public void UpdateAnimations(GameTime gameTime)
            {
                // The order of dictionary values decides update order; finished animations are
                // skipped but kept.
                foreach (BattleAnimation animation in currentAnimations.Values)
                {
                    if (!animation.finished)
                    {
                        animation.Update(gameTime);
                    }
                }
            }

            /// <summary>
            /// Runs commands one after another in a single call until one blocks (done) or End
            /// completes, so every command before a Wait starts in the same frame; returns the
            /// threads started meanwhile.
            /// </summary>
            public List<AnimationThread> Update()
            { 
                List<AnimationThread> newThreads = new List<AnimationThread>();
                bool done = false;
                while (!finished && !done)
                {
                    string[] elements = parent.script[thread][line].Split(',');
                    switch (elements[0])
                    {
                        case "End":
                            // End blocks while any animation of this thread is unfinished, and it
                            // never advances line, so the next frame checks it again.
                            foreach (BattleAnimation animation in currentAnimations.Values)
                            {
                                if (!animation.finished)
                                {
                                    done = true;
                                }
                            }
                            if (!done)
                            {
                                finished = true;
                            }
                            break;
                        case "MoveDelta":
                            // Target is the combatant's current position plus (field 2, field 3):
                            // at (100,50), "MoveDelta,0,20,-10" moves it to (120,40).
                            currentAnimations.Add(line, new BattleAnimation(parent.combatants[Int32.Parse(elements[1])],
                                parent.combatants[Int32.Parse(elements[1])].Position + new Vector2(Int32.Parse(elements[2]), Int32.Parse(elements[3]))));
                            line++;
                            break;
                        case "Approach":
                            // Moves combatant field 1 toward combatant field 2; the third argument
                            // defaults to 800 when the command has no fourth field.
                            currentAnimations.Add(line, new BattleAnimation(parent.combatants[Int32.Parse(elements[1])],
                                parent.combatants[Int32.Parse(elements[2])],
                                elements.Length > 3 ? Int32.Parse(elements[3]) : 800));
                            line++;
                            break;
                        case "Return":
                            currentAnimations.Add(line, new BattleAnimation(parent.combatants[Int32.Parse(elements[1])],
                                parent.combatants[Int32.Parse(elements[1])].OriginalPosition));
                            line++;
                            break;
                        case "Animate":
                            currentAnimations.Add(line, new BattleAnimation(parent.combatants[Int32.Parse(elements[1])],
                                elements[2], false, elements.Length > 3));
                            line++;
                            break;
                        case "Idle":
                            currentAnimations.Add(line, new BattleAnimation(parent.combatants[Int32.Parse(elements[1])]));
                            line++;
                            break;
                        case "SetIdle":
                            currentAnimations.Add(line, new BattleAnimation(parent.combatants[Int32.Parse(elements[1])],
                                elements[2], true, false));
                            line++;
                            break;
                        case "OverlayCombatant":
                            currentAnimations.Add(line, new BattleAnimation(Int32.Parse(elements[2]),
                                Int32.Parse(elements[3]), parent.combatants[Int32.Parse(elements[1])],
                                (elements.Length > 4 ? StringToColors[elements[4]] : Color.White),
                                (elements.Length > 5 ? bool.Parse(elements[5]) : false),
                                (elements.Length > 6 ? bool.Parse(elements[6]) : false)));
                            line++;
                            break;
                        case "Overlay":
                            currentAnimations.Add(line, new BattleAnimation(Int32.Parse(elements[1]),
                                Int32.Parse(elements[2]), parent.combatants[Int32.Parse(elements[3])].Position));
                            line++;
                            break;
                        case "Projectile":
                            currentAnimations.Add(line, new BattleAnimation(Int32.Parse(elements[3]),
                                Int32.Parse(elements[4]), parent.combatants[Int32.Parse(elements[1])],
                                parent.combatants[Int32.Parse(elements[2])],
                                (elements.Length > 5 ? StringToColors[elements[5]] : Color.White),
                                (elements.Length > 6 ? StringToPath[elements[6]] : ProjectilePathType.Normal)));
                            line++;
                            break;
                        case "Wait":
                            // Field 1 is the line number of an earlier command in this thread that
                            // started an animation; any other number makes the indexer throw
                            // KeyNotFoundException.
                            if (!currentAnimations[Int32.Parse(elements[1])].finished)
                            {
                                done = true;
                            }
                            else
                            {
                                line++;
                            }
                            break;
                        case "WaitTime":
                            // While the timer runs, this line is read again every frame, and the
                            // key check makes sure the timer for field 1 is created only on the
                            // first visit.
                            if (!currentAnimations.ContainsKey(line))
                            {
                                currentAnimations.Add(line, new BattleAnimation(Int32.Parse(elements[1])));
                            }
                            if (!currentAnimations[line].finished)
                            {
                                done = true;
                            }
                            else
                            {
                                line++;
                            }
                            break;
                        case "Play":
                            AudioManager.PlayCue(elements[1]);
                            line++;
                            break;
                        case "PlayWeapon":
                            GameData.Weapon weapon = parent.combatants[Int32.Parse(elements[1])].Character.GetEquippedWeapon();
                            // With no equipped weapon a temporary weapon supplies the staff cues;
                            // an unknown field 2 plays nothing, but the line still advances.
                            if (weapon == null)
                            {
                                weapon = new GameData.Weapon { SwingCueName = "StaffSwing", HitCueName = "StaffHit", BlockCueName = "StaffBlock" };
                            }
                            switch (elements[2])
                            {
                                case "WeaponSwing":
                                    AudioManager.PlayCue(weapon.SwingCueName);
                                    break;
                                case "WeaponHit":
                                    AudioManager.PlayCue(weapon.HitCueName);
                                    break;
                                case "WeaponMiss":
                                    AudioManager.PlayCue(weapon.BlockCueName);
                                    break;
                            }
                            line++;
                            break;
                        case "StatDelta":
                            // Adds field 3, which may be negative, to the status entry that field
                            // 2 names; nothing clamps the result.
                            parent.combatants[Int32.Parse(elements[1])].CurrentStatus[elements[2]] += Int32.Parse(elements[3]);
                            line++;
                            break;
                        case "SetDeath":
                            parent.combatants[Int32.Parse(elements[1])].IsDeadOrDying = bool.Parse(elements[2]);
                            line++;
                            break;
                        case "StatusAnimation":
                            // The scale is parsed with the invariant culture so "0.5" reads the
                            // same in every locale; it defaults to 1 and the color to White.
                            CombatEngine.StatusAnimations.AddAnimation(parent.combatants[Int32.Parse(elements[1])],
                                elements[2], (elements.Length > 3 ? float.Parse(elements[3], CultureInfo.InvariantCulture) : 1), (elements.Length > 4 ? StringToColors[elements[4]] : Color.White));
                            line++;
                            break;
                        case "StartThread":
                            newThreads.Add(new AnimationThread(0, parent, Int32.Parse(elements[1])));
                            line++;
                            break;
                        default:
                            return null;
                    }
                }
                return newThreads;
            }

            public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
            {
                foreach (BattleAnimation animation in currentAnimations.Values)
                {
                    if (!animation.finished)
                    {
                        animation.Draw(spriteBatch, gameTime);
                    }
                }
            }
        }

        /// <summary>
        /// Outer index is the thread number used by StartThread; inner index is the line within
        /// that thread.
        /// </summary>
        private List<List<string>> script;
        private List<Combatant> combatants;
        /// <summary>
        /// Threads are only ever added, so finished ones stay here and are still asked to draw.
        /// </summary>
        private List<AnimationThread> threads;

        public AnimationScript(List<List<string>> script, List<Combatant> combatants)
        {
            this.script = script;
            this.combatants = combatants;

            threads = new List<AnimationThread>();
            threads.Add(new AnimationThread(0, this, 0));
        }

        /// <summary>
        /// Returns true only when no thread is unfinished at the start of a frame; animations are
        /// advanced before any command runs, so a Wait can pass in the frame its animation ends.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            Queue<AnimationThread> activeThreads = new Queue<AnimationThread>();
            foreach (AnimationThread thread in threads)
            {
                thread.UpdateAnimations(gameTime);
                if (!thread.finished)
                {
                    activeThreads.Enqueue(thread);
                }
            }

            if (activeThreads.Count == 0)
            {
                return true;
            }

            // A queue lets threads started during this pass run their first commands in the same
            // frame, after the threads already queued.
            while (activeThreads.Count != 0)
            {
                List<AnimationThread> newThreads = activeThreads.Dequeue().Update();
                threads.AddRange(newThreads);
                foreach (AnimationThread thread in newThreads)
                {
                    activeThreads.Enqueue(thread);
                }
            }

            // False means some thread was still active at the start of this frame, even if all
            // threads finished during it.
            return false;
        }

        public void Draw(GameTime gameTime)
        {
            // Every thread draws with the screen manager's shared SpriteBatch.
            SpriteBatch spriteBatch = Session.ScreenManager.SpriteBatch;
            foreach (AnimationThread thread in threads)
            {
                thread.Draw(spriteBatch, gameTime);
            }
        }

        public List<string> GenerateTextOutput()
        {
            return WriteThread(0);
        }

        /// <summary>
        /// Builds the text log for a thread without playing it, and it also puts combatant sprites
        /// straight into their final state.
        /// </summary>
        private List<string> WriteThread(int thread)
        {
            List<string> output = new List<string>();
            for (int i = 0; i < script[thread].Count; i++)
            {
                string[] elements = script[thread][i].Split(',');
                switch (elements[0])
                {
                    case "SetDeath":
                        bool death = bool.Parse(elements[2]);
                        // Besides the log line, sets the default animation to Die or Idle and
                        // jumps the sprite to the end of that animation, so it shows the end state
                        // at once.
                        output.Add(string.Format("{0} {1}", combatants[Int32.Parse(elements[1])].Name, death ? "has fallen." : "regains consciousness."));
                        Combatant actor = combatants[Int32.Parse(elements[1])];
                        actor.DefaultAnimationName = death ? "Die" : "Idle";
                        actor.CombatSprite.PlayAnimation(actor.DefaultAnimationName);
                        actor.CombatSprite.AdvanceToEnd();
                        break;
                    case "StatusAnimation":
                        // A fifth field, the color name, is added to the log line in parentheses:
                        // "Name: text (Red)".
                        if (elements.Length > 4)
                        {
                            output.Add(string.Format("{0}: {1} ({2})", combatants[Int32.Parse(elements[1])].Name, elements[2], elements[4]));
                        }
                        else
                        {
                            output.Add(string.Format("{0}: {1}", combatants[Int32.Parse(elements[1])].Name, elements[2]));
                        }
                        break;
                    case "SetIdle":
                        // SetIdle adds no text; it only applies the idle animation and skips to
                        // its end.
                        Combatant combatant = combatants[Int32.Parse(elements[1])];
                        combatant.DefaultAnimationName = elements[2];
                        combatant.CombatSprite.PlayAnimation(combatant.DefaultAnimationName);
                        combatant.CombatSprite.AdvanceToEnd();
                        break;
                    case "StartThread":
                        // The started thread's lines are inserted at this point, so the log
                        // follows script order rather than timing; commands not handled here, such
                        // as StatDelta, add nothing.
                        output.AddRange(WriteThread(Int32.Parse(elements[1])));
                        break;
                }
            }
            return output;
        }
    }
}
