/*
 * Boots the app through App and checks region texts and logos, menu sound and video, the sound
 * diffuser, event dispatch, voice shooting, the save manager and binary serialization of save
 * data. App-based cases drive it with Connect, Send, Do and RunUntil, then read results from Show,
 * from the messages in Sent or from files under DataPath. The serialization cases need no App and
 * work on MemoryStreams with the Profile and Captain types defined here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Allalor.Igloo.SaveGame;
using Allalor.Igloo.SaveGame.Security;
using Allalor.Igloo.SaveGame.Serialization;
using GarraRel.Save;
using ToolkitAudio;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class RegionTests
{
    /// <summary>
    /// Links, gets the region and a "room full" disconnection, then goes back to the first panel of
    /// the Title screen shown anew.
    /// </summary>
    static void RegionThenRoomFull(App app, string region, string title, string text, string logo)
    {
        // Each call repeats the whole link, so the same App can link again after the console has
        // dropped.
        app.Connect();
        app.Send("Connection {\"PlayerId\":0}");
        app.Send("Region {\"Region\":\"" + region + "\"}");
        // The room-full disconnection comes after the region, so its popup texts are expected in
        // the new region's language.
        app.Send("Connection {\"PlayerId\":0,\"HasDisconnected\":true,\"Reason\":\"Full\"}");
        app.Console.Drop();
        Assert.True(app.RunUntil(() => app.Show().Contains("Title  \"" + title + "\"")));
        Assert.Contains("Text  \"" + text + "\"", app.Show());
        app.Do("tap BackButton");
        string shown = app.Show();
        Assert.True(shown.Contains("Logo  [image " + logo + "]"), shown);
    }

    [Fact]
    public void RegionFranceSwitchesTextsAndLogoAndDefaultSwitchesBack()
    {
        using (App app = new App())
        {
            RegionThenRoomFull(app, "France", "Partie complète", "Deux joueurs sont déjà connectés à la console.", "Logo_France");
            RegionThenRoomFull(app, "Default", "Game full", "Two players are already connected to the console.", "Logo_UnitedStates");
        }
    }

    [Fact]
    public void MenuTapPlaysItsSoundAndTitlePlaysTheMainMenuVideo()
    {
        using (App app = new App())
        {
            Assert.True(app.RunUntil(() => app.Show().Contains("video: VIDEO_Menus (playing)")));
            app.Do("tap StartButton");
            string screen = app.Show();
            Assert.Contains("sound: General_UI_Sfx_Select_Valid (volume 1, Sfx)", screen);
        }
    }

    [Fact]
    public void SoundDiffuserDropsAStoppedSoundsFadeFreesSubLayerSourcesToTheirPoolAndForgetsDestroyedOnes()
    {
        using (App app = new App())
        {
            SoundDiffuser diffuser = new GameObject().AddComponent<SoundDiffuser>();
            diffuser.Init("Test", 1, false, null, new AudioMixerGroup[1]);
            SoundInfo loop = new SoundInfo { m_Clip = new AudioClip(), m_Volume = 1, m_IsLooping = true };

            diffuser.Play(loop);
            // A fade is set on the playing loop and the loop is stopped; after replaying, the
            // volume is still 1 once wait 0.5 has run, so the stopped sound's fade no longer
            // touches the new source.
            diffuser.SetVolume(loop, 0, 1);
            diffuser.Stop(loop);
            AudioSource main = diffuser.Play(loop);
            app.Do("wait 0.5");
            Assert.Equal(1, main.volume);

            diffuser.Stop(loop);
            // Play with true uses a sub-layer source; stopping it and playing again must still
            // return a source, which shows the stop freed it to the pool.
            diffuser.Play(loop, true);
            diffuser.Stop(loop);
            AudioSource subLayer = diffuser.Play(loop, true);
            Assert.NotNull(subLayer);

            UnityEngine.Object.Destroy(subLayer);
            app.Do("wait 0.1");
            // The sub-layer source is destroyed from outside, and after wait 0.1 the diffuser
            // reports nothing playing.
            Assert.False(diffuser.IsPlaying());
        }
    }

    [Fact]
    public void EventsKeepAListenerAddedAfterTheLastWasRemovedAndOutliveNestedAndThrowingListeners()
    {
        using (App app = new App())
        {
            ToolkitEvent.EventManager events = MonoSingleton<ToolkitEvent.EventManager>.Instance;
            List<string> heard = new List<string>();
            Action first = () => heard.Add("first");
            events.AddListener(EGlobalEvent.OnCredits, first);
            events.RemoveListener(EGlobalEvent.OnCredits, first);
            events.AddListener(EGlobalEvent.OnCredits, () => heard.Add("second"));
            app.Do("wait 0.1");
            events.Dispatch(EGlobalEvent.OnCredits);
            // Removing the only listener and then adding another keeps the new one, so only
            // "second" is heard.
            Assert.Equal(new[] { "second" }, heard);

            // The first time, a listener removes the next one and dispatches again with async set.
            ToolkitEvent.CustomEvent nested = new ToolkitEvent.CustomEvent();
            bool once = true;
            Action b = () => heard.Add("b");
            nested.AddListener((Action)(() => { if (once) { once = false; nested.RemoveListener(b); nested.Dispatch(true); } }));
            nested.AddListener(b);
            nested.AddListener((Action)(() => heard.Add("c")));
            nested.Dispatch(false);
            // heard is cleared after the first Dispatch, so only the second is checked, where b
            // stays removed and c still runs.
            heard.Clear();
            nested.Dispatch(false);
            Assert.Equal(new[] { "c" }, heard);

            // The first time, a listener throws.
            once = true;
            ToolkitEvent.CustomEvent failing = new ToolkitEvent.CustomEvent();
            failing.AddListener((Action)(() => { if (once) { once = false; throw new InvalidOperationException(); } heard.Add("d"); }));
            // The exception reaches the caller, and the next Dispatch still runs the same
            // listener, which then adds d.
            Assert.ThrowsAny<Exception>(() => failing.Dispatch(false));
            failing.Dispatch(false);
            Assert.Equal(new[] { "c", "d" }, heard);
        }
    }

    static List<PlayLinkMessageShootAtGridCell> Shots(App app)
    {
        return app.Sent.Where(m => m.Type == PlayLinkMessageType.ShootAtGridCell).Select(m => (PlayLinkMessageShootAtGridCell)m.Message).ToList();
    }

    static void Say(App app, string words)
    {
        app.Do("say " + words);
        MonoSingleton<VoiceManager>.Instance.ActivateVoice();
        // Each phrase is followed by ActivateVoice and half a unit of the engine loop before the
        // next one is said.
        EngineLoop.RunFor(0.5f);
    }

    [Fact]
    public void VoiceFireSendsTheSpokenCell()
    {
        using (App app = new App())
        {
            app.Connect();
            Say(app, "C6");
            Assert.True(app.RunUntil(() => Shots(app).Count == 1));
            // C is the third letter, so Y = 2, and 6 gives X = 5: the letter picks Y and the
            // number X, both counted from zero.
            Assert.Equal(5, Shots(app)[0].X);
            Assert.Equal(2, Shots(app)[0].Y);
        }
    }

    [Fact]
    public void VoiceParserTakesLettersAToJAndNumbers1To10()
    {
        using (App app = new App())
        {
            app.Connect();
            foreach (string words in new[] { "K1", "A0", "A11", "j10", "a-1" })
                Say(app, words);
            // K1, A0 and A11 are out of range and send nothing; j10 shows lower case is taken and
            // gives (9, 9).
            Assert.True(app.RunUntil(() => Shots(app).Count == 2));
            // The extra half unit lets any late third shot arrive before the list is compared.
            EngineLoop.RunFor(0.5f);
            Assert.Equal(new[] { (9, 9), (0, 0) }, Shots(app).Select(s => (s.X, s.Y)));
        }
    }

    static string SaveFile(App app) { return Path.Combine(app.DataPath, "Save", "GameData.foo"); }

    [Fact]
    public void SaveManagerSavesLoadsResetsAndReplacesAnUnreadableFile()
    {
        using (App app = new App())
        {
            SaveManager saves = MonoSingleton<SaveManager>.Instance;
            List<UserSave> loaded = new List<UserSave>();
            MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener<UserSave>(EGlobalEvent.OnSaveGameLoad, loaded.Add);
            string file = SaveFile(app);

            // On a clean device there is no file yet: Load starts a fresh save and writes it.
            saves.Load();
            Assert.Single(loaded);
            saves.Save();
            byte[] saved = File.ReadAllBytes(file);
            // The int32 right after the first byte is 0, the same field the layout case reads.
            Assert.Equal(0, BitConverter.ToInt32(saved, 1));

            saves.Load();
            Assert.Equal(2, loaded.Count);
            Assert.Same(loaded[1], saves.SaveGame);

            // Two bytes are no readable save; Reset writes a fresh save byte for byte equal to the
            // first and raises the load event a third time.
            File.WriteAllBytes(file, new byte[] { 0, 0 });
            saves.Reset();
            Assert.Equal(saved, File.ReadAllBytes(file));
            Assert.Equal(3, loaded.Count);

            // A file cut short by three bytes is replaced the same way on Load.
            File.WriteAllBytes(file, saved.Take(saved.Length - 3).ToArray());
            saves.Load();
            Assert.Equal(4, loaded.Count);
            Assert.Equal(saved, File.ReadAllBytes(file));

            using (FileStream stream = new FileStream(file, FileMode.Create))
                SecureFile.WriteSecureFile(true, "another passkey", saved, 1, saved.Length - 1, stream);
            saves.Load();
            Assert.Equal(5, loaded.Count);
            Assert.Equal(saved, File.ReadAllBytes(file));

            // A load listener's failure is no read failure: it is passed on and the save read is kept.
            MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener<UserSave>(EGlobalEvent.OnSaveGameLoad, save => throw new InvalidOperationException());
            Assert.Throws<SerializationException>(() => saves.Load());
            // loaded.Add was registered first and got the sixth save before the throwing listener
            // ran, so loaded[5] is the save Load kept.
            Assert.Same(loaded[5], saves.SaveGame);
        }
    }

    [Fact]
    public void StorageFileMovesIntoANewFolderAndARenameKeepsTheFolder()
    {
        using (App app = new App())
        {
            // No-op read and write callbacks and Encrypted false limit this case to where the file
            // ends up.
            StorageFile storage = new StorageFile("Save", "GameData.foo", 0, (f, r, v) => { }, (f, w) => { }, null) { Encrypted = false };
            storage.Save();
            storage.Move("Save/Old", "GameData.foo");
            storage.Rename("Backup.foo");
            // Rename changes only the file name, so the file stays in the Save/Old folder that
            // Move created.
            Assert.True(File.Exists(Path.Combine(app.DataPath, "Save", "Old", "Backup.foo")));
        }
    }

    [Fact]
    public void SaveFileHoldsTheLayoutVersionThenTheVersionedUserSave()
    {
        using (App app = new App())
        {
            MonoSingleton<SaveManager>.Instance.Load();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(SaveFile(app))))
            {
                Assert.Equal(0, reader.ReadByte());
                Assert.Equal(0, reader.ReadInt32());
                Assert.Equal(typeof(UserSave).AssemblyQualifiedName, reader.ReadString());
                Assert.Equal(new UserSave().CurVersion, reader.ReadInt32());
                // Reaching the end proves these four fields make up the whole file.
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }
    }

    /// <summary>Save data in its second layout: the first held only the name.</summary>
    public class Profile : ISerializable<Profile>
    {
        public string Name;
        /// <summary>
        /// -1 stays when Wins is never read, as with version 1 data.
        /// </summary>
        public int Wins = -1;

        public int CurVersion { get { return 2; } }

        public Profile ReadBinary(BinaryReader aBinReader, int aVersion)
        {
            Name = aBinReader.ReadString();
            // Version 1 data holds only the name, so Wins keeps its -1.
            if (aVersion >= 2)
                Wins = aBinReader.ReadInt32();
            return this;
        }

        public void WriteBinary(BinaryWriter aBinWriter)
        {
            aBinWriter.Write(Name);
            aBinWriter.Write(Wins);
        }
    }

    /// <summary>A kind of Profile, written through the Profile serializer.</summary>
    public class Captain : Profile { }

    /// <summary>Reads a Profile with the serializer of ISerializable values, given the version it was written with.</summary>
    class ProfileSerialisation : Serialization
    {
        public static Profile Read(BinaryReader aBinReader, int aVersion)
        {
            Profile profile;
            ((ISerializableTypeClass<Profile>)new SerializeSerialisationType<Profile> { Version = aVersion }).FromBinaryStream(aBinReader, out profile);
            return profile;
        }
    }

    [Fact]
    public void SerializationKeepsTheWrittenTypeAndReadsAValueWithItsGivenVersion()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // Written through the Profile serializer yet read back as a Captain, since the written
        // type name is stored with it.
        SerializerClass<Profile>.Write(writer, new Captain { Name = "Cid" });
        // Written bare with WriteBinary, so the reader must be told version 2 itself.
        new Profile { Name = "Bob", Wins = 4 }.WriteBinary(writer);

        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);
        Profile captain;
        SerializerClass<Profile>.Read(reader, out captain);
        Assert.IsType<Captain>(captain);
        Profile bob = ProfileSerialisation.Read(reader, 2);
        Assert.Equal(("Bob", 4), (bob.Name, bob.Wins));
    }

    [Fact]
    public void SerializationReadsAnOlderLayoutWithItsStoredVersion()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // A header as SerializerClass writes it, type name then version 1, followed by a version 1
        // body that holds just the name.
        writer.Write(typeof(Profile).AssemblyQualifiedName);
        writer.Write(1);
        writer.Write("Ann");
        SerializerClass<Profile>.Write(writer, new Profile { Name = "Bob", Wins = 4 });

        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);
        Profile older, current;
        SerializerClass<Profile>.Read(reader, out older);
        SerializerClass<Profile>.Read(reader, out current);
        Assert.Equal(("Ann", -1), (older.Name, older.Wins));
        Assert.Equal(("Bob", 4), (current.Name, current.Wins));
        // The two reads consumed exactly the bytes written, with none left over.
        Assert.Equal(stream.Length, stream.Position);
    }
}
