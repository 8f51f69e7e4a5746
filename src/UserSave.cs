/*
 * A save entry at version 0 that stores no fields. Both binary methods only call Watcher with
 * Saved, and that override does nothing. ReadBinary returns this same instance.
 */
using System.IO;

using Allalor.Igloo.SaveGame.Serialization;
using GarraRel.Save;
using GarraRel.Utility.Attributes;

public class UserSave : DataSaveWatcher, ISerializable<UserSave>
{
    #region VERSION

    private const int VERSION = 0;

    #endregion VERSION

    /// <summary>
    /// Passes the type's name string to the base constructor.
    /// </summary>
    public UserSave()
        : base(typeof(UserSave).ToString())
    {
    }

    #region ISerializable

    /// <summary>Retourne la version courante de cette element</summary>
    public int CurVersion
    {
        get { return VERSION; }
    }

    UserSave ISerializable<UserSave>.ReadBinary(BinaryReader aBinReader, int aVersion)
    {
        Watcher(ETypeWatcher.Saved);

        return this;
    }

    void ISerializable<UserSave>.WriteBinary(BinaryWriter aBinWriter)
    {
        Watcher(ETypeWatcher.Saved);
    }
    #endregion ISerializable

    #region DataSaveWatcher

    public override void Watcher(ETypeWatcher aType)
    {
    }
    #endregion DataSaveWatcher
}
