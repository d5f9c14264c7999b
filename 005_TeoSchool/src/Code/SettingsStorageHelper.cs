/*
 * Loads and saves the main application settings. Loading prefers the JSON file, falls back to the
 * XML file, and finally to new settings with MaxAllowedRooms 3. Saving writes JSON into a randomly
 * named file in the settings folder, shifts the numbered backups up by one, turns the current file
 * into .bak, and only then moves the new file into place.
 */
using MelnoDex;
using MelnoDex.Common;
using Newtonsoft.Json;
using System;
using System.IO;

namespace TeoSchool.Code
{
    public static class SettingsStorageHelper
    {
        private const int MaxBakFileCount = 5;

        public static MainSettings LoadSettings()
        {
            try
            {
                // Each loader returns null when its file is missing, which lets the ?? chain fall
                // through to the next source.
                var s = LoadJsonSettings() ?? LoadXmlSettings() ?? new MainSettings() { MaxAllowedRooms = 3 };
                LogFile.CurrentUser = $"{s.SyncEmail}|{s.CongregationName}";
                return s;
            }
            catch ( InvalidOperationException ex )
            {
                // Only InvalidOperationException is logged and replaced by defaults; any other
                // exception from reading or parsing reaches the caller.
                LogFile.Default.WriteException( ex, "Load application.config" );
            }
            return new MainSettings { MaxAllowedRooms = 3 };
        }

        public static void SaveSettings( MainSettings settings )
        {
            ApplicationVersionChanges.ValidateWeekFromTime();

            string json = JsonConvert.SerializeObject( settings );
            // The full text goes to a temporary file first, so the live settings file is replaced
            // only once the new content is completely on disk.
            string tmpPath = Utils.GetFullSettingsPath( Path.GetRandomFileName() );
            File.WriteAllText( tmpPath, json );
            MoveWithBakFile( tmpPath, SettingsJsonMigrator.MainSettingsJsonPath );
        }

        private static void MoveWithBakFile( string tmpPath, string resultPath )
        {
            RenameAllBakFiles( resultPath );
            MakeBakFile( resultPath );
            File.Move( tmpPath, resultPath );
        }

        private static void RenameAllBakFiles( string resultPath )
        {
            // Counts down so no backup is overwritten before it has moved; for i = 0 the "#"
            // format prints nothing, so ".bak" becomes ".bak1", while ".bak5" becomes ".bak6" and
            // the old ".bak6" is deleted.
            for ( int i = MaxBakFileCount; i >= 0; i-- )
            {
                string dest = $"{resultPath}.bak{i + 1}";
                string src = $"{resultPath}.bak{i:#}";
                if ( File.Exists( src ) )
                {
                    // File.Delete does not throw when the target is absent, so this clears the
                    // destination either way.
                    File.Delete( dest );
                    File.Move( src, dest );
                }
            }
        }

        private static void MakeBakFile( string resultPath )
        {
            if ( !File.Exists( resultPath ) )
            {
                return;
            }
            string bakPath = resultPath + ".bak";
            File.Delete( bakPath );
            File.Move( resultPath, bakPath );
        }

        private static MainSettings LoadJsonSettings()
        {
            if ( !File.Exists( SettingsJsonMigrator.MainSettingsJsonPath ) )
            {
                return null;
            }
            var json = File.ReadAllText( SettingsJsonMigrator.MainSettingsJsonPath );
            return JsonConvert.DeserializeObject<MainSettings>( json );
        }

        private static MainSettings LoadXmlSettings()
        {
            if ( !File.Exists( SettingsJsonMigrator.MainSettingsXmlPath ) )
            {
                return null;
            }
            return AppSettings.Load<MainSettings>( SettingsJsonMigrator.MainSettingsXmlPath );
        }
    }
}
