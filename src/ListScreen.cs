using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// TODO
    /// </summary>
    abstract class ListScreen<T> : GameScreen
    {
        public abstract System.Collections.ObjectModel.ReadOnlyCollection<T> GetDataList();

        protected abstract void DrawEntry(T entry, Vector2 position, bool isSelected);

        protected abstract void DrawSelectedDescription(T entry);

        protected abstract void DrawColumnHeaders();

        protected virtual void SelectTriggered(T entry)
        {
        }

        protected virtual void ButtonYPressed(T entry)
        {
        }

        protected virtual void ButtonXPressed(T entry)
        {
        }

        protected virtual void BackTriggered()
        {
        }

        protected virtual void PageScreenLeft()
        {
        }

        protected virtual void PageScreenRight()
        {
        }
    }
}
