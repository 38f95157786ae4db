/*
 * Holds display fields that summarize one save file. The lowest floor is kept both as text and as
 * an integer.
 */
namespace InfiniteCave
{
    public class SaveGameDescription
    {
        public string FileName { get; set; }
        public string MaxCharacterDescription { get; set; }
        public string LowestFloorLevelString { get; set; }
        public int LowestFloorLevelInt { get; set; }
        public string ElapsedTime { get; set; }

        public SaveGameDescription()
        {
        }
    }
}
