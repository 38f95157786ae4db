/*
 * Keeps floating status texts, such as damage numbers, above each combatant. AddCombatant
 * registers a combatant and AddAnimation queues texts for it. Update ages, raises and stacks the
 * texts, and Draw renders them from the same per-combatant lists. A text's clock starts on the
 * first Update after it is queued, and it starts rising 0.2 seconds later. It grows in over its
 * first 0.2 seconds and is removed at 1.5 seconds. Later list entries are newer, and older entries
 * are kept above them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace InfiniteCave
{
    /// <summary>
    /// Manages basic status animations above characters like Damage, Missed,
    /// and other such animations
    /// </summary>
    class StatusAnimations
    {
        #region Members

        //The status animations for the indicated character
        Dictionary<Combatant, List<StatusAnimation>> statusAnimations;

        #endregion //Members

        #region Subdefinitions

        /// <summary>
        /// One queued text. StartTime stays zero until the first Update, and Height is how far the
        /// text has risen above the combatant's position.
        /// </summary>
        private class StatusAnimation
        {
            public string Text;//Text of the animation
            public float Scalar;//Font scalar used - unsmoothed
            public Color Color;
            public TimeSpan StartTime;
            public float Height;
            /// <summary>
            /// Spacing this entry forces on the older entry before it in the list: 70% of the
            /// font's measured height times Scalar.
            /// </summary>
            public float TextHeight;
        }

        #endregion //Subdefinitions

        public StatusAnimations()
        {
            statusAnimations = new Dictionary<Combatant,List<StatusAnimation>>();
        }

        public void AddCombatant(Combatant c)
        {
            // Call once per combatant before AddAnimation, because Dictionary.Add throws on a
            // duplicate combatant and AddAnimation's indexer throws for an unregistered one.
            statusAnimations.Add(c, new List<StatusAnimation>());
        }

        public void AddAnimation(Combatant c, string text, float scalar, Color color)
        {
            statusAnimations[c].Add(new StatusAnimation()
                {
                    Text = text, 
                    Scalar = scalar,
                    Color = color,
                    TextHeight = Fonts.DamageFont.MeasureString(text).Y * .7f*scalar
                });
        }

        public bool Update(GameTime gameTime)
        {
            foreach(Combatant c in statusAnimations.Keys)
            {
                for (int a = 0; a < statusAnimations[c].Count; a++)
                {
                    StatusAnimation status = statusAnimations[c][a];
                    // StartTime is set here so the lifetime counts from the first processed frame,
                    // not from when the text was queued.
                    if (status.StartTime.TotalMilliseconds == 0)
                    {
                        status.StartTime = gameTime.TotalGameTime;
                    }
                    {
                        // Rises only after 0.2 seconds of age, by at most one frame's time. At age
                        // 0.1 the rise is 0; after that, a 16 ms frame adds 0.016 × 40 = 0.64.
                        float baseMovement = Math.Max((float)Math.Min(gameTime.ElapsedGameTime.TotalSeconds,
                            (gameTime.TotalGameTime - status.StartTime).TotalSeconds-.2), 0);
                        float heightMovement = baseMovement * 40;
                        status.Height += heightMovement;
                        // Every entry but the newest is pushed to at least the next entry's height
                        // plus that entry's TextHeight. That TextHeight is scaled by a grow-in
                        // factor that goes from 0 at age 0 to 1 from 0.2 seconds on.
                        if(a != statusAnimations[c].Count-1)
                        {
                            float floatMovement = 5 * Math.Min(.2f, (float)(gameTime.TotalGameTime - status.StartTime).TotalSeconds);
                            statusAnimations[c][a].Height = Math.Max(statusAnimations[c][a].Height,
                                statusAnimations[c][a+1].Height + statusAnimations[c][a+1].TextHeight * floatMovement);
                        }
                    }

                    if ((gameTime.TotalGameTime-status.StartTime).TotalSeconds >= 1.5)
                    {
                        // Decrementing a keeps the loop on the entry that shifted into the removed
                        // slot.
                        statusAnimations[c].RemoveAt(a);
                        a--;
                    }
                }
            }

            return false;
        }

        public void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Session.ScreenManager.SpriteBatch;
            foreach (Combatant c in statusAnimations.Keys)
            {
                foreach(StatusAnimation status in statusAnimations[c])
                {
                    Vector2 textSize = Fonts.DamageFont.MeasureString(status.Text);
                    // Same grow-in factor as Update. It stretches the text vertically and lifts it
                    // by TextHeight, and the layer depth rises from 0 toward 0.09 over the
                    // 1.5-second life.
                    float floatMovement = 5 * Math.Min(.2f, (float)(gameTime.TotalGameTime - status.StartTime).TotalSeconds);
                    Fonts.DrawBorderedText(spriteBatch, Fonts.DamageFont, status.Text, c.Position - new Vector2(
                        textSize.X / 2, status.Height + floatMovement*status.TextHeight), status.Color, Color.Black,
                        0, new Vector2(0, 0), new Vector2(status.Scalar, status.Scalar*floatMovement), SpriteEffects.None,
                        .09f * ((float)(gameTime.TotalGameTime - status.StartTime).TotalSeconds / 1.5f), 2,
                        111,
                        692);
                }
            }
        }
    }
}
