using IniParser.Model;

/// <summary>
/// Writes one row of the settings file at ConfigStore.ConfigPath. ConfigStore.Ini is left as it
/// was; callers reload it afterwards.
/// </summary>
internal static class IniWriter
{
    /// <summary>
    /// Sets key=value in the section, adding the section or the key when missing.
    /// </summary>
    public static void addrow(string section, string key, string value)
    {
        IniData data = ConfigStore.Parser.ReadFile(ConfigStore.ConfigPath);
        if (!data.Sections.ContainsSection(section))
        {
            data.Sections.AddSection(section);
        }
        data[section][key] = value;
        ConfigStore.Parser.WriteFile(ConfigStore.ConfigPath, data);
    }
}
