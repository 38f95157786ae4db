/*
 * Base for dialogue screens tied to a map character. It rejects a null MapEntry or one with no
 * Content, keeps both the entry and its character for subclasses, and uses the character's name as
 * the dialogue title.
 */
using InfiniteCave.GameData;
using System;

namespace InfiniteCave
{
    abstract class NpcScreen<T> : DialogueScreen
        where T : Character
    {
        protected MapEntry<T> mapEntry;
        protected Character character;

        public NpcScreen(MapEntry<T> mapEntry)
        {
            if (mapEntry == null)
            {
                throw new ArgumentNullException("mapEntry");
            }

            this.mapEntry = mapEntry;
            character = mapEntry.Content;

            if (character == null)
            {
                throw new ArgumentNullException("NpcScreen requires a MapEntry with a character.");
            }

            TitleText = character.Name;
        }
    }
}
