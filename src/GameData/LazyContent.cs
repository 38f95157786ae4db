namespace InfiniteCave.GameData
{
    /// <summary>
    /// Loads an asset that data names, on its first use, through the game's content manager.
    /// </summary>
    static class LazyContent
    {
        /// <summary>
        /// The asset in the field, loaded into it by name while it is still empty.
        /// </summary>
        public static T Load<T>(ref T field, string assetName) where T : class
        {
            if (field == null && !string.IsNullOrEmpty(assetName))
            {
                field = GearGenerator.ContentManager.Load<T>(assetName);
            }
            return field;
        }
    }
}
