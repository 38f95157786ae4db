using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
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
        /// Adds a skill to the gear's combined skill. The first skill, or one marked isBase (the
        /// base-type skill, which GearGenerator adds after the benefit skills), becomes ItemSkill;
        /// the other skills are merged into it: their actives are appended, and their main passive
        /// joins ItemSkill's main passive (or becomes it when ItemSkill has none).
        /// </summary>
        public void AddSkill(Skill skill, bool isBase = false)
        {
            if (ItemSkill == null)
            {
                ItemSkill = skill;
            }
            else if (isBase)
            {
                Skill merged = ItemSkill;
                ItemSkill = skill;
                MergeSkill(merged);
            }
            else
            {
                MergeSkill(skill);
            }
        }

        /// <summary>
        /// Merges a skill into ItemSkill. Actives move over behind ItemSkill's own, so the
        /// "BaseSkill:'this' ActiveNumber:'k'" responses of the moved passive are renumbered.
        /// </summary>
        private void MergeSkill(Skill skill)
        {
            int offset = ItemSkill.ActiveSkills.Count;
            foreach (ActiveSkill activeSkill in skill.ActiveSkills)
            {
                activeSkill.OriginSkill = ItemSkill;
                ItemSkill.ActiveSkills.Add(activeSkill);
            }
            if (ItemSkill.MainActive == -1 && skill.MainActive != -1)
            {
                ItemSkill.MainActive = offset + skill.MainActive;
            }
            if (skill.MainPassive == -1)
            {
                return;
            }
            SkillEffect passive = skill.GetMainPassive();
            foreach (ResponseEffect response in passive.ResponseEffects)
            {
                if (response.Response != null && response.Response.Contains("BaseSkill:'this'"))
                {
                    response.Response = Regex.Replace(response.Response, @"ActiveNumber:'(\d+)'",
                        match => "ActiveNumber:'" + (int.Parse(match.Groups[1].Value) + offset) + "'");
                }
            }
            if (ItemSkill.MainPassive == -1)
            {
                passive.OriginSkill = ItemSkill;
                ItemSkill.SkillEffects.Add(passive);
                ItemSkill.MainPassive = ItemSkill.SkillEffects.Count - 1;
                return;
            }
            SkillEffect main = ItemSkill.GetMainPassive();
            main.ResponseEffects.AddRange(passive.ResponseEffects);
            main.SkillModifiers.AddRange(passive.SkillModifiers);
            main.StatEffects.AddRange(passive.StatEffects);
            main.DeltaEffects.AddRange(passive.DeltaEffects);
            main.ControlEffects.AddRange(passive.ControlEffects);
        }

        /// <summary>
        /// Gear is equal when its AssetName is (the same asset name rebuilds the same gear).
        /// </summary>
        public override bool Equals(object obj)
        {
            Gear other = obj as Gear;
            return other != null && other.AssetName == AssetName;
        }

        /// <summary>
        /// A hash that agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return AssetName == null ? 0 : AssetName.GetHashCode();
        }
    }
}
