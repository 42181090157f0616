/*
 * Reads the ProductVersion property of an MSI package through the Windows Installer COM automation
 * object. It creates that object by ProgID, opens the package database, queries the Property table
 * and returns the first field of the fetched row.
 */
using System;
using System.Reflection;
using WindowsInstaller;

namespace CYROTO.ProjectTools
{
    public class MsiHelper
    {
        public static string GetMsiVersionInfo(string fileName)
        {
            View view = null;
            try
            {
                Type installerType = System.Type.GetTypeFromProgID("WindowsInstaller.Installer");
                Installer installer = (Installer)Activator.CreateInstance(installerType);
                // Open mode 0 opens the database read-only.
                Database database = installer.OpenDatabase(fileName, 0);
                view = database.OpenView("SELECT `Value` FROM `Property` WHERE `Property`='ProductVersion'");
                Record record = null;

                view.Execute(record);
                // Fetch yields no record when the property is absent. Indexing it then throws,
                // which lands in the catch and is logged and rethrown.
                record = view.Fetch();

                // Record fields are 1-based, so index 1 is the selected Value column.
                string result = (record[1]).ToString();

                return result;
            }
            catch(Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
            finally
            {
                // The view is closed on both success and failure. It is still null if an error
                // happened before OpenView.
                view?.Close();
            }
        }
    }
}
