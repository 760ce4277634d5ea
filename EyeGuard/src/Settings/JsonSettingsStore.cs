/*
 * Reads and writes the app settings as indented camelCase JSON in settings.json beside the
 * executing assembly. On first run, Load writes a defaults file. On any read or parse error it
 * returns defaults without rewriting the file. Save runs one writer at a time through a semaphore.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using EyeGuard.Models;

namespace EyeGuard.Settings;

public sealed class JsonSettingsStore
{
    private readonly string _filePath;
    private readonly SemaphoreSlim _lock = new(1, 1);

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    public JsonSettingsStore()
    {
        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? AppDomain.CurrentDomain.BaseDirectory;
        _filePath = Path.Combine(dir, "settings.json");
    }

    public string FilePath => _filePath;

    public AppSettings Load()
    {
        try
        {
            if (!File.Exists(_filePath))
            {
                var defaults = new AppSettings();
                Save(defaults);
                return defaults;
            }

            string json = File.ReadAllText(_filePath);
            // A file that holds JSON null deserializes to null, so defaults are returned in that
            // case too.
            return JsonSerializer.Deserialize<AppSettings>(json, JsonOptions) ?? new AppSettings();
        }
        catch (Exception)
        {
            return new AppSettings();
        }
    }

    public void Save(AppSettings settings)
    {
        // Only Save takes the lock, so concurrent saves cannot interleave their writes; Load reads
        // without it.
        _lock.Wait();
        try
        {
            string json = JsonSerializer.Serialize(settings, JsonOptions);
            File.WriteAllText(_filePath, json);
        }
        catch (Exception)
        {
            // Intentionally ignore write failures.
        }
        finally
        {
            _lock.Release();
        }
    }
}
