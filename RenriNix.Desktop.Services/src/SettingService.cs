/*
 * Turns settings classes into rows of name and text value and back, and hands each settings type
 * out through MEF as one cached instance that can be reloaded. SettingProvider<T> imports a
 * SettingExportFactoryInstantiator<T>, whose factory asks SettingService to build T from the
 * stored rows once its imports are satisfied. Refresh disposes that export, which clears the
 * cache, and the next read of Instance builds it again. SettingService reads the full row list for
 * each lookup and converts values with type converters in the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;

namespace RenriNix.Desktop.Services
{
    [Export]
    public class SettingExportFactoryInstantiator<T> : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The dispose action of the export resets this to default; Instance treats null together
        /// with an existing lifeTime as a request to load again.
        /// </summary>
        private T _instance;

        [Import]
        private ISettingService _settingService { get; set; }

        private ExportLifetimeContext<T> lifeTime;

        public ExportFactory<T> Factory
        {
            get
            {
                return new ExportFactory<T>(() =>
                {
                    // The check runs each time an export is created, so a T that does not
                    // implement ISettings fails with NotSupportedException on first use, not at
                    // composition.
                    if (!typeof(T).GetInterfaces().Contains(typeof(ISettings)))
                        throw new NotSupportedException("hopa");
                    return new Tuple<T, Action>((T)_settingService.LoadSetting(typeof(T)), () =>
                    {
                        _instance = default(T);
                    });
                });
            }
        }

        public T Instance
        {
            get
            {
                // lifeTime is set only once OnImportsSatisfied has run, so this reload happens
                // only after a disposal has cleared _instance.
                if (_instance == null && lifeTime != null)
                {
                    OnImportsSatisfied();
                }

                return _instance;
            }
        }
         
        /// <summary>
        /// MEF calls this once the setting service import is set, so the settings are loaded from
        /// the store when the part is composed; Instance calls it again to reload.
        /// </summary>
        public void OnImportsSatisfied()
        {
            lifeTime = this.Factory.CreateExport();
            _instance = lifeTime.Value;
        }

        public bool DisposeOnDemand()
        {
            if (lifeTime == null)
                return false;
            // Disposing runs the action that clears _instance, and reading Instance right after
            // loads a fresh copy. The result is therefore true only when loading yields null, and
            // Refresh reloads the settings at once.
            lifeTime.Dispose();
            return (Instance == null);
        }
    }

    /// <summary>
    /// Shared, so all importers of one closed SettingProvider&lt;T&gt; see the same cached settings
    /// object.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class SettingProvider<T>
        where T : ISettings
    {
        [Import]
        private SettingExportFactoryInstantiator<T> SettingFactory { get; set; }

        public T Settings
        {
            get { return SettingFactory.Instance; }
        }

        public void Refresh()
        {
            SettingFactory.DisposeOnDemand();
        }
    }

    /// <summary>
    /// Stores each property of a settings class as its own Setting row named
    /// "&lt;class&gt;.&lt;property&gt;", its value converted to text with the property type's
    /// TypeDescriptor converter (the OSD item list with OsdItemListTypeConverter).
    /// </summary>
    [Export(typeof(ISettingService)), PartCreationPolicy(CreationPolicy.Shared)]
    public class SettingService : ISettingService
    {
        private readonly ISettingRepository _settingRepository;

        [ImportingConstructor]
        public SettingService(ISettingRepository settingRepository)
        {
            _settingRepository = settingRepository;
        }

        public Setting GetSettingById(int settingId)
        {
            return _settingRepository.GetById(settingId);
        }

        public void DeleteSetting(Setting setting)
        {
            _settingRepository.Delete(setting.Id);
        }

        public T GetSettingByKey<T>(string key, T defaultValue = default(T))
        {
            var setting = Find(key);
            // The key is a raw row name, such as "CommonSettings.SlopeAutoStart" as LoadSetting
            // writes it; when no row has that name, defaultValue is returned.
            return setting == null ? defaultValue : (T)FromText(typeof(T), setting.Value);
        }

        public void SetSetting<T>(string key, T value)
        {
            SetSetting(key, typeof(T), value);
        }

        public List<Setting> GetAllSettings()
        {
            return _settingRepository.GetAll();
        }

        public bool SettingExists<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new()
        {
            return Find(KeyOf(typeof(T), PropertyOf(keySelector))) != null;
        }

        public T LoadSetting<T>() where T : ISettings, new()
        {
            return (T)LoadSetting(typeof(T));
        }

        /// <summary>
        /// Properties without a stored row keep their default values.
        /// </summary>
        public ISettings LoadSetting(Type settingsType)
        {
            // The type needs a public parameterless constructor. The rows are read once and
            // matched per property; for example, a row "CommonSettings.SlopeAutoStart" with text
            // "True" sets SlopeAutoStart to true through the Boolean converter.
            var settings = (ISettings)Activator.CreateInstance(settingsType);
            var stored = GetAllSettings();
            foreach (var property in SettingProperties(settingsType))
            {
                var setting = stored.FirstOrDefault(s => s.Name == KeyOf(settingsType, property));
                if (setting != null)
                    property.SetValue(settings, FromText(property.PropertyType, setting.Value));
            }
            return settings;
        }

        public void SaveSetting<T>(T settings) where T : ISettings, new()
        {
            // Each property is written as an insert or update, and every one of these re-reads all
            // rows through Find.
            foreach (var property in SettingProperties(typeof(T)))
                SetSetting(KeyOf(typeof(T), property), property.PropertyType, property.GetValue(settings));
        }

        public void SaveSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new()
        {
            var property = PropertyOf(keySelector);
            SetSetting(KeyOf(typeof(T), property), property.PropertyType, property.GetValue(settings));
        }

        public void DeleteSetting<T>() where T : ISettings, new()
        {
            // The trailing dot keeps the prefix "CommonSettings." from matching rows of a type
            // whose name only starts with CommonSettings, such as "CommonSettingsX.A".
            foreach (var setting in GetAllSettings().Where(s => s.Name.StartsWith(typeof(T).Name + ".")))
                DeleteSetting(setting);
        }

        public void DeleteSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new()
        {
            var setting = Find(KeyOf(typeof(T), PropertyOf(keySelector)));
            if (setting != null)
                DeleteSetting(setting);
        }

        private Setting Find(string key)
        {
            return GetAllSettings().FirstOrDefault(s => s.Name == key);
        }

        private void SetSetting(string key, Type type, object value)
        {
            // A missing key inserts a new row and an existing one has its Value replaced; a null
            // value is stored as null text.
            var setting = Find(key);
            var text = ToText(type, value);
            if (setting == null)
            {
                _settingRepository.Insert(new Setting { Name = key, Value = text });
            }
            else
            {
                setting.Value = text;
                _settingRepository.Update(setting);
            }
        }

        private static IEnumerable<PropertyInfo> SettingProperties(Type settingsType)
        {
            // Only public instance properties with both a getter and a setter are stored; all
            // other properties are neither saved nor loaded.
            return settingsType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);
        }

        private static string KeyOf(Type settingsType, PropertyInfo property)
        {
            // Uses the simple type name, so settings types with the same name in different
            // namespaces share rows.
            return settingsType.Name + "." + property.Name;
        }

        private static PropertyInfo PropertyOf<T, TPropType>(Expression<Func<T, TPropType>> keySelector)
        {
            // The selector must be a direct property access such as s => s.SlopeAutoStart; any
            // other body fails these casts with InvalidCastException.
            return (PropertyInfo)((MemberExpression)keySelector.Body).Member;
        }

        private static TypeConverter ConverterOf(Type type)
        {
            return type == typeof(List<OsdItem>) ? new OsdItemListTypeConverter() : TypeDescriptor.GetConverter(type);
        }

        private static string ToText(Type type, object value)
        {
            // The invariant culture keeps stored numbers and dates readable on machines with
            // another regional format.
            return value == null ? null : (string)ConverterOf(type).ConvertTo(null, CultureInfo.InvariantCulture, value, typeof(string));
        }

        private static object FromText(Type type, string text)
        {
            return text == null ? null : ConverterOf(type).ConvertFrom(null, CultureInfo.InvariantCulture, text);
        }
    }
}
