using System;
using System.Linq;
using System.Windows.Forms;
using log4net.Config;

namespace LandeLio
{
    /// <summary>
    /// Loads the settings file named by the first argument, asks for the host session and sets
    /// that session's keys from the further "Type=value" arguments before saving the file.
    /// Returns 0 when saved, 1 when the dialog was not answered with Ok, 2 when saving failed.
    /// </summary>
    static class Program
    {
        static Program()
        {
            BasicConfigurator.Configure();
        }

        [STAThread]
        public static int Main(string[] args)
        {
            QikProperties file = QikProperties.Load(args[0]);
            if (SessionSelection.ShowSelectionDialog(null, file.Sessions) != DialogResult.OK)
            {
                return 1;
            }
            file.HostSession = SessionSelection.SelectedValue;
            foreach (string arg in args.Skip(1))
            {
                // An argument is split like a file line, at its first "=".
                QikPropertiesEntry argument = new QikPropertiesEntry();
                argument.SetKeyAndValue(arg);
                QikPropertiesEntry entry = SelectedEntry(file, argument.Key);
                if (entry != null)
                {
                    entry.Value = argument.Value;
                }
                else
                {
                    file.AddMissingProperty(argument.Key, argument.Value);
                }
            }
            return file.SaveFile() ? 0 : 2;
        }

        private static QikPropertiesEntry SelectedEntry(QikProperties file, string type)
        {
            switch (type)
            {
                case "Driver":
                    return file.Driver;
                case "PrimaryHost":
                    return file.PrimaryHost;
                case "LineIata":
                    return file.LineIata;
                case "SabservHost":
                    return file.SabservHost;
                case "SabservURL":
                    return file.SabservURL;
                case "ProfileName":
                    return file.ProfileName;
                default:
                    return null;
            }
        }
    }
}
