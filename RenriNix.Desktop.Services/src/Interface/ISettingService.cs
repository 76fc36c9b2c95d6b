/*
 * Declares setting storage at two levels: single Setting records read and written by string key
 * with a typed default, and whole ISettings classes loaded, saved, checked or deleted as a unit or
 * one property at a time.
 */
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace RenriNix.Desktop.Services.Interface
{
    public interface ISettingService
    {
        Setting GetSettingById(int settingId);

        void DeleteSetting(Setting setting);

        T GetSettingByKey<T>(string key, T defaultValue = default(T));

        void SetSetting<T>(string key, T value);

        List<Setting> GetAllSettings();

        /// <summary>
        /// keySelector is an expression naming one property of T; the where clause requires T to
        /// implement ISettings and have a parameterless constructor.
        /// </summary>
        bool SettingExists<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new();

        T LoadSetting<T>() where T : ISettings, new();

        /// <summary>
        /// Non-generic form for a settings type known only at run time as a Type; it returns the
        /// ISettings interface, not a concrete class.
        /// </summary>
        ISettings LoadSetting(Type settingsType);

        void SaveSetting<T>(T settings) where T : ISettings, new();

        void SaveSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new();

        void DeleteSetting<T>() where T : ISettings, new();

        void DeleteSetting<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector) where T : ISettings, new();
    }
}
