/*
 * Owns a single save file through StorageFile and keeps the loaded UserSave in memory. Init builds
 * the storage from the inspector path, name and encryption settings. Load, Save and Reset go
 * through that storage, and the OnLoad, OnSave and OnReset callbacks read or write the UserSave
 * and dispatch the matching global events. SetDirty defers writing to the next Update, where a
 * single Save covers any number of changes made since.
 */
using UnityEngine;
using Allalor.Igloo.SaveGame;
using System.IO;
using Allalor.Igloo.SaveGame.Serialization;
using Allalor.Igloo.SaveGame.Security;
using System;
using GarraRel.Utility.Extensions;
using Object = System.Object;

namespace GarraRel.Save
{
	public class SaveManager : MonoSingleton<SaveManager>
	{
	    private const string TAG = "SaveManager";
	    private const int SAVE_VERSION = 0;
	    
	    [Tooltip("Sub-path where the file is or will be if it must be created. (This sub-path starts in Application.persistentDataPath.)")]
	    [SerializeField]
	    string m_SavePath = "Save";
	    [Tooltip("Name of file.")]
	    [SerializeField]
	    string m_FileName = "GameData";

	    [SerializeField]
	    bool m_UseEncryption;
	    [SerializeField]
	    string m_PassKey;

	    StorageFile mSaveGame;
	    UserSave mSaveData;

	    bool mIsDirty;
	    bool mIsRead;
        
#region savegame function
	    public string Path => m_SavePath;

	    public UserSave SaveGame => mSaveData;

	    protected override void Init()
	    {
	        mSaveGame = new StorageFile(m_SavePath, m_FileName + ".foo",
	            SAVE_VERSION, OnLoad, OnSave, OnReset);

	        mSaveGame.Encrypted = m_UseEncryption;
	        mSaveGame.Passkey = m_PassKey;
	    }

	    private void Update()
	    {
	        if (mIsDirty)
	            Save();
	    }

	    public UserSave GetUserSave()
	    {
	        return mSaveData;
	    }
	    
	    public void Save() {
            // Cleared first, so a SetDirty arriving during the write schedules another save rather
            // than being lost.
            mIsDirty = false;
	        mSaveGame.Save();            
	    }

	    public void Load()
	    {
	        // Any read failure replaces the save with a fresh UserSave and writes it over the old
	        // file; a load listener's exception, thrown once the file was read, is passed on.
	        mIsRead = false;
	        try {
	            mSaveGame.Load();
	        }
	        catch (Exception) when (!mIsRead) {
	            // The fresh data is written and then announced with the same event a successful
	            // load sends, so listeners handle both outcomes the same way.
	            mSaveData = new UserSave();
	            
	            mSaveGame.Save();
	            
                MonoSingleton<ToolkitEvent.EventManager>.Instance.Dispatch(EGlobalEvent.OnSaveGameLoad, mSaveData);
	        }
	    }

	    public void Reset() {
	        mSaveGame.Reset();
	    }

	    public void Snapshot()
	    {
	        // Needs mSaveData to have been set by a load or reset first, since it starts null.
	        mSaveData.Watcher(DataSaveWatcher.ETypeWatcher.InGame);
	    }

	    public void SetDirty() {
	        mIsDirty = true;
	    }
	    
	    void OnLoad(StorageFile aStorageFile, BinaryReader aBinReader, Int32 aVersion) {
	        SerializerClass<UserSave>.Read(aBinReader, out mSaveData);
	        // Set before dispatching, so an exception from a listener is not taken for a read
	        // failure by the filter in Load.
	        mIsRead = true;
            
            MonoSingleton<ToolkitEvent.EventManager>.Instance.Dispatch(EGlobalEvent.OnSaveGameLoad, mSaveData);
	    }

	    void OnSave(StorageFile aStorageFile, BinaryWriter aBinWriter) {
            MonoSingleton<ToolkitEvent.EventManager>.Instance.Dispatch(EGlobalEvent.OnSaveGameSave, mSaveData);
	        
	        SerializerClass<UserSave>.Write(aBinWriter, mSaveData);
	    }

	    void OnReset(StorageFile aStorageFile, BinaryWriter aBinWriter) {
            MonoSingleton<ToolkitEvent.EventManager>.Instance.Dispatch(EGlobalEvent.OnSaveGameReset, mSaveData);

	        // Listeners of the reset event receive the previous data, because the event is
	        // dispatched before this replacement.
	        mSaveData = new UserSave();
	        SerializerClass<UserSave>.Write(aBinWriter, mSaveData);
	    }
#endregion
    }
}
