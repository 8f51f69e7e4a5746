using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using GarraRel.Utility.Extensions;

namespace GarraRel.Save
{
	
	/// <summary>
	/// Marks fields that AutoWatchFields must skip.
	/// </summary>
	internal class UnWatchFieldAttribute : Attribute
    {
        public UnWatchFieldAttribute() { }
    }
	
    /// <summary>
    /// Debug aid that records field values of save data; its recording methods compile away unless
    /// SAVEGAME_WATCHER is defined.
    /// </summary>
    public class DataSaveWatcher
    {
        public enum ETypeWatcher
        {
            Saved,
            InGame,
        }

        Dictionary<string, object> mDict;
	    
	    List<string> mList;
        string mTitle;
	    
	    protected DataSaveWatcher(string aTitle) {
	        mTitle = aTitle;
	        mDict = new Dictionary<string, object>();
	        mList = new List<string>();
	        
	        mList.Add(aTitle);
	    }

	    public virtual void Watcher(ETypeWatcher aType)
	    {
	        
	    }

	    public List<string> GetWatchList() {
	        return mList;
	    }

        [Conditional("SAVEGAME_WATCHER")]
	    protected void Clear() {
	        mList.Clear();
	        mList.Add(mTitle);
	    }

        [Conditional("SAVEGAME_WATCHER")]
	    protected void AutoWatchFields(ETypeWatcher aType) {
	        var fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(aInfo => !Attribute.IsDefined(aInfo, typeof(UnWatchFieldAttribute)));
	        foreach (var field in fields) {
	        }
	    }
	    
        [Conditional("SAVEGAME_WATCHER")]
        protected void WatchFields<T>(string aName, T aValue, ETypeWatcher aType) {
            if (aType == ETypeWatcher.Saved) {
                if (mDict.ContainsKey(aName)) {
                    mDict[aName] = aValue;
                }
                else {
                    mDict.Add(aName, aValue);
                }
            }
            
            if (mDict.ContainsKey(aName)) {
                mList.Add(string.Format("{0} = ({1}) {2}", aName, mDict[aName], aValue));
            }
        }
    }
}
