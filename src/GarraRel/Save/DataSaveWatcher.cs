/*
 * Base for save data that keeps a readable list of watched values. When the data is saved,
 * WatchFields records each value under a name. On every call for a name it already knows, it
 * appends a line comparing the saved value with the current one. The list always starts with the
 * title, and Clear resets it to just that.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using GarraRel.Utility.Extensions;

namespace GarraRel.Save
{
	
	internal class UnWatchFieldAttribute : Attribute
    {
        public UnWatchFieldAttribute() { }
    }
	
    public class DataSaveWatcher
    {
        public enum ETypeWatcher
        {
            Saved,
            InGame,
        }

        Dictionary<string, object> mSavedValues;
	    
	    List<string> mWatchList;
        string mTitle;
	    
	    protected DataSaveWatcher(string aTitle) {
	        mTitle = aTitle;
	        mSavedValues = new Dictionary<string, object>();
	        mWatchList = new List<string>();
	        
	        mWatchList.Add(aTitle);
	    }

	    public virtual void Watcher(ETypeWatcher aType)
	    {
	        
	    }

	    public List<string> GetWatchList() {
	        return mWatchList;
	    }

        /// <summary>
        /// Conditional on SAVEGAME_WATCHER: without that symbol, calls to these methods are removed
        /// at compile time.
        /// </summary>
        [Conditional("SAVEGAME_WATCHER")]
	    protected void Clear() {
	        mWatchList.Clear();
	        mWatchList.Add(mTitle);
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
                if (mSavedValues.ContainsKey(aName)) {
                    mSavedValues[aName] = aValue;
                }
                else {
                    mSavedValues.Add(aName, aValue);
                }
            }
            
            if (mSavedValues.ContainsKey(aName)) {
                // Example: with 3 saved under "hp" and 5 now, this appends "hp = (3) 5"; a name
                // that was never saved adds nothing.
                mWatchList.Add(string.Format("{0} = ({1}) {2}", aName, mSavedValues[aName], aValue));
            }
        }
    }
}
