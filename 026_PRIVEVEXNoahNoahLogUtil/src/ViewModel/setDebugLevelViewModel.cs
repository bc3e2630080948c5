/*
 * Builds the list of logger config files for the debug-level editor. Init walks every file
 * directly in the DataDirectory folder and asks getSetConfigValues for its loggerLevel value and
 * its .log file name. It adds one DebugLevelObject, with the matching flag set, per file whose
 * level is DEBUG, INFO, WARN, ERROR or FATAL. The list is exposed through ListObjects for binding.
 */
using System;
using System.Collections.Generic;

using System.IO;



using NOAHConsoleLib.Common;
using log4net;


using BusinessSystemExternalControlsLibrary;

namespace PRIVEVEX.Noah.NoahLogUtil.ViewModel
{
    public class SetDebugLevelViewModel : ViewModelBase
    {
        private List<DebugLevelObject> _listObjects = new List<DebugLevelObject>();
        public List<DebugLevelObject> ListObjects
        {
            get { return _listObjects; }
            set { _listObjects = value; }
        }

        /// <summary>
        /// Appends without clearing, so a second call lists each file again. DataDirectory must be
        /// set. The comparisons are case-sensitive, so a level written as "debug" is left out, as
        /// are the "test" and "NONE" results for a missing key or an unreadable file. Example: a
        /// file whose loggerLevel is WARN becomes a row with IsWarn true and the other flags false.
        /// </summary>
        public void Init()
        {
            getSetConfigValues getSetValues = new getSetConfigValues();
            

                foreach (String file in Directory.GetFiles(System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString()))
                {
                    
                    String loggerLevel;

                    loggerLevel= getSetValues.getConfigValue(file);

                    if (loggerLevel.Equals("DEBUG"))
                    {
                        DebugLevelObject debugObj = new DebugLevelObject();
                        debugObj.ConfigFileName = Path.GetFileName(file);
                        debugObj.LogFileName = getSetValues.getlogfileName(file);
                        debugObj.IsDebug = true;
                        _listObjects.Add(debugObj);
                    }
                    else if (loggerLevel.Equals("INFO"))
                    {
                        DebugLevelObject debugObj = new DebugLevelObject();
                        debugObj.ConfigFileName = Path.GetFileName(file);
                        debugObj.LogFileName = getSetValues.getlogfileName(file);
                        debugObj.IsInfo = true;
                        _listObjects.Add(debugObj);
                    }
                    else if (loggerLevel.Equals("WARN"))
                    {
                        DebugLevelObject debugObj = new DebugLevelObject();
                        debugObj.ConfigFileName = Path.GetFileName(file);
                        debugObj.LogFileName = getSetValues.getlogfileName(file);
                        debugObj.IsWarn = true;
                        _listObjects.Add(debugObj);
                    }
                    else if (loggerLevel.Equals("ERROR"))
                    {
                        DebugLevelObject debugObj = new DebugLevelObject();
                        debugObj.ConfigFileName = Path.GetFileName(file);
                        debugObj.LogFileName = getSetValues.getlogfileName(file);
                        debugObj.IsError = true;
                        _listObjects.Add(debugObj);
                    }
                    else if (loggerLevel.Equals("FATAL"))
                    {
                        DebugLevelObject debugObj = new DebugLevelObject();
                        debugObj.ConfigFileName = Path.GetFileName(file);
                        debugObj.LogFileName = getSetValues.getlogfileName(file);
                        debugObj.IsFatal = true;
                        _listObjects.Add(debugObj);
                    }
                }
            }


        }
    }
