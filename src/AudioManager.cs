using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    /// <summary>
    /// Manages all of the audio for the game.
    /// </summary>
    public class AudioManager : GameComponent
    {
        /// <summary>
        /// This AudioManager.
        /// </summary>
        private static AudioManager audioManager;

        /// <summary>
        /// The game to attach this component to.
        /// </summary>
        private Game game;

        /// <summary>
        /// All of the current sound cues.
        /// </summary>
        private string[] sounds = {
            "Continue",
            "Death",
            "FireballCreate",
            "FireballHit",
            "FireballTravel",
            "HealCreate",
            "HealImpact",
            "HealPotion",
            "MenuMove",
            "Money",
            "SpellBlock",
            "SpellCreate",
            "StaffBlock",
            "StaffHit",
            "StaffSwing",
            "SwordBlock",
            "SwordHit",
            "SwordSwing",
        };

        /// <summary>
        /// The dictionary of sound cues.
        /// </summary>
        private Dictionary<string, SoundEffect> SoundLibrary;

        /// <summary>
        /// The dictionary of music cues.
        /// </summary>
        private Dictionary<string, Song> SongLibrary;

        /// <summary>
        /// The dictionary of song types by whether or not they repeat.
        /// </summary>
        private Dictionary<string, bool> SongTypes;

        /// <summary>
        /// A stack of songs to play when another song is inserted.
        /// </summary>
        private Stack<string> musicCueNameStack = new Stack<string>();

        /// <summary>
        /// Whether the music is actually playing.
        /// </summary>
        private bool playingMusic;

        /// <summary>
        /// Whether the music is on repeat.
        /// </summary>
        private bool isRepeating;

        /// <summary>
        /// Whether sounds are actually playing.
        /// </summary>
        private bool playingSounds;

        /// <summary>
        /// The game volume.
        /// </summary>
        private int volume;

        /// <summary>
        /// The currently playing song.
        /// </summary>
        private Song musicCue;

        /// <summary>
        /// Obtains whether the music is currently playing.
        /// </summary>
        public static bool PlayingMusic
        {
            get
            {
                return audioManager.playingMusic;
            }
        }

        /// <summary>
        /// Gets or sets whether the sounds are playing.
        /// </summary>
        public static bool PlayingSounds
        {
            get
            {
                return audioManager.playingSounds;
            }

            set
            {
                audioManager.playingSounds = value;
            }
        }

        /// <summary>
        /// Determines the volume of the game.
        /// </summary>
        public static int Volume
        {
            get
            {
                return audioManager.volume;
            }

            set
            {
                audioManager.volume = value;

                // Music volume scales by 0.04 per step, so the default of 5 gives 0.2, which
                // matches the constructor's starting MediaPlayer volume.
                MediaPlayer.Volume = audioManager.volume * 0.04f;

                // Sound effects scale by 0.09 per step, so 5 gives 0.45, which matches the
                // constructor's starting master volume.
                SoundEffect.MasterVolume = audioManager.volume* 0.09f;

                // Every volume change is written to storage straight away.
                audioManager.SaveAudioSettings();
            }
        }

        /// <summary>
        /// Creates an audio manager.
        /// </summary>
        /// <param name="game">The game to attach this component to.</param>
        private AudioManager(Game game)
            : base(game)
        {
            this.game = game;

            // Set up libraries
            SoundLibrary = new Dictionary<string, SoundEffect>();
            SongLibrary = new Dictionary<string, Song>();
            SongTypes = new Dictionary<string, bool>();

            // Set up game status
            playingMusic = true;
            playingSounds = true;
            // The defaults here mirror the AudioSettings defaults, so a missing or unreadable
            // settings file leaves the game in the same state as a first run.
            volume = 5;

            // Set up volume levels
            MediaPlayer.Volume = 0.2f;
            SoundEffect.MasterVolume = 0.45f;

            // Populate sound library; GetCue reaches this manager through the static field
            audioManager = this;
            foreach (string cue in sounds)
            {
                // Loads every listed effect up front, so later PlayCue calls for these names never
                // load content during play.
                GetCue(cue);
            }
        }

        /// <summary>
        /// Initializes the audio manager.
        /// </summary>
        /// <param name="game">The game to attach the manager to.</param>
        public static void Initialize(Game game)
        {
            audioManager = new AudioManager(game);
            // The null check here does not guard the rest of the method, because game.Content is
            // dereferenced below whether or not game is null.
            if (game != null)
            {
                game.Components.Add(audioManager);
            }

            #region Build song library
            // Load song types list
            MusicTypeList songTypeList = game.Content.Load<MusicTypeList>("Audio\\Music\\MusicTypeData");

            // Go through each stored song
            for (int i = 0; i < songTypeList.SongLoops.Count; i++)
            {
                // SongNames and SongLoops are paired by index, and the loop is bounded by
                // SongLoops only. SongNames therefore needs at least as many entries, and each
                // loop flag must parse as "True" or "False".
                audioManager.SongTypes.Add(songTypeList.SongNames[i], bool.Parse(songTypeList.SongLoops[i]));
            }
            #endregion

            // Load audio settings
            foreach (string file in InfiniteCaveGame.GetIsolatedStorage().GetFileNames())
            {
                // A name only has to contain "AudioSettings.json" to match. LoadAudioSettings then
                // opens the exact name itself.
                if (file.Contains("AudioSettings.json"))
                {
                    // Loaded settings set the fields and apply the saved volume to MediaPlayer
                    // and MasterVolume.
                    audioManager.LoadAudioSettings();
                }
            }
        }
  
        /// <summary>
        /// Gets a SoundEffect object from the sound library, or loads one if none exists.
        /// </summary>
        /// <param name="cueName">The name of the cue to load.</param>
        /// <returns>The appropriate SoundEffect object.</returns>
        public static SoundEffect GetCue(string cueName)
        {
            if (string.IsNullOrEmpty(cueName) || audioManager == null)
            {
                return null;
            }

            if (!audioManager.SoundLibrary.ContainsKey(cueName))
            {
                // An unknown cue name fails in Content.Load and throws to the caller. PlayCue is
                // the only caller that swallows this.
                audioManager.SoundLibrary[cueName] = audioManager.game.Content.Load<SoundEffect>("Audio\\SoundEffects\\" + cueName);
            }

            return audioManager.SoundLibrary[cueName];
        }

        /// <summary>
        /// Plays a sound cue.
        /// </summary>
        /// <param name="cueName">The name of the cue.</param>
        public static void PlayCue(string cueName)
        {
            if (audioManager != null && audioManager.playingSounds)
            {
                try
                {
                    // Any failure is swallowed, including a null from GetCue before Initialize, so
                    // a bad cue name is silent while sounds are on.
                    GetCue(cueName).Play();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Creates a song object and adds it to the song library, or returns any existing song of the same name.
        /// </summary>
        /// <param name="cueName">The name of the music cue.</param>
        /// <returns>The first Song object that is created for this cue.</returns>
        public static Song AddMusic(string cueName)
        {
            if (string.IsNullOrEmpty(cueName) || audioManager == null)
            {
                return null;
            }

            if (!audioManager.SongLibrary.ContainsKey(cueName))
            {
                audioManager.SongLibrary[cueName] = audioManager.game.Content.Load<Song>("Audio\\Music\\" + cueName);
            }

            return audioManager.SongLibrary[cueName];
        }

        /// <summary>
        /// Removes a song object from the library to release the memory.
        /// </summary>
        /// <param name="cueName">The name of the music cue.</param>
        public static void RemoveMusic(string cueName)
        {
            if (string.IsNullOrEmpty(cueName) || audioManager == null)
            {
                return;
            }

            if (audioManager.SongLibrary.ContainsKey(cueName))
            {
                // Remove song
                audioManager.SongLibrary.Remove(cueName);
            }
        }

        /// <summary>
        /// Starts playing a music cue.
        /// Removes all previous songs and starts at the beginning of playing queue.
        /// </summary>
        /// <param name="cueName">The name of the music cue.</param>
        public static void PlayMusic(string cueName)
        {
            if (audioManager != null)
            {
                // Clear the stack
                audioManager.musicCueNameStack.Clear();

                // Add and then Play
                PushMusic(cueName);
            }
        }

        /// <summary>
        /// Converts a cue name into the proper music track name.
        /// </summary>
        /// <param name="musicCueName">The music track name.</param>
        /// <returns></returns>
        private static string musicNameToCue(string musicCueName)
        {
            // Keeps only the text after the last backslash, so a Song name with a content path
            // compares equal to a bare cue name. For example, "Audio\Music\Cave" becomes "Cave".
            return musicCueName.Substring(musicCueName.LastIndexOf('\\') + 1);
        }
        
        /// <summary>
        /// Starts playing a music cue.
        /// Adds the new song to the stack of nested songs.
        /// </summary>
        /// <param name="cueName">The name of the music cue.</param>
        public static void PushMusic(string cueName)
        {
            if (audioManager != null)
            {
                // Save previous song position
                audioManager.musicCueNameStack.Push(cueName);

                // Start playing new description
                if (audioManager.musicCue == null || musicNameToCue(audioManager.musicCue.Name) != cueName)
                {
                    if (audioManager.musicCue != null)
                    {
                        if (MediaPlayer.GameHasControl && audioManager.playingMusic)
                        {
                            MediaPlayer.Stop();
                        }

                        // The old Song is removed from the library and unloaded (disposed) before
                        // the new one loads, so a later AddMusic for the same name loads it again
                        // (the content manager keys it by the path with the platform's separator).
                        RemoveMusic(musicNameToCue(audioManager.musicCue.Name));
                        audioManager.game.Content.UnloadAsset(System.IO.Path.Combine("Audio", "Music", musicNameToCue(audioManager.musicCue.Name)));
                        audioManager.musicCue = null;
                    }

                    audioManager.musicCue = AddMusic(cueName);
                    if (audioManager.musicCue != null)
                    {
                        // Set if repeating
                        audioManager.isRepeating = audioManager.SongTypes[cueName];

                        // When music is off, or another app controls playback, the track is still
                        // loaded and its repeat flag kept, so ToggleMusic can start it later.
                        if (MediaPlayer.GameHasControl && audioManager.playingMusic)
                        {
                            MediaPlayer.IsRepeating = audioManager.SongTypes[cueName];
                            MediaPlayer.Play(audioManager.musicCue);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Toggles whether the music is playing or not.
        /// </summary>
        public static void ToggleMusic()
        {
            audioManager.playingMusic = !audioManager.playingMusic;
            if (MediaPlayer.GameHasControl)
            {
                if (audioManager.playingMusic)
                {
                    // Restore looping
                    MediaPlayer.IsRepeating = audioManager.isRepeating;
                    // This plays whatever musicCue holds, once a track has been pushed.
                    if (audioManager.musicCue != null)
                        MediaPlayer.Play(audioManager.musicCue);
                }
                else
                {
                    MediaPlayer.Stop();
                }
            }

            audioManager.SaveAudioSettings();
        }

        /// <summary>
        /// Toggles whether the sounds are playing or not.
        /// </summary>
        public static void ToggleSounds()
        {
            audioManager.playingSounds = !audioManager.playingSounds;
            audioManager.SaveAudioSettings();
        }

        /// <summary>
        /// Returns to the previous music cue on the stack.
        /// </summary>
        public static void PopMusic()
        {
            if (audioManager != null)
            {
                // Move down the stack
                string nextSong = null;
                if (audioManager.musicCueNameStack.Count > 0)
                {
                    // Popping an empty stack, or the last entry, leaves nextSong null, and the
                    // current track is then stopped and released.
                    audioManager.musicCueNameStack.Pop();
                    if (audioManager.musicCueNameStack.Count > 0)
                    {
                        nextSong = audioManager.musicCueNameStack.Peek();
                    }
                }

                // Pop to next description
                if (audioManager.musicCue == null || musicNameToCue(audioManager.musicCue.Name) != nextSong)
                {
                    if (audioManager.musicCue != null)
                    {
                        if (MediaPlayer.GameHasControl && audioManager.playingMusic)
                        {
                            MediaPlayer.Stop();
                        }

                        RemoveMusic(musicNameToCue(audioManager.musicCue.Name));
                        audioManager.game.Content.UnloadAsset(System.IO.Path.Combine("Audio", "Music", musicNameToCue(audioManager.musicCue.Name)));
                        audioManager.musicCue = null;
                    }

                    if (!string.IsNullOrEmpty(nextSong))
                    {
                        audioManager.musicCue = AddMusic(nextSong);
                        if (audioManager.musicCue != null)
                        {
                            audioManager.isRepeating = audioManager.SongTypes[nextSong];

                            if (MediaPlayer.GameHasControl && audioManager.playingMusic)
                            {
                                MediaPlayer.IsRepeating = audioManager.SongTypes[nextSong];
                                MediaPlayer.Play(audioManager.musicCue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the next single music cue (starts a non-repeating song),
        /// clearing all of the in between repeating songs.
        /// </summary>
        public static void PopSingleMusic()
        {
            // This only runs while the current track is non-repeating. It pops through the
            // repeating tracks below it, then pops once more.
            if (audioManager != null && audioManager.musicCue != null && !audioManager.SongTypes[musicNameToCue(audioManager.musicCue.Name)])
            {
                // isRepeating is updated only when PopMusic loads a new Song. If a pop releases
                // the track without loading one, the flag keeps its old value.
                while (audioManager.isRepeating)
                {
                    PopMusic();
                }
                PopMusic();
            }
        }

        /// <summary>
        /// Stops the music playing with no intention of overthrowing the stack.
        /// </summary>
        public static void StopMusic()
        {
            if (audioManager != null)
            {
                audioManager.musicCueNameStack.Clear();
                // The player is stopped only when the game controls playback and music is on; the
                // Song is released either way, so turning music on later plays nothing.
                if (audioManager.musicCue != null)
                {
                    if (MediaPlayer.GameHasControl && audioManager.playingMusic)
                    {
                        MediaPlayer.Stop();
                    }

                    RemoveMusic(musicNameToCue(audioManager.musicCue.Name));
                    audioManager.game.Content.UnloadAsset(System.IO.Path.Combine("Audio", "Music", musicNameToCue(audioManager.musicCue.Name)));
                    audioManager.musicCue = null;
                }
            }
        }

        /// <summary>
        /// Handles when the song is completed
        /// </summary>
        /// <param name="gameTime">The time elapsed since update was last called.</param>
        public override void Update(GameTime gameTime)
        {
            // If a cue is done playing, play another
            if (MediaPlayer.GameHasControl && musicCue != null)
            {
                // A finished song is detected as Paused. A non-repeating track then returns to the
                // previous stack entry, and a repeating one is started again.
                if (MediaPlayer.State.Equals(MediaState.Paused))
                {
                    if (!audioManager.SongTypes[musicNameToCue(musicCue.Name)])
                    {
                        PopMusic();
                    }
                    else if(audioManager.playingMusic)
                    {
                        MediaPlayer.Play(audioManager.musicCue);
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Loads the audio settings from the last game session.
        /// </summary>
        private void LoadAudioSettings()
        {
            using IsolatedStorageFile isolatedStorage = InfiniteCaveGame.GetIsolatedStorage();

            try
            {
                // Step 1, read in the old file
                if (isolatedStorage.FileExists("AudioSettings.json"))
                {
                    // FileMode.Open is safe here because FileExists was checked just before.
                    using (IsolatedStorageFileStream inputFile = isolatedStorage.OpenFile("AudioSettings.json", FileMode.Open))
                    {
                        using (StreamReader sr = new StreamReader(inputFile))
                        {
                            var serializer = new Newtonsoft.Json.JsonSerializer();
                            var settings = (AudioSettings)(serializer.Deserialize(sr, typeof(AudioSettings)));

                            audioManager.playingSounds = settings.PlayingSounds;
                            audioManager.playingMusic = settings.PlayingMusic;
                            // Any failure is reported and the current values are kept, so a
                            // corrupt file falls back to the defaults.
                            audioManager.volume = settings.Volume;
                            // The saved volume is applied to playback as the Volume setter does.
                            MediaPlayer.Volume = audioManager.volume * 0.04f;
                            SoundEffect.MasterVolume = audioManager.volume * 0.09f;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                InfiniteCaveGame.SendErrorEvent("LoadAudioSettings", ex);
            }
        }

        /// <summary>
        /// Saves the audio settings to the current game session.
        /// </summary>
        private void SaveAudioSettings()
        {
            using IsolatedStorageFile isolatedStorage = InfiniteCaveGame.GetIsolatedStorage();

            try
            {
                // CreateFile overwrites the previous file, so only the latest settings are kept.
                using (IsolatedStorageFileStream outputFile = isolatedStorage.CreateFile("AudioSettings.json"))
                {
                    using (StreamWriter writer = new StreamWriter(outputFile))
                    {
                        var serializer = new Newtonsoft.Json.JsonSerializer();
                        var settings = new AudioSettings() { Version = InfiniteCaveGame.Version, PlayingSounds = audioManager.playingSounds, PlayingMusic = audioManager.playingMusic, Volume = audioManager.volume };
                        serializer.Serialize(writer, settings);
                    }
                }
            }
            catch (Exception ex)
            {
                InfiniteCaveGame.SendErrorEvent("SaveAudioSettings", ex);
            }
        }

        /// <summary>
        /// Releases all resources used by this GameComponent.
        /// Overload allows polymorphism.
        /// </summary>
        /// <param name="disposing">Whether this object should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // StopMusic runs first so the current Song is released before the libraries
                    // are disposed.
                    StopMusic();
                    foreach (SoundEffect sound in SoundLibrary.Values)
                    {
                        sound.Dispose();
                    }

                    foreach (Song song in SongLibrary.Values)
                    {
                        song.Dispose();
                    }
                }
            }
            finally
            {
                // Runs even when disposing a sound throws, so the base component is always
                // disposed.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The audio settings.
        /// </summary>
        private class AudioSettings
        {
            /// <summary>
            /// Gets or sets the version of settings.
            /// </summary>
            [DefaultValue("1.1.0.0")]
            public string Version { get; set; }

            /// <summary>
            /// Gets or sets whether sounds should play.
            /// </summary>
            [DefaultValue(true)]
            public bool PlayingSounds { get; set; }

            /// <summary>
            /// Gets or sets whether music should play.
            /// </summary>
            [DefaultValue(true)]
            public bool PlayingMusic { get; set; }

            /// <summary>
            /// Gets or sets the volume.
            /// </summary>
            [DefaultValue(5)]
            public int Volume { get; set; }
        }
    }
}
