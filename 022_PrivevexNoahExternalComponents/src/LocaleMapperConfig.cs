/*
 * Holds int-keyed configuration dictionaries: audiogram symbols per complex test type, an
 * int-to-int mapping, and controls, module and print settings, beside XML members that take an
 * XmlNode or a StreamWriter. Cache<T> wraps MemoryCache.Default, storing strings under keys built
 * from assembly, culture id and resource id, each with a sliding expiration; AddText writes
 * entries and GetText reads them back, returning default(T) on a miss.
 */
using Privevex.Noah.ExternalComponents;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Privevex.Noah.ExternalComponents
{
    public class LocaleMapperConfig
    {
        /// <summary>
        /// Two levels: the outer int key selects a set, and the inner key picks the marker info for
        /// each complex test type.
        /// </summary>
        public Dictionary<int, Dictionary<ComplexTestType, CurveCurveMarkerInfo>> audiogramsymbols;

        public Dictionary<int, int> localemapping;

        public Dictionary<int, AudiogramControlsCnf> ControlsCnfDic;
        public Dictionary<int, AudiogramModuleCnf> ModuleCnfDic;
        public Dictionary<int, AudiogramPrintCnf> PrintCnfDic;

        #region Singleton Members

        private static volatile LocaleMapperConfig instance;

        public static LocaleMapperConfig Instance
        {
            get
            {
                return null;
            }
        }
        #endregion
        #region Read XML Configuration

        internal TestTypeSettingsModel ReadXMLTestTypeSettingsModel(XmlNode TestTypeSettingsModelNode)
        {
            return null;
        }

        internal bool GetBool(string Fct, string Node,string Val)
        {
            return true;
        }

        internal GraphSettingsModel ReadXMLGraphSettingsModel(XmlNode GraphSettingsModel)
        {
            return null;
        }
        internal GraphSettingsModel ReadXMLPureToneGraphSettings(XmlNode PureToneGraphSettingsNode)
        {
            return null;
        }
        internal GraphSettingsModel ReadXMLSpeechGraphSettings(XmlNode PureToneGraphSettingsNode)
        {
            return null;
        }
        internal AudiogramChartSettingsModel ReadXMLAudiogramChartSettingsModel(XmlNode AudiogramChartSettingsModelNode)
        {
            return null;
        }

        internal AudiogramControlsCnf ReadXMLControlsCnf(XmlNode Node)
        {
             return null;
        }

        internal AudiogramModuleCnf ReadXMLModuleCnf(XmlNode Node)
        {
               return null;
        }

        internal AudiogramPrintCnf ReadXMLPrintCnf(XmlNode Node)
        {
              return null;
        }

        internal void ReadXML(XmlNode node)
        {
        }

        public static void CreateXML(StreamWriter output)
        {
        }

        internal void InitializeDefault()
        {
        }
        #endregion
    }


    internal class Cache<T>
    {
        private readonly System.Runtime.Caching.ObjectCache _cache;

        private readonly System.Runtime.Caching.CacheItemPolicy _cp;

        /// <summary>
        /// Defaults to a one-hour sliding expiration.
        /// </summary>
        public Cache() : this(new TimeSpan(1, 0, 0)) { }

        public Cache(TimeSpan expiration)
        {
            _cp = new System.Runtime.Caching.CacheItemPolicy();
            // Sliding, not absolute: each access to an entry restarts its timer, so with one hour
            // an entry read every 30 minutes stays, while one untouched for an hour is dropped.
            _cp.SlidingExpiration = expiration;
            // The default MemoryCache is one store shared by every Cache<T> instance, whatever T
            // is.
            _cache = System.Runtime.Caching.MemoryCache.Default;
        }

        public void EmptyCache()
        {
        }

        /// <summary>
        /// Example: resource "Title" with culture 7 gives "&lt;assembly full name&gt;|7|Title";
        /// GetText and AddText both go through here, so their keys match.
        /// </summary>
        private string CreateResourceKey(string resourceId, int cultureId, System.Reflection.Assembly assembly)
        {
            // Assembly, culture and resource id together, so the shared store keeps them apart.
            return string.Format("{0}|{1}|{2}", assembly.FullName, cultureId, resourceId);
        }

        internal T GetText(string resourceId, int cultureId, System.Reflection.Assembly executingAssembly)
        {
            var key = CreateResourceKey(resourceId, cultureId, executingAssembly);
            var cachedObject = _cache.Get(key);
            // Get yields null for a key never added or already expired, so a miss returns
            // default(T), which is null for string.
            if (null == cachedObject)
            {
                return default(T);
            }
            // AddText stores only strings, so this cast succeeds when T is string or object.
            return (T)cachedObject;
        }
        internal void AddText(string resourceId, int cultureId, string value, System.Reflection.Assembly executingAssembly)
        {
            // Set replaces any entry under the same key and applies the shared sliding policy.
            _cache.Set(CreateResourceKey(resourceId, cultureId, executingAssembly), value, _cp);
        }
    }
}
