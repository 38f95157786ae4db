using System;
using System.Linq;
using InfiniteCave;
using InfiniteCave.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The party screens in a new game of the real game, reached as a player does: a portrait
    /// opens the statistics, and from there the equipment, the inventory and the skills.
    /// </summary>
    [Collection("Game")]
    public class PartyScreenTests : GameSessionTest
    {
        public PartyScreenTests(GameFixture fixture) : base(fixture)
        {
            // a new game, with the first quest's dialogue and rewards closed
            AddNewGame();
            SettleInTown();
        }

        #region Helpers

        /// <summary>
        /// Taps the hud portrait of the member at index and returns the statistics it opened.
        /// </summary>
        private StatisticsScreen TapPortrait(int index)
        {
            Tap(Hud.GetPanelBounds(index, Session.Party.Players.Count).Center);
            Frame();
            return Assert.IsType<StatisticsScreen>(Top);
        }

        private static int CountOf(Gear gear)
        {
            ContentEntry<Gear> entry = Session.Party.Inventory.FirstOrDefault(e => gear.Equals(e.Content));
            return entry == null ? 0 : entry.Count;
        }

        #endregion

        [Fact]
        public void EquippingAWeaponOnTheSwapScreenRaisesTheMembersWeaponPower()
        {
            // the warrior's weapon taken off into the inventory
            Player warrior = Session.Party.Players[0];
            Weapon weapon = warrior.GetEquippedWeapon();
            warrior.Unequip(weapon);
            Session.Party.AddToInventory(weapon, 1);
            Session.RecalculateStats();
            int powerBefore = Session.Party.partyCalculator[warrior, "[WPP]"];

            // portrait → statistics → equipment (V) → weapon slot (Enter) → equip (Enter)
            TapPortrait(0);
            Press(Keys.V);
            Assert.IsType<EquipmentScreen>(Top);
            Press(Keys.Enter);
            Assert.IsType<EquipmentSwapScreen>(Top);
            Press(Keys.Enter);

            Assert.IsType<EquipmentScreen>(Top);
            Assert.Same(weapon, warrior.GetEquippedWeapon());
            Assert.Equal(0, CountOf(weapon));
            Assert.True(Session.Party.partyCalculator[warrior, "[WPP]"] > powerBefore);
        }

        [Fact]
        public void APotionUsedOutsideCombatHealsItsTargetAndIsUsedUp()
        {
            Gear potion = GearGenerator.GenerateGear("GearSpaces\\ItemSpaces\\Potions", 1, 0);
            Assert.IsType<Item>(potion);
            Session.Party.AddToInventory(potion, 2);
            Player rogue = Session.Party.Players[2];
            rogue.CurrentStatus["CHP"] = 1;

            // portrait → statistics → potions (E) → use (Enter) → the third member (Down, Down, Enter)
            TapPortrait(0);
            Press(Keys.E);
            Assert.IsType<InventoryScreen>(Top);
            Press(Keys.Enter);
            Assert.IsType<PlayerSelectionScreen>(Top);
            Press(Keys.Down, 2);
            Press(Keys.Enter);

            Assert.IsType<InventoryScreen>(Top);
            Assert.True(rogue.CurrentStatus["CHP"] > 1);
            Assert.Equal(1, CountOf(potion));
        }

        [Fact]
        public void AHealSkillUsedOutsideCombatHealsItsTargetAndPaysItsCost()
        {
            Player cleric = Session.Party.Players[3];
            foreach (Player member in Session.Party.Players)
            {
                member.CurrentStatus["CHP"] = 1;
            }
            // one fallen member, for a revive
            Session.Party.Players[2].CurrentStatus["CHP"] = 0;

            // a new cleric has no skill yet: it gains a level in the Heal skill set
            // (levels are added until a skill usable outside combat comes)
            for (int i = 0; i < 10 && !cleric.Skills.Any(skill => skill.UsableOutsideCombat); i++)
            {
                LevelGenerator.AddLevel(LevelGenerator.GenerateLevelDescriptions(cleric).First(choice => choice.SkillSet.Name == "Heal"), cleric);
            }
            Session.RecalculateStats();
            int magicBefore = cleric.CurrentStatus["CMP"];

            // the heal is the first skill the cleric can use outside combat
            SkillScreen skills;
            TapPortrait(3);
            Press(Keys.Enter);
            skills = Assert.IsType<SkillScreen>(Top);
            int heal = skills.GetDataList().ToList().FindIndex(skill => skill.UsableOutsideCombat &&
                Session.Party.IsSkillUsable(Session.Party.Combatants[3], skill));
            Assert.True(heal >= 0);

            // skills → the heal (Down × heal, Enter) → the first member it may be used on (Enter)
            Press(Keys.Down, heal);
            Press(Keys.Enter);
            PlayerSelectionScreen selection = Assert.IsType<PlayerSelectionScreen>(Top);
            int target = Session.Party.Combatants.FindIndex(member => selection.CanTarget(member));
            int healthBefore = Session.Party.Players[target].CurrentStatus["CHP"];
            Press(Keys.Down, target);
            Press(Keys.Enter);

            Assert.IsType<SkillScreen>(Top);
            Assert.True(Session.Party.Players[target].CurrentStatus["CHP"] > healthBefore);
            Assert.True(cleric.CurrentStatus["CMP"] < magicBefore);
        }

        [Fact]
        public void ADroppedItemLeavesTheInventory()
        {
            Gear potion = GearGenerator.GenerateGear("GearSpaces\\ItemSpaces\\Potions", 1, 0);
            Session.Party.AddToInventory(potion, 1);
            Assert.True(potion.IsDroppable);

            // portrait → statistics → potions (E) → drop (X)
            TapPortrait(0);
            Press(Keys.E);
            Assert.IsType<InventoryScreen>(Top);
            Press(Keys.X);

            Assert.Equal(0, CountOf(potion));
        }
    }
}
