/*
 * Runs the game: the constructor restores player settings from isolated storage or creates and
 * saves defaults, sets up graphics, audio and the screen manager, and enables banner ads from the
 * trial flag and the deepest floor reached. Settings live in static fields, and every setter
 * writes all of them back through SaveSettings. The file stores the JSON with a SHA-256 digest of
 * those bytes followed by a fixed key; LoadSettings recomputes the digest and only reports a
 * mismatch. Each frame is drawn into a fixed 800x480 render target and then scaled into the area
 * the screen manager computes. In-app billing removes ads on purchase and re-checks ownership on
 * activation, and multiplayer matches are rebuilt into combatants before combat starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using InfiniteCave.GameData;
using Microsoft.AppCenter.Analytics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace InfiniteCave {
  /// <summary>
  /// The running game is kept in the static instance field so static helpers such as IsFullScreen,
  /// AdSize, SetAdSize and TakeBitmapScreenshot can reach its graphics device and screen manager;
  /// calling them before the constructor runs throws a null reference.
  /// </summary>
  public class InfiniteCaveGame : Game {
    GraphicsDeviceManager graphics;
    ScreenManager screenManager;

    /// <summary>
    /// Logical resolution every screen draws in; Draw renders at this size and stretches the result
    /// to the window, so game code never sees the real window size.
    /// </summary>
    public static Rectangle DISPLAY_RECTANGLE = new Rectangle(0, 0, DISPLAY_WIDTH, DISPLAY_HEIGHT);

    /// <summary>
    /// Stays true until ownership of the remove_ads product is seen; together with
    /// DeepestFloorBeforeAds it decides AdEnabled.
    /// </summary>
    public static bool IsTrialMode = true;

    public const int DISPLAY_WIDTH = 800;
    public const int DISPLAY_HEIGHT = 480;
    public static string Version = "1.1.3";
    /// <summary>
    /// Byte count used when checking settings whose stored Version is "1.1.0": LoadSettings hashes
    /// only this many bytes of such files.
    /// </summary>
    public const int HashBugLength = 4096;

    public static bool JoystickControl = false;
    public static bool LeaderboardSet = true;
    public static bool LeaderboardEnabled = true;
    public static bool FilterByLevelRestriction = false;
    public static bool AdEnabled = false;

    public static bool AttemptSignIn = false;
    public static string PlayerId = string.Empty;

    /// <summary>
    /// Ads turn on only when a trial player's deepest floor is strictly greater than this, so
    /// floors 1 to 3 stay ad-free and floor 4 enables them.
    /// </summary>
    public const int DeepestFloorBeforeAds = 3;

    SpriteBatch spriteBatch;
    RenderTarget2D renderTarget;
    GameTime lastGameTime;
    public static System.Threading.Thread saveThread;
    private static InfiniteCaveGame instance;

    public static Guid PlayerGuid;
    public static string LeaderboardName;
    public static string OriginalLeaderboardName;
    public InfiniteCaveGame() {
      LeaderboardService.UpdateEndpointsAsync(false, InfiniteCaveGame.Version, null);

      IsMouseVisible = true;

      // Set before anything can reach the static helpers; Main assigns the same object again.
      instance = this;

      graphics = new GraphicsDeviceManager(this);
      graphics.IsFullScreen = true;

      Content.RootDirectory = "Content";
      AudioManager.Initialize(this);
      screenManager = new ScreenManager(this);
      Components.Add(screenManager);

      // Read before settings are loaded; the ad check below combines it with the trial flag that
      // LoadSettings restores.
      int deepestFloor = Session.DeepestFloor;

      // LoadSettings returns false both when no file exists and when reading throws, so an
      // unreadable file also resets the player to a new guid and random name and overwrites the
      // file.
      if (!LoadSettings()) {
        PlayerGuid = Guid.NewGuid();
        JoystickControl = false;
        LeaderboardSet = true;
        LeaderboardEnabled = true;
        // The generated name is also kept as OriginalLeaderboardName, so later renames leave the
        // first name on record.
        OriginalLeaderboardName = LeaderboardName = GenerateRandomName();
        FilterByLevelRestriction = false;
        IsTrialMode = true;
        AttemptSignIn = false;
        PlayerId = string.Empty;
        InfiniteCaveGame.SaveSettings();
      }
      // Not first time running, so check if we need to post ads
      if (IsTrialMode && deepestFloor > DeepestFloorBeforeAds) {
        AdEnabled = true;
      }
    }

    public static bool IsFullScreen() {
      return instance.graphics.IsFullScreen;
    }

    /// <summary>
    /// Replaces GameSettings.json with the current static values. The settings object is serialized
    /// twice: once into memory to get the bytes that are hashed, and once into the file wrapped
    /// together with the hash. Any exception is sent to analytics and swallowed, so callers cannot
    /// tell whether the save succeeded.
    /// </summary>
    static void SaveSettings() {
      using IsolatedStorageFile storage = GetIsolatedStorage();

      try {
        // CreateFile overwrites an existing settings file rather than appending to it.
        using (var isoStream = storage.CreateFile("GameSettings.json")) {
          using (var writer = new StreamWriter(isoStream)) {
            GameSettings gameSettings = new GameSettings {
              Version = InfiniteCaveGame.Version,
              PlayerGuid = InfiniteCaveGame.PlayerGuid,
              JoystickControl = InfiniteCaveGame.JoystickControl,
              LeaderboardSet = InfiniteCaveGame.LeaderboardSet,
              LeaderboardEnabled = InfiniteCaveGame.LeaderboardEnabled,
              LeaderboardName = InfiniteCaveGame.LeaderboardName,
              OriginalLeaderboardName = InfiniteCaveGame.OriginalLeaderboardName,
              FilterByLevelRestriction = InfiniteCaveGame.FilterByLevelRestriction,
              IsTrialMode = InfiniteCaveGame.IsTrialMode,
              AttemptSignIn = InfiniteCaveGame.AttemptSignIn,
              PlayerId = InfiniteCaveGame.PlayerId
            };

            var serializer = new Newtonsoft.Json.JsonSerializer();

            var mesageAuthenticationCode = "SETTINGS_HASH_KEY_PLACEHOLDER";
            byte[] mesageAuthenticationCodeBytes = Encoding.UTF8.GetBytes(mesageAuthenticationCode);

            byte[] gameDataBytes;

            using (MemoryStream streamWrite = new MemoryStream()) {
              // The writer must be disposed before ToArray so its buffered text reaches the memory
              // stream; reading inside this block could return a short or empty array.
              using (StreamWriter writeStream = new StreamWriter(streamWrite)) {
                serializer.Serialize(writeStream, gameSettings);
              }
              gameDataBytes = streamWrite.ToArray();
            }

            // Hash input is the JSON bytes followed by the key bytes; for example, 300 bytes of
            // JSON and a 20-byte key give a 320-byte buffer with the key starting at offset 300.
            var hashBytes = new byte[gameDataBytes.Length + mesageAuthenticationCodeBytes.Length];
            Buffer.BlockCopy(gameDataBytes, 0, hashBytes, 0, gameDataBytes.Length);
            Buffer.BlockCopy(mesageAuthenticationCodeBytes, 0, hashBytes, gameDataBytes.Length, mesageAuthenticationCodeBytes.Length);

            var hash = new System.Security.Cryptography.SHA256Managed().ComputeHash(hashBytes);

            // The digest is stored as 64 lowercase hex characters without dashes, which is the
            // form LoadSettings compares against.
            HashedGameSettings hashedGameSettings = new HashedGameSettings {
              GameSettings = gameSettings,
              Hash = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower()
            };

            // The file holds an object with GameSettings and Hash properties; LoadSettings
            // extracts the GameSettings part again to hash it.
            serializer.Serialize(writer, hashedGameSettings);
          }
        }
      } catch (Exception e) {
        SendErrorEvent("SaveSettings", e);
      }
    }

    /// <summary>
    /// Returns true only when the file exists and was read without an exception; a missing file
    /// returns false and leaves the statics untouched. Values are applied before the digest is
    /// checked, so a mismatched file still takes effect and only an analytics event is sent.
    /// </summary>
    public static bool LoadSettings() {
      using IsolatedStorageFile storage = GetIsolatedStorage();
      bool hasFile = false;
      try {
        if (storage.FileExists("GameSettings.json")) {
          using (Stream isoStream = storage.OpenFile("GameSettings.json", FileMode.Open)) {
            using (StreamReader reader = new StreamReader(isoStream)) {
              var jsonResult = reader.ReadToEnd();
              // The stored subtree is written back out without formatting, so the digest is
              // computed over the JSON as it sits in the file rather than over a fresh
              // serialization of the object. If the GameSettings property is absent, the indexer
              // yields null and the call throws, which makes the method return false.
              var gameDataJson = Newtonsoft.Json.Linq.JObject.Parse(jsonResult)["GameSettings"].ToString(Newtonsoft.Json.Formatting.None);

              var serializer = new Newtonsoft.Json.JsonSerializer();

              var mesageAuthenticationCode = "SETTINGS_HASH_KEY_PLACEHOLDER";
              byte[] mesageAuthenticationCodeBytes = Encoding.UTF8.GetBytes(mesageAuthenticationCode);

              HashedGameSettings hashedGameSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<HashedGameSettings>(jsonResult);

              var gameDataBytes = Encoding.UTF8.GetBytes(gameDataJson);

              GameSettings gameSettings = hashedGameSettings.GameSettings;
              // For files whose stored Version is "1.1.0" and whose settings JSON is longer than
              // HashBugLength, only the first 4096 bytes are hashed. For example, 5000 bytes from
              // that version hash 4096 bytes plus the key, while 5000 bytes from any other version
              // hash all 5000.
              int lengthOfGameData = gameSettings.Version == "1.1.0" && gameDataBytes.Length > InfiniteCaveGame.HashBugLength ? InfiniteCaveGame.HashBugLength : gameDataBytes.Length;
              var hashBytes = new byte[lengthOfGameData + mesageAuthenticationCodeBytes.Length];
              Buffer.BlockCopy(gameDataBytes, 0, hashBytes, 0, lengthOfGameData);
              Buffer.BlockCopy(mesageAuthenticationCodeBytes, 0, hashBytes, lengthOfGameData, mesageAuthenticationCodeBytes.Length);

              var hash = new System.Security.Cryptography.SHA256Managed().ComputeHash(hashBytes);

              PlayerGuid = gameSettings.PlayerGuid;
              JoystickControl = gameSettings.JoystickControl;
              LeaderboardSet = gameSettings.LeaderboardSet;
              LeaderboardEnabled = gameSettings.LeaderboardEnabled;
              LeaderboardName = gameSettings.LeaderboardName;
              OriginalLeaderboardName = gameSettings.OriginalLeaderboardName;
              FilterByLevelRestriction = gameSettings.FilterByLevelRestriction;
              IsTrialMode = gameSettings.IsTrialMode;
              PlayerId = gameSettings.PlayerId;
              AttemptSignIn = gameSettings.AttemptSignIn;
              hasFile = true;


              if (BitConverter.ToString(hash).Replace("-", string.Empty).ToLower() != hashedGameSettings.Hash) {
                SendUnmatchedHashEvent("LoadSettings");
              }
            }
          }
        }
      } catch (Exception e) {
        SendErrorEvent("LoadSettings", e);
        // Any read or parse failure returns false, which makes the constructor create and save
        // fresh defaults.
        return false;
      }
      return hasFile;
    }

    /// <summary>
    /// Joins one adjective and one animal with no space, e.g. "Iron" and "Falcon" give
    /// "IronFalcon". Dragon, Snake and Wolf appear twice in the second list, so they are picked
    /// twice as often as the other animals.
    /// </summary>
    public static string GenerateRandomName() {
      Random random = new Random();

      string[] firstNames = { "Wild", "Sly", "Great", "Strong", "Couragous", "Smart", "Cunning", "Fire", "Thunder", "Ice", "Water", "Dark", "Light", "Wind", "Earth", "Life", "Power", "Iron", "Steel", "Gold", "Silver", "Evil", "Good", "Happy", "Angry", "Rich", "Fast", "Shiny", "Rock", "Quick", "Agile", "Defiant", "Lucky", "Lunar", "Blessed", "Magma", "Cursed" };

      string[] secondNames = { "Boar", "Bear", "Wolf", "Donkey", "Dragon", "Badger", "Bat", "Beaver", "Bull", "Rooster", "Crab", "Crow", "Deer", "Snake", "Dove", "Eagle", "Fish", "Ferret", "Falcon", "Fox", "Frog", "Goat", "Goose", "Hare", "Hawk", "Horse", "Lion", "Hyena", "Jay", "Dragon", "Llama", "Magpie", "Mouse", "Owl", "Pheasant", "Pig", "Porcupine", "Rabbit", "Raccoon", "Ram", "Rat", "Raven", "Rhino", "Salamander", "Scorpion", "Shark", "Sheep", "Snake", "Spider", "Squirrel", "Starling", "Stingray", "Stork", "Swan", "Tiger", "Toad", "Turtle", "Vulture", "Wolf" };


      return firstNames[random.Next(firstNames.Length)] + secondNames[random.Next(secondNames.Length)];
    }

    /// <summary>
    /// Each toggle and setter here saves immediately, so every call rewrites the whole settings
    /// file.
    /// </summary>
    public static void ToggleControls() {
      JoystickControl = !JoystickControl;
      InfiniteCaveGame.SaveSettings();
    }

    public static void ToggleLeaderboard() {
      SetLeaderboard(!LeaderboardEnabled);
    }

    public static void ToggleFilterGear() {
      FilterByLevelRestriction = !FilterByLevelRestriction;
      InfiniteCaveGame.SaveSettings();
    }

    /// <summary>
    /// Marks the choice as made even when disabling, and posts to the leaderboard only when
    /// enabling.
    /// </summary>
    public static void SetLeaderboard(bool leaderboardEnabled) {
      LeaderboardSet = true;
      LeaderboardEnabled = leaderboardEnabled;
      InfiniteCaveGame.SaveSettings();
      if (LeaderboardEnabled) {
        InfiniteCave.Session.SubmitLeaderboardPost(LeaderboardService.GameState.LEADERBOARD_ENABLED);
      }
    }

    /// <summary>
    /// Shows the current name in a popup, and the result comes back through the SetLeaderboardName
    /// callback.
    /// </summary>
    public static void ChangeLeaderboardName() {
      InfiniteCaveActivity.ShowLeaderboardPopup(LeaderboardName, SetLeaderboardName);
    }

    internal static void OpenWebsite() {
      InfiniteCaveActivity.OpenWebsite();
    }

    private static void SetLeaderboardName(IAsyncResult ar) {
      SetLeaderboardName("");
    }

    private static object RunOnUILock = new object();

    public static void SetAttemptSignIn(bool newAttemptSignIn) {
      AttemptSignIn = newAttemptSignIn;
      InfiniteCaveGame.SaveSettings();
    }

    public static void SetPlayerId(String playerId) {
      PlayerId = playerId;
      InfiniteCaveGame.SaveSettings();
    }

    /// <summary>
    /// Cuts the name to 16 characters first and then drops anything that is not a letter, digit,
    /// whitespace or hyphen, so the stored name can be shorter than 16; for example, "Hero!!Name"
    /// becomes "HeroName". A name that is empty before or after filtering is ignored, and nothing
    /// is saved or posted.
    /// </summary>
    private static void SetLeaderboardName(string newName) {
      if (!string.IsNullOrEmpty(newName)) {
        // Trim name down to a max length
        string trimmedName = newName.Substring(0, Math.Min(newName.Length, 16));
        // Make sure only valid characters are used
        trimmedName = new string(trimmedName.Where(c => Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c) || c == '-').ToArray());
        if (!string.IsNullOrEmpty(trimmedName)) {
            
          InfiniteCaveGame.LeaderboardName = trimmedName;
          InfiniteCaveGame.SaveSettings();
          InfiniteCave.Session.SubmitLeaderboardPost(LeaderboardService.GameState.SET_NAME);
        }
      }
    }

    /// <summary>
    /// While true, HideAd hides the banner only when ads are disabled; setting it false lets HideAd
    /// hide the banner in every case.
    /// </summary>
    public static bool AlwaysShowAd = true;

    /// <summary>
    /// Can only turn ads on; they are turned off only by the purchase paths and by OnActivated.
    /// </summary>
    public static void CheckAd(int deepestFloor) {
      if (IsTrialMode && deepestFloor > DeepestFloorBeforeAds) {
        AdEnabled = true;
      }
    }



    /// <summary>
    /// Background threads are joined first so their work finishes before the session is saved. Play
    /// time from startTime to now is then added to elapsedSeconds, and because OnActivated resets
    /// startTime, time spent away from the game is not counted.
    /// </summary>
    protected override void OnDeactivated(object sender, EventArgs args) {
      screenManager.JoinThreads();
      if (Session.IsActive) {
        Session.SaveSession(null, autoSave: true);
        Session.singleton.elapsedSeconds += (int)(DateTime.Now - Session.singleton.startTime).TotalSeconds;
      }
      base.OnDeactivated(sender, args);
    }
    protected override void OnExiting(object sender, EventArgs args) {
      base.OnExiting(sender, args);
    }
    protected override void OnActivated(object sender, EventArgs args) {
      // Re-checks ownership of remove_ads each time the game returns to the foreground.
      WasItemPurchased(productId);
      int deepestFloor = Session.DeepestFloor;
      // Once the player is no longer in trial, ads that were enabled during the trial are switched
      // off and the banner is hidden.
      if (!IsTrialMode && AdEnabled) {
        AdEnabled = false;
        InfiniteCaveGame.HideAd();
      }
      if (Session.IsActive) {
        Session.singleton.startTime = DateTime.Now;
      }
      base.OnActivated(sender, args);
    }
    /// <summary>
    /// base.Initialize initializes components and runs LoadContent, so the content statics are
    /// filled before the main menu screen is added.
    /// </summary>
    protected override void Initialize() {
      InputManager.Initialize(screenManager);


      base.Initialize();


      // The tile engine works in the fixed logical size, not the window size.
      TileEngine.Viewport = DISPLAY_RECTANGLE;

      screenManager.AddScreen(new MainMenuScreen());
    }

    protected override void LoadContent() {
      // report any previous crash
      try {
        // A failure while reporting an earlier crash is swallowed so it cannot stop content
        // loading.
        LittleWatson.CheckForPreviousException();
      } catch { }

      Viewport viewport = GraphicsDevice.Viewport;
      Window.AllowUserResizing = true;
      // Every window resize recomputes the scaled area that Draw blits into.
      Window.ClientSizeChanged += (object s, EventArgs e) => {
        screenManager.UpdateViewPort();
      };
      

      screenManager.UpdateViewPort();

      // Each load below fills a static field that map, gear, chest, skill and combat code read
      // later, so these loads have to finish before the main menu starts a game.
      Fonts.LoadContent(Content);

      InfiniteCave.GameData.MonsterType.LoadMonsterTypes(Content);

      MapGeneratorManager.ContentManager = Content;

      GearGenerator.ContentManager = Content;

      MaterialGenerator.ContentManager = Content;

      InfiniteCave.GameData.SkillEffect.BaseSkillEffect = Content.Load<InfiniteCave.GameData.SkillEffect>("Combat\\BaseSkillEffects");

      InfiniteCave.GameData.SkillEffect.CreateNormalStatusEffectDictionary(Content.Load<InfiniteCave.GameData.Skill[]>("Combat\\NormalStatusEffects"));

      ChestGenerator.ChestGeneratorInfo = Content.Load<InfiniteCave.GameData.ChestGeneratorInfo>("GearSpaces\\TreasureChestDrops");

      BattleAnimation.SkillAnimations = Content.Load<InfiniteCave.GameData.AnimatingSprite[]>("Combat\\SkillAnimations");

      InfiniteCave.GameData.Skill.BaseSkills = Content.Load<InfiniteCave.GameData.Skill[]>("Combat\\BaseSkills");


      // Sets OriginSkill on each active skill to the base skill that contains it.
      foreach (var skill in InfiniteCave.GameData.Skill.BaseSkills) {
        foreach (var activeSkill in skill.ActiveSkills)
          activeSkill.OriginSkill = skill;
      }
      BattleAnimation.DamageCombatEffectTexture = Content.Load<Texture2D>("Textures\\Combat\\DamageIcon");
      BattleAnimation.HealingCombatEffectTexture = Content.Load<Texture2D>("Textures\\Combat\\HealingIcon");
      TileEngine.MovementArrow = Content.Load<Texture2D>("Textures\\Buttons\\QuantityArrowRight");

      base.LoadContent();
    }

    /// <summary>
    /// Banner height in back-buffer pixels, set through AdSize or SetAdSize.
    /// </summary>
    static int adSize = 0;

    /// <summary>
    /// Creates the banner when ads are enabled and otherwise hands off to HideAd.
    /// </summary>
    internal static void ShowAd() {
      if (InfiniteCaveGame.AdEnabled) {
        InfiniteCaveActivity.CreateBannerAd();
      } else {
        InfiniteCaveGame.HideAd();
      }
    }

    /// <summary>
    /// Hides the banner when ads are disabled or AlwaysShowAd is false; when ads are enabled and
    /// AlwaysShowAd is true, the call does nothing.
    /// </summary>
    internal static void HideAd() {
      if (!InfiniteCaveGame.AdEnabled || !InfiniteCaveGame.AlwaysShowAd) {
        InfiniteCaveActivity.HideBannerAd();
      }
    }

    public static int AdSize {
      get { return adSize; }
      set {
        adSize = value;
        // Setting the size immediately recomputes the screen manager's viewport.
        instance.screenManager.UpdateViewPort();
      }
    }

    /// <summary>
    /// Converts a banner height measured against the apparent window size into viewport pixels. For
    /// example, a 50-pixel banner in a 1000-pixel window with a 1080-pixel viewport gives 1080 * 50
    /// / 1000 = 54. Multiplying before dividing keeps integer precision, and an apparentWindowSize
    /// of zero throws.
    /// </summary>
    public static void SetAdSize(int adSize, int apparentWindowSize) {
      AdSize = instance.graphics.GraphicsDevice.Viewport.Height * adSize / apparentWindowSize;
    }

    public static void StartMultiplayerCombat() {
      instance.StartNewMultiplayerCombat();
    }

    /// <summary>
    /// Creates a new connection for each request and calls Connect; no reference to it is kept
    /// here.
    /// </summary>
    private void StartNewMultiplayerCombat() {
      var multiplayerConnection = new MultiplayerConnection();
      multiplayerConnection.Connect();
    }

    public static void StartMultiplayerCombat(MultiplayerConnection.Match match) {
      // Called on a socket thread: the combat starts on the game's thread.
      Game.Activity.RunOnUiThread(() => instance.StartNewMultiplayerCombat(match));
    }

    /// <summary>
    /// Builds both teams from the character list in MainGameDescription: the local team uses
    /// match.Players[0] and the opposing team match.Players[1], both indexed by character position.
    /// Each of those arrays therefore needs at least as many entries as there are character content
    /// names.
    /// </summary>
    private void StartNewMultiplayerCombat(MultiplayerConnection.Match match) {
      Random rand = new Random();


      GameStartDescription gameStartDescription = Content.Load<GameStartDescription>("MainGameDescription");


      List<Player> allCharacters = new List<Player>();
      foreach (string characterName in gameStartDescription.PlayerContentNames) {
        Player characterPlayer = Content.Load<Player>(Path.Combine("Characters\\Players", characterName));
        allCharacters.Add(characterPlayer);
      }

      List<Combatant> players = new List<Combatant>();
      for (int i = 0; i < allCharacters.Count; i++) {
        // Level, skills and gear come from the match entry, while sprites and portraits are copied
        // from the content character at the same position.
        Player newPlayer = (Player)GeneratePlayer(match.Players[0][i], allCharacters[i].CharacterClass, true);
        newPlayer.CombatSprite = allCharacters[i].CombatSprite;
        newPlayer.ShadowTexture = allCharacters[i].ShadowTexture;
        newPlayer.ActivePortraitTexture = allCharacters[i].ActivePortraitTexture;
        newPlayer.InactivePortraitTexture = allCharacters[i].InactivePortraitTexture;
        newPlayer.UnselectablePortraitTexture = allCharacters[i].UnselectablePortraitTexture;
        // Each local combatant's RandomArtificialIntelligence gets its own seed, drawn from one
        // time-seeded Random.
        ArtificialIntelligence artificial = new RandomArtificialIntelligence(rand.Next());
        Combatant combatant = new CombatantPlayer(newPlayer);
        artificial.Combatant = combatant;
        players.Add(combatant);
      }

      List<Combatant> enemies = new List<Combatant>();
      for (int i = 0; i < allCharacters.Count; i++) {
        Monster newMonster = (Monster)GeneratePlayer(match.Players[1][i], allCharacters[i].CharacterClass, false);
        // The sprite is cloned so shifting it 13 pixels along x and flipping it for the opponent
        // leaves the local player's sprite unchanged.
        newMonster.CombatSprite = (AnimatingSprite)allCharacters[i].CombatSprite.Clone();
        newMonster.CombatSprite.SourceOffset += new Vector2(13, 0);
        newMonster.CombatSprite.IsFlipped = !newMonster.CombatSprite.IsFlipped;
        newMonster.ShadowTexture = allCharacters[i].ShadowTexture;
        // Opponents are driven by MultiplayerArtificialIntelligence, and the AI and combatant are
        // linked in both directions.
        ArtificialIntelligence artificial = new MultiplayerArtificialIntelligence();
        Combatant combatant = new CombatantMonster(newMonster, artificial);
        artificial.Combatant = combatant;
        enemies.Add(combatant);
      }


      // The match seed and FirstPlayer value are passed on, and the replay turn list starts empty.
      CombatEngine.StartMultiplayerCombat(players, enemies, 0, match.Seed, new List<ReplayArtificialIntelligence.TurnChoice>(), match.FirstPlayer);
    }

    /// <summary>
    /// Builds a monster of the given level deterministically from seed. Level-up choices follow the
    /// first non-null of skillWeights, skillChoiceWeights and statChoiceWeights, or are uniform
    /// when all are null. One skill per level is then generated from SkillSeed, and one item per
    /// gear space is equipped, keeping the best of gearChoices candidates when gearPickWeights is
    /// given.
    /// </summary>
    Monster GenerateNormalMonster(int level, CharacterClass characterClass, GearSpace[] equipmentTypes, int seed, double[] skillWeights = null, Dictionary<string, int> skillChoiceWeights = null, Dictionary<string, int> statChoiceWeights = null, int gearLevel = 0, int gearPower = 0, Dictionary<string, int> gearPickWeights = null, int gearChoices = 0) {
      Random rand = new Random(seed);

      Monster monster = new Monster();
      monster.Name = characterClass.Name;
      monster.AssetName = characterClass.Name;
      monster.CharacterLevel = level;
      monster.CharacterClass = characterClass;
      monster.SkillSeed = rand.Next();
      monster.LoadSkills(false);


      // One choice per level above 1, so a level 5 monster records 4 choices.
      for (int i = 1; i < monster.CharacterLevel; ++i) {
        if (skillWeights != null) {
          double random = rand.NextDouble();
          // skillWeights is a cumulative split of [0,1): weights 0.5 and 0.3 give choice 0 below
          // 0.5, choice 1 from 0.5 to 0.8, and choice 2 otherwise.
          if (random < skillWeights[0]) {
            monster.LevelingOrder.AddLevel(0);
          } else if (random < skillWeights[0] + skillWeights[1]) {
            monster.LevelingOrder.AddLevel(1);
          } else {
            monster.LevelingOrder.AddLevel(2);
          }
        } else if (skillChoiceWeights != null) {
          int[] weights = new int[3];
          var levelChoices = LevelGenerator.GenerateLevelDescriptions(monster);
          // Picks the option whose skill space has the highest weight, and ties keep the earlier
          // option. Because max starts at 0, option 0 wins when all weights are zero or negative,
          // and a skill space name missing from the dictionary throws.
          int maxIndex = 0;
          int max = 0;
          for (int j = 0; j < 3; ++j) {
            weights[j] = skillChoiceWeights[levelChoices[j].NewSkill.SkillSpace.Name];
            if (max < weights[j]) {
              max = weights[j];
              maxIndex = j;
            }
          }
          monster.LevelingOrder.AddLevel(maxIndex);
        } else if (statChoiceWeights != null) {
          int[] weights = new int[3];
          var levelChoices = LevelGenerator.GenerateLevelDescriptions(monster);
          int maxIndex = 0;
          int max = 0;
          for (int j = 0; j < 3; ++j) {
            weights[j] = 0;
            // Scores each option as the sum of its stat increases times the weight of each stat
            // name; for example, increases 2 and 1 with weights 3 and 5 score 11.
            for (int k = 0; k < levelChoices[j].StatIncreases.Length; ++k) {
              weights[j] += levelChoices[j].StatIncreases[k] * statChoiceWeights[BasicStatNames.Names[k]];
            }
            if (max < weights[j]) {
              max = weights[j];
              maxIndex = j;
            }
          }
          monster.LevelingOrder.AddLevel(maxIndex);
        } else {
          monster.LevelingOrder.AddLevel(rand.Next(3));
        }
      }

      // Add skills
      Random skillRand = new Random(monster.SkillSeed);
      for (int i = 1; i < monster.CharacterLevel; ++i) {
        // Advances rand once for each unit of the level's choice value, so later gear seeds depend
        // on the leveling order.
        for (int j = 0; j < monster.LevelingOrder[i]; ++j) {
          rand.Next();
        }
        // Each level draws a fresh seed chain from skillRand, so skill i depends only on SkillSeed
        // and the earlier levels; the first levelRand value is discarded before the one that seeds
        // the skill.
        Random levelRand = new Random(skillRand.Next());
        skillRand = new Random(levelRand.Next());

        levelRand.Next();

        // The leveling choice selects which of the class's skill sets the new skill comes from.
        monster.AddSkill(LevelGenerator.GenerateNewSkill(monster.CharacterClass.SkillSets[monster.LevelingOrder[i]], levelRand.Next(), monster, i));
      }

      for (int i = 0; i < equipmentTypes.Length; ++i) {
        if (gearPickWeights != null) {
          // Candidates are scored by summing benefit weight times benefit value, the highest score
          // wins, and ties keep the earlier candidate. With gearChoices of 0, no candidate is made
          // and best stays null.
          Equipment best = null;
          int bestValue = int.MinValue;
          for (int j = 0; j < gearChoices; ++j) {
            List<Benefit> starterBenefits = new List<Benefit>();
            List<int> starterBenefitValues = new List<int>();
            Equipment newGear = (Equipment)GearGenerator.GenerateGear(equipmentTypes[i], gearLevel, rand.Next(), gearPower, starterBenefits, starterBenefitValues);
            int weight = 0;
            for (int k = 0; k < starterBenefits.Count; ++k) {
              weight += gearPickWeights[starterBenefits[k].Name] * starterBenefitValues[k];
            }
            if (weight > bestValue) {
              bestValue = weight;
              best = newGear;
            }
          }
          monster.Equip(best);
        } else {
          monster.Equip((Equipment)GearGenerator.GenerateGear(equipmentTypes[i], gearLevel, rand.Next(), gearPower));
        }
      }
      return monster;
    }

    /// <summary>
    /// Rebuilds a character from a match entry: the level is one more than the length of its
    /// leveling order, so 6 entries give level 7, and the skill seed and gear descriptions are
    /// copied from the entry. isplayer chooses between a Player and a Monster.
    /// </summary>
    FightingCharacter GeneratePlayer(MultiplayerConnection.Character player, CharacterClass characterClass, bool isplayer) {
      Random rand = new Random();

      FightingCharacter newPlayer;
      if (!isplayer)
        newPlayer = new Monster();
      else
        newPlayer = new Player();

      newPlayer.Name = characterClass.Name;
      newPlayer.AssetName = characterClass.Name;
      newPlayer.CharacterLevel = 1 + player.LevelingOrder.Length;
      newPlayer.CharacterClass = characterClass;
      newPlayer.SkillSeed = player.Seed;
      newPlayer.LevelingOrder.Levels = new List<int>(player.LevelingOrder);
      newPlayer.LoadSkills(true);


      for (int i = 1 + newPlayer.LevelingOrder.Levels.Count; i < newPlayer.CharacterLevel; ++i) {
        newPlayer.LevelingOrder.AddLevel(rand.Next(3));
      }
      for (int j = 0; j < player.EquipmentList.Length; ++j) {
        newPlayer.Equip((Equipment)GearGenerator.GenerateGear(player.EquipmentList[j]));
      }
      return newPlayer;
    }

    /// <summary>
    /// Loads each named skill space and, for every generated skill, records each response effect as
    /// "priority, skill, effect index, response index:name" in two parallel lists ordered by
    /// ascending priority.
    /// </summary>
    void ListAllSkills() {
      string[] skillNames = { "AirSlash", "AirSpirit", "ApplyPoison", "ArmorBreak", "AutoBreak", "AutoPoison", "Berserk", "BloodRage", "Boost", "BuffUp", "ChainLightning", "Cover", "Cure", "DarkSpirit", "DefensiveStance", "EarthBarrier", "EarthQuake", "EarthSpirit", "EnchantArmor", "EnchantWeapon", "Finisher", "FireArrows", "FireSpirit", "Heal", "HealthDrain", "LaserArray", "Life", "Lifeforce", "LightSpirit", "Maledict", "ManaDrain", "Momentus", "MultiHit", "OffensiveStance", "QuickHit", "Resiliance", "ShieldBash", "StatBreak", "Taunt", "WaterBarrier", "WaterSpirit", "WaterTorrent" };

      List<string> names = new List<string>();
      List<int> priorities = new List<int>();
      foreach (string skillName in skillNames) {
        SkillSpace skillSpace = Content.Load<SkillSpace>("CharacterClasses\\SkillSpaces\\" + skillName);

        Action<Skill> action = delegate (Skill skill) {
          for (int i = 0; i < skill.SkillEffects.Count; ++i) {
            for (int j = 0; j < skill.SkillEffects[i].ResponseEffects.Count; ++j) {
              int priority = skill.SkillEffects[i].ResponseEffects[j].Priority;
              string name = string.Format("{0}, {1}, {2}, {3}:{4}", priority, skillName, i, j, skill.SkillEffects[i].ResponseEffects[j].Name);
              int k = 0;
              // Stops at the first entry with a higher priority, or at an identical entry;
              // reaching the end appends the new entry.
              for (; k < priorities.Count; ++k) {
                if (priority < priorities[k] || (names[k] == name && priorities[k] == priority))
                  break;
              }
              if (k != priorities.Count) {
                // We need to insert at k
                if (names[k] != name && priorities[k] != priority) {
                  priorities.Insert(k, priority);
                  names.Insert(k, name);
                }
              } else {
                priorities.Insert(k, priority);
                names.Insert(k, name);
              }
            }
          }
        };

        InfiniteCave.Tools.AllSkillGenerator.GenerateAllSkillsInPlace(skillSpace, action);
      }
    }




    protected override void UnloadContent() {
      Fonts.UnloadContent();

      base.UnloadContent();
    }

    /// <summary>
    /// Set by the billing methods. Update turns a non-empty message into a message box on its next
    /// frame and then clears it, so only the latest message set before that frame is shown.
    /// </summary>
    static string ShowAlertMessage = string.Empty;
    protected override void Update(GameTime gameTime) {
      InputManager.Update();
      if (!string.IsNullOrEmpty(ShowAlertMessage)) {
        var alert = new MessageBoxScreen("Alert", ShowAlertMessage, "OK");
        instance.screenManager.AddScreen(alert);
        ShowAlertMessage = string.Empty;
      }


      base.Update(gameTime);
    }

    /// <summary>
    /// Screens draw into an 800x480 target created on first use. The target is then stretched onto
    /// the cleared back buffer at the offset and size computed by the screen manager, and anything
    /// outside that rectangle stays black.
    /// </summary>
    protected override void Draw(GameTime gameTime) {
      // Kept for DrawScreenshot, which redraws the non-combat view outside the normal draw call.
      lastGameTime = gameTime;
      if (renderTarget == null)
        renderTarget = new RenderTarget2D(GraphicsDevice, DISPLAY_WIDTH, DISPLAY_HEIGHT, false, GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
      GraphicsDevice.SetRenderTarget(renderTarget);
      GraphicsDevice.Clear(Color.Black);
      base.Draw(gameTime);
      GraphicsDevice.SetRenderTarget(null);
      GraphicsDevice.Clear(Color.Black);

      if (spriteBatch == null)
        spriteBatch = new SpriteBatch(GraphicsDevice);
      spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
      spriteBatch.Draw(renderTarget, new Rectangle(screenManager.xDiff, screenManager.yDiff, screenManager.width, screenManager.height), Color.White);
      spriteBatch.End();
    }
    const string productId = "remove_ads";
    public static string OS = "ANDROID";

    /// <summary>
    /// Reuses the shared render target, so the screenshot overwrites the last frame's contents
    /// until the next Draw repaints them.
    /// </summary>
    private Texture2D DrawScreenshot() {
      GraphicsDevice.SetRenderTarget(renderTarget);
      GraphicsDevice.Clear(Color.Black);
      Session.DrawNonCombatForScreenshot(lastGameTime);
      GraphicsDevice.SetRenderTarget(null);
      return renderTarget;
    }

    public static Android.Graphics.Bitmap TakeBitmapScreenshot() {
      Texture2D screenshotTexture = instance.DrawScreenshot();

      // One int per pixel of the 800x480 target, 384000 values in total, filled row by row by
      // GetData.
      int[] data = new int[DISPLAY_WIDTH * DISPLAY_HEIGHT];
      screenshotTexture.GetData<int>(data);
      return GooglePlayHelper.DataToBitmap(data, DISPLAY_WIDTH, DISPLAY_HEIGHT);
    }

    /// <summary>
    /// Serialized as the GameSettings property of the file; LoadSettings hashes that stored
    /// subtree, not a new serialization of this class.
    /// </summary>
    class GameSettings {
      [DefaultValue("1.1.2")]
      public string Version { get; set; }
      public Guid PlayerGuid { get; set; }
      [DefaultValue(false)]
      public bool JoystickControl { get; set; }
      [DefaultValue(true)]
      public bool LeaderboardSet { get; set; }
      [DefaultValue(true)]
      public bool LeaderboardEnabled { get; set; }
      public string LeaderboardName { get; set; }
      public string OriginalLeaderboardName { get; set; }
      [DefaultValue(false)]
      public bool FilterByLevelRestriction { get; set; }
      [DefaultValue(true)]
      public bool IsTrialMode { get; set; }
      [DefaultValue(false)]
      public bool AttemptSignIn { get; set; }
      [DefaultValue("")]
      public string PlayerId { get; set; }
    }

    class HashedGameSettings {
      public GameSettings GameSettings { get; set; }
      public string Hash { get; set; }
    }

    /// <summary>
    /// Runs the game until it exits and then disposes it.
    /// </summary>
    static void Main(string[] args) {
      using (InfiniteCaveGame game = new InfiniteCaveGame()) {
        InfiniteCaveGame.instance = game;
        game.Run();
      }
    }

    /// <summary>
    /// Both settings methods dispose the store they get from here after each use.
    /// </summary>
    public static IsolatedStorageFile GetIsolatedStorage() {
      return IsolatedStorageFile.GetUserStoreForDomain();
    }

    /// <summary>
    /// ExceptionType holds the first 63 characters of the full exception text, which begins with
    /// the type name. A null exception gives empty strings, as the billing paths do when they
    /// report without one.
    /// </summary>
    public static void SendErrorEvent(string errorLocation, Exception e) {
      string eventName = "Handled error";
      Dictionary<string, string> errorInfo = new Dictionary<string, string>();
      errorInfo.Add("Location", errorLocation);
      errorInfo.Add("ExceptionType", CleanEventString(e?.ToString() ?? string.Empty));
      errorInfo.Add("ExceptionMessage", CleanEventString(e?.Message ?? string.Empty));
      errorInfo.Add("UserGuid", InfiniteCaveGame.PlayerGuid.ToString());
      Analytics.TrackEvent(eventName, errorInfo);
    }

    public static void SendUnmatchedHashEvent(string errorLocation) {
      string eventName = "Unmatched hash";
      Dictionary<string, string> errorInfo = new Dictionary<string, string>();
      errorInfo.Add("Location", errorLocation);
      errorInfo.Add("UserGuid", InfiniteCaveGame.PlayerGuid.ToString());
      Analytics.TrackEvent(eventName, errorInfo);
    }

    /// <summary>
    /// Blank or whitespace-only strings become empty; other strings keep at most their first 63
    /// characters, so a 100-character message keeps 63.
    /// </summary>
    static string CleanEventString(string s) {
      if (!string.IsNullOrWhiteSpace(s)) {
        return s.Substring(0, Math.Min(s.Length, 63));
      } else {
        return "";
      }
    }

    /// <summary>
    /// Connects to billing and buys remove_ads with the player guid as payload; on success it
    /// clears trial mode and ads and saves. Every failure path sets ShowAlertMessage for Update to
    /// display and reports to analytics, and the connection is closed in finally whatever the
    /// outcome.
    /// </summary>
    public static async Task RemoveAdsAsync() {
      var billing = CrossInAppBilling.Current;
      try {
        var connected = await billing.ConnectAsync();
        if (connected) {
          //try to purchase the item 
          var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, PlayerGuid.ToString());
          if (purchase == null) {
            //Not purchased, alert the user
            ShowAlertMessage = "Item was not purchased.";
            SendErrorEvent("RemoveAdsNotPurchased", null);
          } else {
            //Purchased, save this information
            IsTrialMode = false;
            AdEnabled = false;
            InfiniteCaveGame.HideAd();
            InfiniteCaveGame.SaveSettings();
          }
        } else {
          ShowAlertMessage = "Something went wrong, please try again later.";
          SendErrorEvent("RemoveAdsNotConnected", null);
        }
      } catch (InAppBillingPurchaseException purchaseEx) {
        // Purchase errors not listed below leave the message empty, so they are neither shown nor
        // reported.
        string alertMessage = string.Empty;

        //Billing Exception handle this based on the type
        switch (purchaseEx.PurchaseError) {
          case PurchaseError.AppStoreUnavailable:
            alertMessage = "Currently the app store seems to be unavailble. Try again later.";
            break;
          case PurchaseError.BillingUnavailable:
            alertMessage = "Billing seems to be unavailable, please try again later.";
            break;
          case PurchaseError.PaymentInvalid:
            alertMessage = "Payment seems to be invalid, please try again.";
            break;
          case PurchaseError.PaymentNotAllowed:
            alertMessage = "Payment does not seem to be enabled/allowed, please try again.";
            break;
          case PurchaseError.DeveloperError:
          case PurchaseError.ItemUnavailable:
          case PurchaseError.GeneralError:
          case PurchaseError.InvalidProduct:
          case PurchaseError.ProductRequestFailed:
          case PurchaseError.RestoreFailed:
          case PurchaseError.ServiceUnavailable:
            alertMessage = "Something went wrong, please try again later.";
            break;
        }

        if (!string.IsNullOrWhiteSpace(alertMessage)) {
          ShowAlertMessage = alertMessage;
          SendErrorEvent($"RemoveAds:{purchaseEx.PurchaseError}", purchaseEx);
        }
      } catch (Exception ex) {
        //Something else has gone wrong, log it
        ShowAlertMessage = "Something went wrong, please try again later.";
        SendErrorEvent("RemoveAdsNotPurchase", ex);
      } finally {
        await billing.DisconnectAsync();
      }
    }

    /// <summary>
    /// Queries owned in-app purchases. Owning the product clears trial mode, hides ads and saves;
    /// not owning it sets trial mode on without saving, so the file keeps its old value until the
    /// next save. A failed connection or query leaves the flags unchanged.
    /// </summary>
    public async Task WasItemPurchased(string productId) {
      var billing = CrossInAppBilling.Current;
      try {
        var connected = await billing.ConnectAsync();
        if (connected) {
          var items = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

          //check purchase
          if (items?.Any(p => p.ProductId == productId) == true) {
            IsTrialMode = false;
            AdEnabled = false;
            InfiniteCaveGame.HideAd();
            InfiniteCaveGame.SaveSettings();
          } else {
            IsTrialMode = true;
          }
        } else {
          SendErrorEvent("WasItemPurchasedNotConnected", null);
        }
      } catch (InAppBillingPurchaseException purchaseEx) {
        SendErrorEvent($"WasItemPurchased:{purchaseEx.PurchaseError}", purchaseEx);
      } catch (Exception ex) {
        //Something else has gone wrong
        SendErrorEvent("WasItemPurchasedNotPurchase", ex);
      } finally {
        await billing.DisconnectAsync();
      }

    }
  }
}
