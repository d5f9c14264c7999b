/*
 * Exposes the paths of the XML and JSON main settings files, and converts by saving the settings
 * once when only the XML file exists.
 */
using MelnoDex;
using System.IO;

namespace TeoSchool.Code
{
    public class SettingsJsonMigrator
    {
        public static string MainSettingsXmlPath => Utils.GetFullSettingsPath( "application.config" );
        public static string MainSettingsJsonPath => Utils.GetFullSettingsPath( "appSettings.json" );

        public void MigrateIfJsonFileDoesNotExists()
        {
            // Nothing to do when the JSON file already exists or there is no XML source.
            if ( File.Exists( MainSettingsJsonPath ) || !File.Exists( MainSettingsXmlPath ) )
            {
                return;
            }
            MigrateXmlSettings();
        }

        private void MigrateXmlSettings()
        {
            MainSettings.SaveSettings( false );
        }
    }
}
