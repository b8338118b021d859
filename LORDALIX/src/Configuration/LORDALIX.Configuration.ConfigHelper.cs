/*
 * Maps fields of a configuration object onto registry values and copies values between them by
 * reflection. getProperties walks the object and its marked sub-objects into a dictionary of
 * cPropertyInfo entries keyed by FullName, and every Load and Save works from that dictionary.
 * Load applies its sources in this order: application settings, then the 32-bit view of HKLM, then
 * HKCU, so each later source overrides the earlier ones for any value it holds. Save writes only
 * to HKCU and removes a user value that matches the machine value. The parameterless Load and Save
 * use the shared ConfigRegPath and ConfigObject, which must be set first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;

namespace LORDALIX.Configuration
{
    using LORDALIX.Logging;
    public static class cConfigRegistryHelper
    {
        /// <summary>
        /// Registry path under the hive root used by the parameterless Load and Save; while it is
        /// null they return without doing anything.
        /// </summary>
        public static string ConfigRegPath = null;
        /// <summary>
        /// Object whose marked fields the parameterless Load and Save read and write; while it is
        /// null they do nothing.
        /// </summary>
        public static object ConfigObject = null;

        /// <summary>
        /// Forwards to the full Load with the shared path and object, and returns silently if
        /// either one is unset.
        /// </summary>
        public static void Load(bool UserMode = true, SettingsPropertyValueCollection AppSettingProperties = null)
        {
            if (ConfigRegPath == null)
                return;
            if (ConfigObject == null)
                return;

            Load(ConfigRegPath, ConfigObject, UserMode, AppSettingProperties);
        }

        /// <summary>
        /// Fills the fields of Config in place. A failed read leaves the field at its current
        /// value. With UserMode false the HKCU pass is skipped, so only app settings and machine
        /// values apply. Any exception is logged and stops the remaining passes.
        /// </summary>
        public static void Load(string RegPath, object Config, bool UserMode = true, SettingsPropertyValueCollection AppSettingProperties = null)
        {
            MethodBase MB = System.Reflection.MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(MB);
            try
            {
                // An object with no marked fields gives an empty dictionary, so no registry key is
                // opened, though begin and end are still logged.
                var dict = getProperties(Config);
                if ((dict == null) || (dict.Count == 0))
                    return;

                // App settings go first so that registry values, read afterwards, overwrite them.
                if (AppSettingProperties != null)
                    LoadFromAppSettings(AppSettingProperties, dict);

                // Machine values are read through the 32-bit registry view, so on 64-bit Windows
                // they come from the WOW6432Node side of HKLM.
                using (RegistryKey _bk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    Load(_bk, RegPath, dict);
                }
                // Read last, so a user value wins over the machine value of the same name.
                if (UserMode)
                {
                    using (RegistryKey _bk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                    {
                        Load(_bk, RegPath, dict);
                    }
                }
            }
            catch (Exception ex)
            {
                cLogManager.LogException(ex, LogLevels.logERROR, MB.Name);
            }
            finally
            {
                cLogManager.LogMethodEnd(MB);
            }
        }

        /// <summary>
        /// Saves every marked field, or only the one whose FullName matches Property ignoring case,
        /// using the shared path and object.
        /// </summary>
        public static void Save(string Property = null)
        {
            if (ConfigRegPath == null)
                return;
            if (ConfigObject == null)
                return;

            Save(ConfigRegPath, ConfigObject, Property);
        }

        /// <summary>
        /// Collects each field of Config marked with RegConfigAttribute into result under its
        /// FullName. Each entry records the key path and the owning instance, so later reads and
        /// writes reach that exact object. It then recurses into each field marked
        /// RegConfigSubItemAttribute, appending that field's name to the path.
        /// </summary>
        private static void getProperties(Dictionary<string, cPropertyInfo> result, string Path, object Config)
        {
            try
            {
                {
                    var _propInfos = Config.GetType().GetRuntimeFields().Where(prop => Attribute.IsDefined(prop, typeof(RegConfigAttribute)));
                    if (_propInfos != null)
                        foreach (var _propInfo in _propInfos)
                        {
                            cPropertyInfo _info = new cPropertyInfo()
                            {
                                Name = _propInfo.Name,
                                Path = Path,
                                TypeName = _propInfo.FieldType.Name,
                                data = Config,
                                propertyInfo = _propInfo,
                            };
                            // Every enum field gets the common type name enum, so the switch
                            // statements in Load and Save handle all enum types in one branch.
                            if (_propInfo.FieldType.IsEnum)
                                _info.TypeName = "enum";

                            // A later field with the same FullName replaces the earlier entry.
                            if (!string.IsNullOrWhiteSpace(_info.Name))
                                result[_info.FullName] = _info;
                        }
                }

                {
                    var _subInfos = Config.GetType().GetRuntimeFields().Where(prop => Attribute.IsDefined(prop, typeof(RegConfigSubItemAttribute)));
                    if (_subInfos == null)
                        return;
                    foreach (FieldInfo _subInfo in _subInfos)
                    {
                        string _sName = _subInfo.Name;
                        if (!string.IsNullOrWhiteSpace(_sName))
                        {
                            // Sub paths are joined with a backslash, so a field Net inside a
                            // root-level sub-object field Proxy gets path Proxy\Net; the root
                            // level keeps the empty path.
                            string _sPath = Path;
                            if (_sPath != "")
                                _sPath += "\\";
                            _sPath += _sName;

                            // The value is read from the current instance, so the entries point at
                            // the live sub-object. If it is null, the recursive call throws on
                            // GetType, logs the error and adds nothing for that branch.
                            object _subConfig = _subInfo.GetValue(Config);
                            getProperties(result, _sPath, _subConfig);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception aborts the rest of this level but keeps the entries already added
                // to result.
                cLogManager.LogException(ex, LogLevels.logERROR, MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds the dictionary starting at the empty path. The result is never null, though it
        /// may be empty or partial after a logged error.
        /// </summary>
        private static Dictionary<string, cPropertyInfo> getProperties(object Config)
        {
            Dictionary<string, cPropertyInfo> result = new Dictionary<string, cPropertyInfo>();
            getProperties(result, "", Config);
            return result;
        }

        /// <summary>
        /// Opens or creates RegPath under BaseKey for writing, and the caller owns and disposes the
        /// returned key. It returns null when BaseKey is null or the call throws, for example
        /// without write rights.
        /// </summary>
        private static RegistryKey createRegKey(RegistryKey BaseKey, string RegPath)
        {
            try
            {
                if (BaseKey != null)
                    return BaseKey.CreateSubKey(RegPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Writes field values to HKCU under RegPath, each in the subkey named by its entry path.
        /// The HKLM key, under the 32-bit view, is opened only to compare against. Every exception
        /// is swallowed, so a failed save leaves no trace.
        /// </summary>
        public static void Save(string RegPath, object Config, string Property = null)
        {
            try
            {
                var dict = getProperties(Config);
                if ((dict == null) || (dict.Count == 0))
                    return;

                using (RegistryKey regKeyB = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    // If the machine key cannot be created, regKey is null and createRegKey below
                    // returns null for every entry. The machine reads then fail, so every value is
                    // written to the user key without comparison.
                    using (RegistryKey regKey = createRegKey(regKeyB, RegPath))
                    {
                        using (RegistryKey regKeyUserB = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                        {
                            using (RegistryKey regKeyUser = createRegKey(regKeyUserB, RegPath))
                            {
                                if (regKeyUser != null)
                                {
                                    foreach (cPropertyInfo propInfo in dict.Values)
                                    {
                                        using (RegistryKey regKeyMachine = createRegKey(regKey, propInfo.Path))
                                        {
                                            using (RegistryKey regKeyUserSub = createRegKey(regKeyUser, propInfo.Path))
                                            {
                                                // Entries whose user subkey cannot be created are
                                                // skipped without writing.
                                                if (regKeyUserSub == null)
                                                    continue;
                                                // A Property differing only in case still selects
                                                // the entry; a Property matching no FullName saves
                                                // nothing.
                                                if ((Property == null) || (Property.ToLowerInvariant() == propInfo.FullName.ToLowerInvariant()))
                                                {
                                                    object val = propInfo.propertyInfo.GetValue(propInfo.data);
                                                    switch (propInfo.TypeName)
                                                    {
                                                        case "String":
                                                            string _strVal = (string)val;
                                                            if (_strVal == null)
                                                                _strVal = "";

                                                            SaveToRegString(regKeyMachine, regKeyUserSub, propInfo.Name, _strVal);
                                                            break;

                                                        case "Int32":
                                                            SaveToRegInt32(regKeyMachine, regKeyUserSub, propInfo.Name, (int)val);
                                                            break;

                                                        case "Boolean":
                                                            SaveToRegBoolean(regKeyMachine, regKeyUserSub, propInfo.Name, (bool)val);
                                                            break;

                                                        case "enum":
                                                            // Only int-backed enums are written, stored as their
                                                            // ToString name; other enums are skipped silently,
                                                            // just as Load reads only int-based enums.
                                                            if (Enum.GetUnderlyingType(propInfo.propertyInfo.FieldType).Name == "Int32")
                                                            {
                                                                string _enumValStr = val.ToString();
                                                                SaveToRegString(regKeyMachine, regKeyUserSub, propInfo.Name, _enumValStr);
                                                            }
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies matching values from the application settings into the fields before the registry
        /// is read. Setting names are compared lowercased, with each backslash of the entry
        /// FullName turned into an underscore, so an entry FullName of Proxy\Port would match a
        /// setting named proxy_port.
        /// </summary>
        private static void LoadFromAppSettings(SettingsPropertyValueCollection AppSettingProperties, Dictionary<string, cPropertyInfo> Config)
        {
            Dictionary<string, string> _appSettings = new Dictionary<string, string>(AppSettingProperties.Count);
            foreach (SettingsPropertyValue _appSetting in AppSettingProperties)
            {
                // Settings with a null value are left out, so they cannot clear a field.
                if (_appSetting.PropertyValue != null)
                {
                    // Two settings whose names differ only in case collide here; Add then throws,
                    // and the calling Load logs the error and reads no registry values.
                    _appSettings.Add(_appSetting.Name.ToLowerInvariant(), _appSetting.PropertyValue.ToString());
                }
            }
            foreach (cPropertyInfo _info in Config.Values)
            {
                string _appSettingName = _info.FullName.Replace('\\', '_').ToLowerInvariant();
                if (_appSettings.TryGetValue(_appSettingName, out string _val))
                {
                    switch (_info.TypeName)
                    {
                        case "String":
                            _info.propertyInfo.SetValue(_info.data, _val);
                            break;

                        case "Int32":
                            // Values that do not parse leave the field unchanged.
                            if (ReadFromStringInt32(_val, out int _iVal))
                                _info.propertyInfo.SetValue(_info.data, _iVal);
                            break;

                        case "Boolean":
                            if (ReadFromStringBoolean(_val, out bool _bVal))
                                _info.propertyInfo.SetValue(_info.data, _bVal);
                            break;

                        case "enum":
                            if ((Enum.GetUnderlyingType(_info.propertyInfo.FieldType).Name == "Int32") && ReadFromStringEnum(_val, _info.propertyInfo.FieldType, out int _eIVal))
                                _info.propertyInfo.SetValue(_info.data, _eIVal);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads every entry from RegPath under RegKey, opening the entry's Path as a read-only
        /// subkey. A missing RegPath key does nothing, a missing subkey or value skips that entry,
        /// and the first exception silently ends the whole pass.
        /// </summary>
        private static void Load(RegistryKey RegKey, string RegPath, Dictionary<string, cPropertyInfo> Config)
        {
            try
            {

                using (RegistryKey _regKey = RegKey.OpenSubKey(RegPath, false))
                {
                    if (_regKey != null)
                    {
                        foreach (cPropertyInfo _info in Config.Values)
                        {
                            using (RegistryKey _subKey = _regKey.OpenSubKey(_info.Path, false))
                            {
                                if (_subKey == null)
                                    continue;

                                switch (_info.TypeName)
                                {
                                    case "String":
                                        if (!ReadFromRegString(_subKey, _info.Name, out string _strVal))
                                            break;
                                        _info.propertyInfo.SetValue(_info.data, _strVal);
                                        break;

                                    case "Int32":
                                        if (!ReadFromRegInt32(_subKey, _info.Name, out int _iVal))
                                            break;
                                        _info.propertyInfo.SetValue(_info.data, _iVal);
                                        break;

                                    case "Boolean":
                                        if (!ReadFromRegBoolean(_subKey, _info.Name, out bool _bVal))
                                            break;
                                        _info.propertyInfo.SetValue(_info.data, _bVal);
                                        break;

                                    case "enum":
                                        // Enums are stored as names; the matching int from
                                        // ReadFromRegEnum is what gets set into the field.
                                        if ((Enum.GetUnderlyingType(_info.propertyInfo.FieldType).Name == "Int32") && ReadFromRegEnum(_subKey, _info.Name, _info.propertyInfo.FieldType, out int _eIVal))
                                            _info.propertyInfo.SetValue(_info.data, _eIVal);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns a value of any kind as text via ToString, so a DWORD 5 reads as "5". It returns
        /// false, with Value left null, only for a null key, a missing value or an exception.
        /// </summary>
        public static bool ReadFromRegString(RegistryKey RegKey, string Name, out string Value)
        {
            Value = null;
            try
            {
                if (RegKey == null)
                    return false;

                string _strVal = RegKey.GetValue(Name)?.ToString();
                if (_strVal != null)
                {
                    Value = _strVal;
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Matches strVal against the names of objType's values, ignoring case, and returns the
        /// first match as an int; for an enum with Off = 0 and On = 1, "on" yields 1. A numeric
        /// string such as "1" matches no name and returns false.
        /// </summary>
        public static bool ReadFromStringEnum(string strVal, Type objType, out int Value)
        {
            Value = 0;
            if (strVal == null)
                return false;
            var _allSubTypeVals = Enum.GetValues(objType);
            foreach (var _subTypeVal in _allSubTypeVals)
            {
                if (_subTypeVal.ToString().ToUpperInvariant() == strVal.ToUpperInvariant())
                {
                    Value = Convert.ToInt32(_subTypeVal);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the value as text and resolves it as an enum name; a missing value or an unknown
        /// name returns false with Value 0.
        /// </summary>
        public static bool ReadFromRegEnum(RegistryKey RegKey, string Name, Type objType, out int Value)
        {
            Value = 0;
            if (!ReadFromRegString(RegKey, Name, out string strVal))
                return false;
            return ReadFromStringEnum(strVal, objType, out Value);
        }

        /// <summary>
        /// Uses int.TryParse with the current culture, so "42" gives 42, while "4.2", null or a
        /// number beyond the int range give false and 0.
        /// </summary>
        public static bool ReadFromStringInt32(string strVal, out int Value)
        {
            Value = 0;
            try
            {
                int intVal;
                if (int.TryParse(strVal, out intVal))
                {
                    Value = intVal;
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// DWORD values come back as int and string values as text, so both a DWORD 7 and a string
        /// "7" read as 7.
        /// </summary>
        public static bool ReadFromRegInt32(RegistryKey RegKey, string Name, out int Value)
        {
            Value = 0;
            try
            {
                if (RegKey == null)
                    return false;

                object objVal = RegKey.GetValue(Name);
                string strVal = objVal?.ToString();
                return ReadFromStringInt32(strVal, out Value);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Accepts 0, 1, TRUE, FALSE, YES and NO in any case; anything else returns false. A null
        /// strVal throws in ToUpperInvariant, is caught, and also returns false.
        /// </summary>
        public static bool ReadFromStringBoolean(string strVal, out bool Value)
        {
            Value = false;
            try
            {
                strVal = strVal.ToUpperInvariant();
                switch (strVal)
                {
                    case "0":
                    case "FALSE":
                    case "NO":
                        Value = false;
                        return true;

                    case "1":
                    case "TRUE":
                    case "YES":
                        Value = true;
                        return true;

                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// A DWORD is read as its decimal text, so only DWORD 0 or 1 converts; a DWORD 2 returns
        /// false.
        /// </summary>
        public static bool ReadFromRegBoolean(RegistryKey RegKey, string Name, out bool Value)
        {
            Value = false;
            try
            {
                if (RegKey == null)
                    return false;

                if (ReadFromRegString(RegKey, Name, out string strVal))
                    return ReadFromStringBoolean(strVal, out Value);
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Writes a string value to the user key, or deletes it there when the machine key already
        /// holds the same text. If the user key has no such value, DeleteValue throws and the outer
        /// catch ends the call quietly.
        /// </summary>
        private static void SaveToRegString(RegistryKey RegKeyMachine, RegistryKey RegKeyUser, string Name, string Value)
        {
            try
            {
                if (Value == null)
                    Value = "";

                // don't save to registry if the value is the same as in the machine registry
                // so user values can still be overwritten by the organizational values
                bool _deleteOnly = false;
                if (ReadFromRegString(RegKeyMachine, Name, out string _oldVal))
                if (Value == _oldVal)
                    _deleteOnly = true;

                if (_deleteOnly)
                {
                    RegKeyUser.DeleteValue(Name);
                } else
                {
                    {
                        try
                        {
                            // A value of another kind is removed first so the result is a REG_SZ;
                            // a failure here is ignored and SetValue still runs.
                            if (RegKeyUser.GetValue(Name) != null)
                                if (RegKeyUser.GetValueKind(Name) != RegistryValueKind.String)
                                    RegKeyUser.DeleteValue(Name);
                        }
                        catch { }
                        RegKeyUser.SetValue(Name, Value, RegistryValueKind.String);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Follows the same pattern as SaveToRegString, storing a DWORD. The machine value is read
        /// through ReadFromRegInt32, so a machine string "10" also counts as equal to 10.
        /// </summary>
        private static void SaveToRegInt32(RegistryKey RegKeyMachine, RegistryKey RegKeyUser, string Name, int Value)
        {
            try
            {
                // don't save to registry if the value is the same as in the machine registry
                // so user values can still be overwritten by the organizational values
                bool _deleteOnly = false;
                if (ReadFromRegInt32(RegKeyMachine, Name, out int _oldVal))
                if (Value == _oldVal)
                    _deleteOnly = true;

                if (_deleteOnly)
                {
                    RegKeyUser.DeleteValue(Name);
                } else
                {
                    try
                    {
                        if (RegKeyUser.GetValue(Name) != null)
                            if (RegKeyUser.GetValueKind(Name) != RegistryValueKind.DWord)
                                RegKeyUser.DeleteValue(Name);
                    }
                    catch { }
                    RegKeyUser.SetValue(Name, Value, RegistryValueKind.DWord);
                }
            }
            catch { }
        }


        /// <summary>
        /// Booleans are stored as DWORD 1 or 0. The machine value counts as equal when it reads as
        /// the same boolean, so a machine string "yes" matches true.
        /// </summary>
        private static void SaveToRegBoolean(RegistryKey RegKeyMachine, RegistryKey RegKeyUser, string Name, bool Value)
        {
            try
            {
                // don't save to registry if the value is the same as in the machine registry
                // so user values can still be overwritten by the organizational values
                bool _deleteOnly = false;
                if (ReadFromRegBoolean(RegKeyMachine, Name, out bool _oldVal))
                if (Value == _oldVal)
                    _deleteOnly = true;

                if (_deleteOnly)
                {
                    RegKeyUser.DeleteValue(Name);
                } else
                {
                    try
                    {
                        if (RegKeyUser.GetValue(Name) != null)
                            if (RegKeyUser.GetValueKind(Name) != RegistryValueKind.DWord)
                                RegKeyUser.DeleteValue(Name);
                    }
                    catch { }
                    ushort valInt = 0;
                    if (Value)
                        valInt = 1;
                    RegKeyUser.SetValue(Name, valInt, RegistryValueKind.DWord);
                }
            }
            catch { }
        }
    }


}
